/*
 * Drives the D-TEF provider through the OnlinePaymentBase interface against the client files kept
 * in the test output folder. Every test gets its own instance, so the constructor hands each one a
 * provider already initialized in that folder and an empty Errors list. The tests read back the
 * files the client writes there: the journal after each FinishTransactions, the ini after
 * Initialize. One test also edits the data file and restores it, which holds only because Host's
 * assembly attribute runs the tests one at a time.
 */
using OnlinePayment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The D-TEF provider through OnlinePaymentBase, as TEF sets it up and calls it, against the
    /// D-TEF client stand-in in the test folder.
    /// </summary>
    public class DirecaoTests
    {
        /// <summary>
        /// The test output folder, where the tests read dposdrv.ini, dposdrv.jrn and dposdrv.dat.
        /// </summary>
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Gathers the message of every DisplayError raised by any provider made through NewDirecao
        /// in this instance, so the tests can check both how many errors there were and what the
        /// last one said.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public OnlinePaymentBase Tef;

        public DirecaoTests()
        {
            Tef = NewDirecao(Folder);
            Assert.True(Tef.Initialize(false, "Testes", "1.0"));
        }

        public OnlinePaymentBase NewDirecao(string folder)
        {
            var tef = new Direcao
            {
                Company = "00000001", Terminal = "00000002", PinPadPort = "COM3", TypedCreditCard = true, TypedDebitCard = true,
                WorkingFolder = folder, CieloPremia = true, ServerList = new Dictionary<int, string>()
            };
            tef.DisplayError += (s, e) => Errors.Add(e.Message);
            return tef;
        }

        /// <summary>
        /// Read again on each access, so every assert sees what the latest FinishTransactions
        /// wrote.
        /// </summary>
        static string Journal => File.ReadAllText(Path.Combine(Folder, "dposdrv.jrn"));

        [Fact]
        public void Initialize_starts_the_client_only_where_its_settings_are()
        {
            // With the ini removed, the Terminal=00000002 checked below can only have been written
            // by the second Initialize, not by the one the constructor ran.
            File.Delete(Path.Combine(Folder, "dposdrv.ini"));
            var elsewhere = NewDirecao(Path.GetTempPath());
            // In the temp folder, Initialize fails, leaves Initialized false and reports a message
            // that starts with "Empresa e terminal não configurados".
            Assert.False(elsewhere.Initialize(false, "Testes", "1.0"));
            Assert.False(elsewhere.Initialized);
            Assert.StartsWith("Empresa e terminal não configurados", Errors.Last());

            Assert.True(NewDirecao(Folder).Initialize(false, "Testes", "1.0"));
            Assert.Contains("Terminal=00000002", File.ReadAllText(Path.Combine(Folder, "dposdrv.ini")));
            Assert.Equal(TEFType.Direcao, Tef.TEFType);
        }

        [Fact]
        public void A_debit_sale_is_confirmed_an_unconfirmed_credit_sale_undone_and_the_debit_cancelled()
        {
            var debit = new OperationInfo { OperationType = OnlinePaymentType.DebitCard, ValorTotal = 10.5m, NumeroCupom = 501 };
            Assert.True(Tef.StartOperation(ref debit));
            var data = Tef.OperationData;
            Assert.StartsWith("DEBITO", data[OperationResult.PrimeiraViaComprovante]);
            Assert.StartsWith("D-TEF DEBITO", data[OperationResult.SegundaViaComprovante]);
            Assert.Contains("VALOR: R$ 10,50", data[OperationResult.SegundaViaComprovante]);
            Assert.Equal("00001", data[OperationResult.BandeiraCartao]);
            Assert.Equal("00004", data[OperationResult.Rede]);
            Assert.Matches(@"^\d{6}$", data[OperationResult.CodigoAutorizacao]);
            var nsu = data[OperationResult.NSU];
            // The journal names a transaction by its NSU less 100000000, padded to six digits: an
            // NSU of 100000123 gives the control number "000123".
            var control = (long.Parse(nsu) - 100000000).ToString("000000");

            var credit = new OperationInfo { OperationType = OnlinePaymentType.CreditCard, ValorTotal = 300m, NumeroCupom = 502, TipoOperacaoCredito = TipoOperacaoCartaoCredito.FA, QtdeParcelas = 3 };
            Assert.True(Tef.StartOperation(ref credit));
            Assert.Contains("PARCELADO", Tef.OperationData[OperationResult.SegundaViaComprovante]);
            var creditControl = (long.Parse(Tef.OperationData[OperationResult.NSU]) - 100000000).ToString("000000");

            // Only the debit's NSU is confirmed, so once FinishTransactions runs the journal shows
            // the debit as confirmed and the unconfirmed credit as undone.
            Assert.True(Tef.ConfirmTransaction(new[] { nsu }));
            Assert.True(Tef.FinishTransactions());
            Assert.Contains($"CONFIRMADA controle={control}", Journal);
            Assert.Contains($"DESFEITA controle={creditControl}", Journal);

            // The cancellation points at the debit by its NSU, and the journal later lists it as
            // cancelled under the same control number.
            var cancel = new OperationInfo { OperationType = OnlinePaymentType.Cancel, NumeroCupom = 504, Nsu = nsu };
            Assert.True(Tef.StartOperation(ref cancel));
            Assert.Contains($"NSU CANCELADO: {nsu}", Tef.OperationData[OperationResult.PrimeiraViaComprovante]);
            Assert.False(Tef.OperationData.ContainsKey(OperationResult.CodigoAutorizacao));
            Assert.True(Tef.FinishTransactions());
            Assert.Contains($"CANCELADA controle={control}", Journal);
        }

        [Fact]
        public void An_operation_the_client_has_no_call_for_fails_with_the_reason()
        {
            var wallet = new OperationInfo { OperationType = OnlinePaymentType.DigitalWallet, ValorTotal = 5m, NumeroCupom = 503 };
            // The provider refuses an operation type it has no call for: StartOperation returns
            // false and raises exactly one error naming that type.
            Assert.False(Tef.StartOperation(ref wallet));
            Assert.Equal("Operação DigitalWallet não disponível no D-TEF.", Errors.Single());
        }

        [Fact]
        public void The_PBM_calls_report_a_refusal_and_reject_a_malformed_networks_reply()
        {
            // The search is refused: it gives null, and the reason is held in LastError and is
            // also the only error raised.
            Assert.Null(Tef.SearchProductsPbmExecute("602", "00002", "777001", "4111111111111111"));
            Assert.NotEmpty(Tef.LastError);
            Assert.Equal(Tef.LastError, Errors.Single());

            var products = Tef.SearchProductsPbmExecute("602", "00001", "123456", "");
            // Keeps the 129 characters that follow the first 13 of the Medicines string and puts
            // "7890000000000" in place of those first 13. The Medicines string must therefore be
            // at least 142 characters long.
            var unauthorized = "7890000000000" + products.Medicines.Substring(13, 129);
            Assert.Null(Tef.SaleTransactionPbmExecute("602", "00001", "0", "123456", products.ControlNumber, "1", unauthorized));
            Assert.Equal(2, Errors.Count);
            Assert.Equal(Tef.LastError, Errors.Last());

            var data = Path.Combine(Folder, "dposdrv.dat");
            var kept = File.ReadAllText(data);
            try
            {
                // With the lines that start with "REDE " removed from the data file, the parameter
                // search throws ArgumentException. The finally block writes back the exact
                // original text so that later tests find the file whole.
                File.WriteAllLines(data, kept.Split('\n').Where(l => !l.StartsWith("REDE ")));
                Assert.Throws<ArgumentException>(() => Tef.SearchParametersPbmExecute("603"));
            }
            finally
            {
                File.WriteAllText(data, kept);
            }
        }
    }
}
