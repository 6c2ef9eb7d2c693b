/*
 * Drives the Sitef provider directly through OnlinePaymentBase. Each test gets a fresh provider
 * whose DisplayError, RequestData and DisplayMenu events feed Errors and read from Answers. Start
 * initializes the provider on first use, queues the replies in prompt order and runs one
 * operation. Results are read from OperationData and LastError. Side effects are read from
 * CliSiTef.jrn, CliSiTef.ini and the restore-point registry values, which PaymentTests also reads
 * through Journal and RestorePoints.
 */
using InteropTools;
using OnlinePayment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SiTef provider through OnlinePaymentBase, as TEF sets it up and calls it, against the
    /// CliSiTef stand-in; the host's answers are queued in the order the prompts come.
    /// </summary>
    public class SitefTests
    {
        /// <summary>
        /// Changing only the last digit, as the refusal test does, gets the sale refused.
        /// </summary>
        public const string Card = "4111111111111111";
        public static readonly string Today = DateTime.Now.ToString("ddMMyyyy");
        /// <summary>
        /// Static, so coupon numbers keep rising across the fresh instance of each test in one run.
        /// </summary>
        static long _coupon = DateTime.Now.Ticks % 1000000000;

        public OnlinePaymentBase Tef;
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly List<DisplayErrorEventArgs> Errors = new List<DisplayErrorEventArgs>();

        public SitefTests()
        {
            // Clearing first keeps a pending sale from an earlier test out of this test's restore
            // points and out of FinishTransactions.
            new OnlinePaymentBase().ClearRestorePoint();
            Tef = NewSitef();
        }

        /// <summary>
        /// terminal is the only setting a test varies here. An empty terminal makes Initialize fail
        /// with an error that names it.
        /// </summary>
        public OnlinePaymentBase NewSitef(string terminal = "00000001")
        {
            var tef = new Sitef
            {
                Company = "00000001", Terminal = terminal, ServerAddress = "127.0.0.1", PinPadPort = "COM3", PinPadMessage = "Teste",
                TypedCreditCard = true, TypedDebitCard = true, CieloPremia = true, CnpjLoja = "12345678000195",
                ServerList = new Dictionary<int, string> { { 1, "127.0.0.1" }, { 2, "" }, { 3, "" }, { 4, "" } }
            };
            tef.DisplayError += (s, e) => Errors.Add(e);
            // A null reply cancels the prompt and sends an empty value. This is how a test cancels
            // a sale at its first prompt.
            tef.RequestData += (s, e) => { var answer = Answers.Dequeue(); e.Cancel = answer == null; e.Value = answer ?? ""; };
            // Menu replies are parsed as integers, so a non-numeric reply throws.
            tef.DisplayMenu += (s, e) => e.Value = int.Parse(Answers.Dequeue());
            return tef;
        }

        public static string Journal => File.ReadAllText("CliSiTef.jrn");
        /// <summary>
        /// Value names under OnlinePaymentsRestorePoint for the current user. A debit sale leaves
        /// one until it is confirmed and finished.
        /// </summary>
        public static List<string> RestorePoints => RegistryTools.CurrentUserEnumValues("OnlinePaymentsRestorePoint");

        public bool Start(OperationInfo operation, params string[] answers)
        {
            foreach (var answer in answers)
                Answers.Enqueue(answer);
            // Initializes only once, so repeated Start calls in one test reuse the session.
            if (!Tef.Initialized)
                Assert.True(Tef.Initialize(false, "Testes", "1.0"));
            return Tef.StartOperation(ref operation);
        }

        /// <summary>
        /// Each call increments the shared counter, so consecutive sales get consecutive coupon
        /// numbers.
        /// </summary>
        public static OperationInfo Sale(OnlinePaymentType type, decimal amount = 12.34m) =>
            new OperationInfo { OperationType = type, ValorTotal = amount, NumeroCupom = ++_coupon, TipoOperacaoDebito = TipoOperacaoCartaoDebito.AV };

        public bool Debit(OperationInfo sale = null) => Start(sale ?? Sale(OnlinePaymentType.DebitCard), Card, "1230", "123");

        [Fact]
        public void Initialize_reports_a_missing_setting_and_starts_with_good_ones()
        {
            Assert.False(NewSitef("").Initialize(false, "Testes", "1.0"));
            Assert.Contains("\"Terminal\"", Errors.Last().Message);
            var noPort = (Sitef)NewSitef();
            noPort.PinPadPort = "";
            Assert.False(noPort.Initialize(false, "Testes", "1.0"));
            // The message for a missing pin pad port ends with two newlines.
            Assert.Equal("A configuração da \"Porta do Pin Pad\" para iniciar o TEF não foi feita.\n\n", Errors.Last().Message);

            Assert.True(Tef.Initialize(false, "Testes", "1.0"));
            Assert.True(Tef.Initialized);
            // Initialize writes CliSiTef.ini, where PinPadPort COM3 becomes Porta=03 under
            // [PinPadCompartilhado].
            Assert.Contains("[PinPadCompartilhado]\nPorta=03", File.ReadAllText("CliSiTef.ini"));
            Assert.Equal("Versão SiTef: 1.00 (stand-in)/1.00", ((Sitef)Tef).ClientVersion);
        }

        [Fact]
        public void A_debit_sale_returns_its_data_and_once_confirmed_and_finished_leaves_nothing_pending()
        {
            var sale = Sale(OnlinePaymentType.DebitCard);
            Assert.True(Debit(sale));
            var data = Tef.OperationData;
            Assert.Contains("COMPROVANTE DE DEBITO - VIA CLIENTE", data[OperationResult.PrimeiraViaComprovante]);
            Assert.Contains("************1111", data[OperationResult.SegundaViaComprovante]);
            Assert.Contains("VALOR: R$ 12,34", data[OperationResult.SegundaViaComprovante]);
            Assert.Equal("00001", data[OperationResult.BandeiraCartao]);
            Assert.Equal("00004", data[OperationResult.Rede]);
            Assert.Equal("0100", data[OperationResult.ModalityCode]);
            // For this sale the authorization code also serves as the title number.
            Assert.Equal(data[OperationResult.CodigoAutorizacao], data[OperationResult.NumeroTitulo]);
            // The restrictions LoadRestrictions gives a debit sale: credit codes are closed, debit ones open.
            var start = Journal.Split('\n').Last(l => l.Contains($"funcao=2 cupom={sale.NumeroCupom} "));
            Assert.Contains(";23;", start);
            Assert.DoesNotContain(";15;", start);
            Assert.EndsWith("51;;]{TipoTratamento=4;}", start);
            Assert.Single(RestorePoints);

            // Confirmation takes the NSUHost value, while the journal line is matched against the
            // NSU field.
            Assert.True(Tef.ConfirmTransaction(new[] { data[OperationResult.NSUHost] }));
            Assert.True(Tef.FinishTransactions());
            Assert.Contains($"CONFIRMADA cupom={sale.NumeroCupom} pagamento=1 nsu={data[OperationResult.NSU]}", Journal);
            Assert.Empty(RestorePoints);

            // An amount of a thousand or more goes without a group separator.
            Assert.True(Debit(Sale(OnlinePaymentType.DebitCard, 1234.5m)));
            Assert.Contains("VALOR: R$ 1234,50", Tef.OperationData[OperationResult.SegundaViaComprovante]);
        }

        [Fact]
        public void A_sale_the_host_cancels_or_the_authorizer_refuses_returns_false_with_the_reason()
        {
            // A single null reply cancels at the first prompt, so no other reply is needed.
            Assert.False(Start(Sale(OnlinePaymentType.DebitCard), (string)null));
            Assert.Equal("Operação cancelada pelo operador.", Tef.LastError);

            // A changed card digit and a changed validity reply are each refused by the
            // authorizer, with different codes reported in LastError.
            Assert.False(Start(Sale(OnlinePaymentType.DebitCard), "4111111111111112", "1230", "123"));
            Assert.Equal("Transação negada pelo autorizador (código 14).", Tef.LastError);
            Assert.False(Start(Sale(OnlinePaymentType.DebitCard), Card, "0120", "123"));
            Assert.Equal("Transação negada pelo autorizador (código 54).", Tef.LastError);
            // Refused and cancelled sales leave no restore point.
            Assert.Empty(RestorePoints);
        }

        [Fact]
        public void CancelAllPendingOperations_undoes_what_nobody_confirmed()
        {
            var confirmed = Sale(OnlinePaymentType.DebitCard);
            var left = Sale(OnlinePaymentType.DebitCard);
            Assert.True(Debit(confirmed));
            Tef.ConfirmTransaction(new[] { Tef.OperationData[OperationResult.NSU] });
            Assert.True(Debit(left));

            // The first sale is confirmed and the second is undone. Errors receive a
            // pending-operations event naming the undone sale's coupon, and a cancellation notice.
            Assert.True(Tef.FinishTransactions());
            Assert.Contains($"CONFIRMADA cupom={confirmed.NumeroCupom} ", Journal);
            Assert.Contains($"DESFEITA cupom={left.NumeroCupom} ", Journal);
            Assert.Contains(Errors, e => e.IdEvent == (int)OnlinePaymentEvent.PendingOperationsFound && e.Message.Contains(left.NumeroCupom.ToString()));
            Assert.Contains(Errors, e => e.IdEvent == (int)OnlinePaymentEvent.SitefCancelation);
            Assert.Empty(RestorePoints);
        }

        [Fact]
        public void A_past_sale_is_cancelled_by_its_nsu_and_date()
        {
            Assert.True(Debit());
            var nsu = Tef.OperationData[OperationResult.NSU];
            Tef.ConfirmTransaction(new[] { nsu });
            Tef.FinishTransactions();
            // The cancel replies end with today's date as ddMMyyyy and the original NSU. An NSU
            // the provider does not know is refused with code 25.
            Assert.True(Start(Sale(OnlinePaymentType.Cancel), "1", "000001", Today, nsu));
            Assert.Contains($"NSU ORIGINAL: {nsu}", Tef.OperationData[OperationResult.PrimeiraViaComprovante]);

            Assert.False(Start(Sale(OnlinePaymentType.Cancel), "1", "000001", Today, "999999"));
            Assert.Contains("código 25", Tef.LastError);
        }

        [Fact]
        public void A_receipt_is_reprinted_from_the_administrative_menu()
        {
            Assert.True(Debit());
            var nsu = Tef.OperationData[OperationResult.NSU];
            var receipt = Tef.OperationData[OperationResult.SegundaViaComprovante];
            var reprint = new OperationInfo { OperationType = OnlinePaymentType.Administration, AdmSelectedOption = AdministrativeOption.Reprint, NumeroCupom = 1 };
            // The administrative reprint takes two menu choices, the date, the NSU and a final
            // choice. The second copy comes back with REIMPRESSAO prepended.
            Assert.True(Start(reprint, "2", "2", Today, nsu, "3"));
            Assert.Equal("REIMPRESSAO\n" + receipt, Tef.OperationData[OperationResult.SegundaViaComprovante]);
        }

        [Fact]
        public void VerifyResponse_accepts_0_and_10000_and_names_every_other_code()
        {
            var sitef = (Sitef)Tef;
            Assert.True(sitef.VerifyResponse(0));
            Assert.True(sitef.VerifyResponse(10000));
            Assert.Empty(Errors);
            // With the second argument true, -5 sets LastError without raising DisplayError.
            Assert.False(sitef.VerifyResponse(-5, true));
            Assert.Equal("Sem comunicação com o SiTef.", Tef.LastError);
            Assert.Empty(Errors);
            // Other codes both set the text and raise exactly one error. For -99 that error reads
            // as undefined.
            Assert.False(sitef.VerifyResponse(-99));
            Assert.Equal("-99 - Erro indefinido.", Errors.Single().Message);
        }
    }
}
