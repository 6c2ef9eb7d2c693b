/*
 * Drives a native card and PBM client through P/Invoke. Initialize writes the client's settings
 * file and starts the client, and must succeed before any transaction. StartOperation runs a whole
 * transaction in one blocking call, then reads the reply fields and receipts into OperationData
 * and, for sales, records the transaction in _pending under its NSU. ConfirmTransaction only marks
 * entries; FinishTransactions confirms the marked ones, undoes every other one and closes the
 * round, while UndoTransaction and CancelAllPendingOperations undo at once. A PBM sale reuses what
 * the products query of the same coupon stored in _productQueries, and its control number feeds
 * the later receipt printing.
 */
using InteropTools;
using OnlinePayment.Pbm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace OnlinePayment
{
    /// <summary>
    /// The D-TEF provider: the DPOS client library (dposdrv) shows its own screens, so each call
    /// returns when its transaction is over. Sales stay pending until TEF confirms them.
    /// </summary>
    public class Direcao : OnlinePaymentBase
    {
        #region Imports
        /// <summary>
        /// Writes one key of an INI-style file; Initialize treats a false return as a failed setup.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool WritePrivateProfileString(string Section, string KeyName, string String, string FileName);

        [DllImport("dposdrv")] private static extern int InicializaDPOS();
        /// <summary>
        /// A StringBuilder argument is marshalled as a writable buffer whose capacity bounds what
        /// the client can write back, which is why every buffer below is created with an explicit
        /// size.
        /// </summary>
        [DllImport("dposdrv")] private static extern int TransacaoCartaoDebito(string valor, string cupom, StringBuilder controle);
        [DllImport("dposdrv")] private static extern int TransacaoCartaoCreditoCompleta(string valor, string cupom, StringBuilder controle, string tipoOperacao, string parcelas, string valorParcela, string taxaServico, string permiteAlteracao, StringBuilder reservado);
        [DllImport("dposdrv")] private static extern int TransacaoCartaoVoucher(string valor, string cupom, StringBuilder controle);
        [DllImport("dposdrv")] private static extern int TransacaoCartaoPrivateLabelCompleta(string valor, string cupom, StringBuilder controle, string tipoOperacao, string parcelas, string valorEntrada, string taxaServico, string permiteAlteracao, StringBuilder reservado);
        [DllImport("dposdrv")] private static extern int TransacaoCelular(string valor, string cupom, StringBuilder controle);
        [DllImport("dposdrv")] private static extern int TransacaoCancelamentoPagamento(StringBuilder controle);
        [DllImport("dposdrv")] private static extern int TransacaoReimpressaoCupom();
        /// <summary>
        /// ConfirmaCartao and DesfazCartao receive the control number stored in _pending; Settle
        /// passes one of them as its call.
        /// </summary>
        [DllImport("dposdrv")] private static extern int ConfirmaCartao(string controle);
        [DllImport("dposdrv")] private static extern int DesfazCartao(string controle);
        [DllImport("dposdrv")] private static extern int FinalizaTransacao();
        /// <summary>
        /// Fills the full and the reduced receipt of the transaction with that control number; used
        /// both after a card transaction and for PBM receipts.
        /// </summary>
        [DllImport("dposdrv")] private static extern int ObtemComprovanteTransacao(string controle, StringBuilder comprovante, StringBuilder reduzido);
        [DllImport("dposdrv")] private static extern int DadosUltimaTransacao(StringBuilder dados);
        [DllImport("dposdrv")] private static extern int ObtemUltimoErro(StringBuilder erro);
        [DllImport("dposdrv")] private static extern int ConsultaParametrosPBM(string cupom, StringBuilder qtdRedes, StringBuilder dadosRedes, StringBuilder mensagem);
        [DllImport("dposdrv")] private static extern int ConsultaProdutosPBM(string cupom, string rede, string trilha1, string trilha2, string digitado, string autorizacao, StringBuilder dadosCRM, StringBuilder tipoVenda, StringBuilder valorTotal, StringBuilder valorVista, StringBuilder valorCartao, StringBuilder credenciado, StringBuilder qtdMedicamentos, StringBuilder medicamentos, StringBuilder reservado, StringBuilder controle, StringBuilder mensagem);
        [DllImport("dposdrv")] private static extern int TransacaoVendaPBM(StringBuilder valorTotal, string cupom, string rede, string trilha1, string trilha2, string digitado, string autorizacao, string nsuConsulta, string dadosCRM, string tipoVenda, string valorVista, string valorCartao, string credenciado, string regraNegocio, StringBuilder qtdMedicamentos, StringBuilder medicamentos, StringBuilder reservado, StringBuilder controle, StringBuilder controleRede, StringBuilder mensagem);
        [DllImport("dposdrv")] private static extern int ConfirmaVendaPBM(string controle);
        [DllImport("dposdrv")] private static extern int TransacaoCancelamentoVendaPBM(string controle);
        [DllImport("dposdrv")] private static extern int TransacaoReimpressaoVendaPBM();
        #endregion

        /// <summary>
        /// Transactions waiting for TEF's word, keyed by NSU: their control number, and whether TEF
        /// asked to confirm them.
        /// </summary>
        private readonly Dictionary<string, (string Control, bool Confirm)> _pending = new Dictionary<string, (string, bool)>();
        /// <summary>
        /// What the products query of each coupon returned, for the sale that follows it.
        /// </summary>
        private readonly Dictionary<string, BrowsePbmProducts> _productQueries = new Dictionary<string, BrowsePbmProducts>();
        /// <summary>
        /// Control number of the latest PBM sale that succeeded; empty until one does, and then
        /// used when a print request carries no digits.
        /// </summary>
        private string _lastPbmSale = "";

        /// <summary>
        /// Company, Terminal, PinPadPort and the two typed-card flags are only read by Initialize,
        /// so a change takes effect at the next Initialize.
        /// </summary>
        public string Company { get; set; }
        public string Terminal { get; set; }
        public string PinPadPort { get; set; }
        public bool TypedCreditCard { get; set; }
        public bool TypedDebitCard { get; set; }
        /// <summary>
        /// The D-TEF client's own folder, where its settings are written.
        /// </summary>
        public string WorkingFolder { get; set; }

        public override string GetGatewayName()
        {
            return "DTEF";
        }

        /// <summary>
        /// The base setup runs first, then the settings are written, and only then is the client
        /// started, so it reads the values just written.
        /// </summary>
        public override bool Initialize(bool confirmUnfinishedOperations, string applicationName, string applicationVersion)
        {
            LogConfig.Debug($"DTEF - Initialize - Company: {Company} | Terminal: {Terminal} | WorkingFolder: {WorkingFolder}");
            if (!base.Initialize(confirmUnfinishedOperations, applicationName, applicationVersion))
                return false;
            TEFType = TEFType.Direcao;

            // A null WorkingFolder gives just the bare file name dposdrv.ini.
            var settings = Path.Combine(WorkingFolder ?? "", "dposdrv.ini");
            // The && chain stops at the first write that fails, leaving the later keys unwritten;
            // a null Company or Terminal is passed on as null, while a null PinPadPort is written
            // as empty.
            var written = WritePrivateProfileString("DPOS", "Empresa", Company, settings) &&
                WritePrivateProfileString("DPOS", "Terminal", Terminal, settings) &&
                WritePrivateProfileString("DPOS", "PortaPinPad", PinPadPort ?? "", settings) &&
                WritePrivateProfileString("DPOS", "CartaoDigitadoCredito", TypedCreditCard ? "1" : "0", settings) &&
                WritePrivateProfileString("DPOS", "CartaoDigitadoDebito", TypedDebitCard ? "1" : "0", settings);
            // Failed with a message always returns true here, so Initialize returns false with
            // that text in LastError.
            if (!written)
                return Failed(-1, $"Erro salvando as configurações do D-TEF em \"{settings}\".");

            // Initialized mirrors the start result: true only when InicializaDPOS returned 0.
            Initialized = !Failed(InicializaDPOS());
            return Initialized;
        }

        /// <summary>
        /// True, with LastError and DisplayError, when the client answered other than 0; the text is
        /// the client's last error unless one is given.
        /// </summary>
        private bool Failed(int result, string message = null)
        {
            // Zero is success: nothing is logged or raised and the caller continues.
            if (result == 0)
                return false;
            var error = new StringBuilder(1024);
            // The client is asked for its own text only when no message was given, so a given
            // message never calls into the client.
            if (message == null)
                ObtemUltimoErro(error);
            LastError = message ?? error.ToString();
            LogConfig.Debug($"DTEF - Failed - result: {result} - {LastError}");
            OnDisplayError(this, new DisplayErrorEventArgs() { Message = LastError });
            return true;
        }

        /// <summary>
        /// One call per operation type, each blocking until the client finishes its screens; any
        /// nonzero result stops the method before the reply is read.
        /// </summary>
        public override bool StartOperation(ref OperationInfo operationInfo)
        {
            base.StartOperation(ref operationInfo);
            LogConfig.Debug($"DTEF - StartOperation - OperationType: {operationInfo.OperationType} - NumeroCupom: {operationInfo.NumeroCupom}");
            // A fresh dictionary per operation, so no field of an earlier transaction survives
            // into this one.
            OperationData = new Dictionary<int, string>();
            CurrentFiscalReceipt = operationInfo.NumeroCupom.ToString();

            // The amount goes in cents, and the cast drops any fraction of a cent: 12.34 becomes
            // "1234", and 12.345 becomes "1234" too.
            var amount = ((long)(operationInfo.ValorTotal * 100)).ToString();
            // Seeded with the operation's NSU (empty when null), which is what the cancellation
            // call receives; capacity 64 bounds what the client writes back.
            var control = new StringBuilder(operationInfo.Nsu ?? "", 64);
            var reserved = new StringBuilder(1024);
            // Only the credit and private label calls use the form, installments and fee; the
            // others ignore them.
            var form = GetCreditPaymentForm(operationInfo.TipoOperacaoCredito).ToString();
            var installments = operationInfo.QtdeParcelas.ToString();
            // The service fee is converted to cents the same way as the amount.
            var fee = ((long)(operationInfo.ValorTaxaServico * 100)).ToString();
            int result;
            switch (operationInfo.OperationType)
            {
                case OnlinePaymentType.DebitCard:
                    result = TransacaoCartaoDebito(amount, CurrentFiscalReceipt, control);
                    break;
                case OnlinePaymentType.CreditCard:
                    result = TransacaoCartaoCreditoCompleta(amount, CurrentFiscalReceipt, control, form, installments, "0", fee, "0", reserved);
                    break;
                // The function tree: private label when a credit type is given, voucher otherwise.
                case OnlinePaymentType.Payment when operationInfo.TipoOperacaoCredito != TipoOperacaoCartaoCredito.NONE:
                    result = TransacaoCartaoPrivateLabelCompleta(amount, CurrentFiscalReceipt, control, form, installments, "0", fee, "0", reserved);
                    break;
                case OnlinePaymentType.Payment:
                    result = TransacaoCartaoVoucher(amount, CurrentFiscalReceipt, control);
                    break;
                case OnlinePaymentType.PrePaidCharge:
                    result = TransacaoCelular(amount, CurrentFiscalReceipt, control);
                    break;
                case OnlinePaymentType.Cancel:
                    result = TransacaoCancelamentoPagamento(control);
                    break;
                // Only the reprint option is handled; every other administration option falls to
                // the default branch.
                case OnlinePaymentType.Administration when operationInfo.AdmSelectedOption == AdministrativeOption.Reprint:
                    result = TransacaoReimpressaoCupom();
                    break;
                default:
                    // Failed(-1, …) always returns true, so an unsupported type returns false
                    // after raising DisplayError with the text.
                    return !Failed(-1, $"Operação {operationInfo.OperationType} não disponível no D-TEF.");
            }
            if (Failed(result))
                return false;

            // The reply of the last transaction is read once into a 4096-character buffer, and
            // each field is taken from it with ExtractInfo.
            var data = new StringBuilder(4096);
            DadosUltimaTransacao(data);
            var reply = data.ToString();
            // Only what the client returned, so TEF falls back where a field is missing.
            foreach (var (field, key) in new[] { (OperationResult.NSU, FileIdentifier.Nsu), (OperationResult.CodigoAutorizacao, FileIdentifier.CodigoAutorizacao),
                (OperationResult.Rede, FileIdentifier.Rede), (OperationResult.BandeiraCartao, FileIdentifier.BandeiraCartao) })
            {
                var value = ExtractInfo(key, reply);
                if (value != "")
                    OperationData[field] = value;
            }
            // The transaction id serves as the control number for the receipt call below and for
            // confirming or undoing later.
            var id = ExtractInfo(FileIdentifier.Id, reply);

            var receipt = new StringBuilder(8192);
            var shortReceipt = new StringBuilder(8192);
            // The reduced receipt becomes the first copy and the full receipt the second.
            ObtemComprovanteTransacao(id, receipt, shortReceipt);
            OperationData[OperationResult.PrimeiraViaComprovante] = shortReceipt.ToString();
            OperationData[OperationResult.SegundaViaComprovante] = receipt.ToString();

            // Only sales stay pending: a cancellation or a reprint is final.
            if (operationInfo.OperationType != OnlinePaymentType.Administration && operationInfo.OperationType != OnlinePaymentType.Cancel)
                _pending[OperationData[OperationResult.NSU]] = (id, false);
            return true;
        }

        public override bool ConfirmTransaction(string[] documents)
        {
            // Documents may carry a prefix before a colon: "1:000123" marks NSU "000123", and a
            // text without a colon is used whole; NSUs not pending are skipped, so this returns
            // true whatever it is given.
            foreach (var nsu in documents.Select(d => d.Right(":")).Where(_pending.ContainsKey).ToList())
                _pending[nsu] = (_pending[nsu].Control, true);
            return true;
        }

        public override bool UndoTransaction(string[] documents)
        {
            // Undoes at once and drops each undone entry; NSUs that are not pending are ignored.
            return Settle(documents.Select(d => d.Right(":")).Where(_pending.ContainsKey), DesfazCartao);
        }

        /// <summary>
        /// Confirms what TEF marked, undoes the rest, and closes the round.
        /// </summary>
        public override bool FinishTransactions(bool clearRestorePoint = true)
        {
            // The order matters: confirmed entries are removed by the first Settle, so
            // CancelAllPendingOperations only undoes those TEF never marked. With NSUs A marked
            // and B unmarked, A is confirmed, B undone, then the round is closed. If any step
            // fails the rest are skipped.
            return Settle(_pending.Where(p => p.Value.Confirm).Select(p => p.Key), ConfirmaCartao) && CancelAllPendingOperations() && !Failed(FinalizaTransacao());
        }

        public override bool CancelAllPendingOperations()
        {
            // Undoes every entry still pending, marked or not.
            return Settle(_pending.Keys, DesfazCartao);
        }

        /// <summary>
        /// Hands each pending transaction of these NSUs to the client call, confirm or undo, and
        /// drops it; stops at the first the client refuses.
        /// </summary>
        private bool Settle(IEnumerable<string> nsus, Func<string, int> call)
        {
            // ToList copies the NSUs first, because some callers pass a lazy query over _pending
            // itself, and removing entries while that query is enumerated would throw.
            foreach (var nsu in nsus.ToList())
            {
                // A refused call returns false at once; that entry and every one after it stay
                // pending for a later attempt.
                if (Failed(call(_pending[nsu].Control)))
                    return false;
                _pending.Remove(nsu);
            }
            return true;
        }

        /// <summary>
        /// Undoes what TEF had marked to confirm.
        /// </summary>
        public override bool UndoConfirmedTransactions()
        {
            // Passes bare NSUs, which UndoTransaction's colon split leaves whole unless they
            // contain a colon.
            return UndoTransaction(_pending.Where(p => p.Value.Confirm).Select(p => p.Key).ToArray());
        }

        #region [ Pbm ]
        public override BrowsePbmParameters SearchParametersPbmExecute(string numeroCupom)
        {
            // The count and network buffers are filled by the client; on failure null is returned
            // and LastError holds the client's text.
            StringBuilder networks = new StringBuilder(8192), count = new StringBuilder(16), message = new StringBuilder(1024);
            var result = ConsultaParametrosPBM(numeroCupom, count, networks, message);
            if (Failed(result))
                return null;
            // The result passed on is always 0 here, since any other code returned null above.
            return new BrowsePbmParameters(result, numeroCupom, count.ToString(), networks.ToString(), message.ToString());
        }

        public override BrowsePbmProducts SearchProductsPbmExecute(string numeroCupom, string redePbm, string autorizacao, string cardNumber)
        {
            StringBuilder crm = new StringBuilder(256), saleType = new StringBuilder(16), total = new StringBuilder(32), sightValue = new StringBuilder(32),
                cardValue = new StringBuilder(32), accredited = new StringBuilder(64), count = new StringBuilder(16), medicines = new StringBuilder(65536),
                reserved = new StringBuilder(1024), control = new StringBuilder(64), message = new StringBuilder(1024);
            // Both card track arguments go in empty, and the card number is passed as the typed
            // card.
            var result = ConsultaProdutosPBM(numeroCupom, redePbm, "", "", cardNumber, autorizacao, crm, saleType, total, sightValue, cardValue, accredited, count, medicines, reserved, control, message);
            if (Failed(result))
                return null;
            var products = new BrowsePbmProducts(result, numeroCupom, redePbm, "", "", cardNumber, autorizacao, crm.ToString(), saleType.ToString(), total.ToString(),
                sightValue.ToString(), cardValue.ToString(), accredited.ToString(), count.ToString(), medicines.ToString(), reserved.ToString(), control.ToString(), message.ToString());
            // Stored per coupon for SaleTransactionPbmExecute; a new query on the same coupon
            // replaces the stored one.
            _productQueries[numeroCupom] = products;
            return products;
        }

        /// <summary>
        /// The sale of the medicines given, with what the products query of that coupon returned
        /// for the values the caller does not pass.
        /// </summary>
        public override SaleTransactionPbm SaleTransactionPbmExecute(string couponNumber, string networkPbm, string medicinesTotalValue, string authorization,
            string controlNumber, string quantityMedicines, string medicines)
        {
            // A sale without a prior products query for that coupon fails before calling the
            // client, with the text in LastError and DisplayError.
            if (!_productQueries.TryGetValue(couponNumber, out var query))
            {
                Failed(-1, $"Nenhuma consulta de produtos PBM para o cupom {couponNumber}.");
                return null;
            }
            // The total, quantity and medicines buffers are seeded with the caller's values and
            // may be rewritten by the client, which is why the returned object reads them back.
            StringBuilder total = new StringBuilder(medicinesTotalValue, 32), count = new StringBuilder(quantityMedicines, 16), sold = new StringBuilder(medicines, 65536),
                reserved = new StringBuilder(1024), control = new StringBuilder(64), networkControl = new StringBuilder(64), message = new StringBuilder(1024);
            // The track, typed card, CRM, sale type, cash, card and accredited values all come
            // from the stored query; the business rule argument is empty.
            var result = TransacaoVendaPBM(total, couponNumber, networkPbm, query.Trail1, query.Trail2, query.Typed, authorization, controlNumber, query.CrmData, query.TypeForSale,
                query.SigthValue, query.CardValue, query.AccreditedCode, "", count, sold, reserved, control, networkControl, message);
            if (Failed(result))
                return null;
            // Recorded only after a successful sale, so a failed sale keeps the previous control
            // number.
            _lastPbmSale = control.ToString();
            return new SaleTransactionPbm(result, total.ToString(), couponNumber, networkPbm, query.Trail1, query.Trail2, query.Typed, authorization, controlNumber,
                query.CrmData, query.TypeForSale, query.SigthValue, query.CardValue, query.AccreditedCode, "", count.ToString(), sold.ToString(), reserved.ToString(),
                control.ToString(), networkControl.ToString(), message.ToString(), ReceiptLines(_lastPbmSale));
        }

        public override bool ConfirmsSalePbmExecute(string numeroControle)
        {
            return !Failed(ConfirmaVendaPBM(numeroControle));
        }

        /// <summary>
        /// The receipt lines of the sale with that control number, or of the last sale when it
        /// holds none.
        /// </summary>
        public override string[] PrintSalePbmExecute(string controlCode, DateTime currentDate)
        {
            // Only the digits count: "CTL-00123" becomes "00123", while a code without digits,
            // such as "none", falls back to the last sale.
            var control = controlCode.NumbersOnly();
            return ReceiptLines(control.IsNullOrEmpty() ? _lastPbmSale : control);
        }

        public override string[] ReprintLastSalePbmExecute(string controlCode, DateTime currentDate)
        {
            if (Failed(TransacaoReimpressaoVendaPBM()))
                return null;
            // A null code becomes empty, since NumbersOnly cannot take null, so printing falls
            // back to the last sale.
            return PrintSalePbmExecute(controlCode ?? "", currentDate);
        }

        public override bool CancellationTransactionPbmSaleExecute(string controlNumber, string reserved)
        {
            return !Failed(TransacaoCancelamentoVendaPBM(controlNumber));
        }

        /// <summary>
        /// Null when the client refuses; otherwise the full receipt split on '\n', so a '\r' before
        /// each '\n' stays at the end of its line.
        /// </summary>
        private string[] ReceiptLines(string control)
        {
            StringBuilder receipt = new StringBuilder(8192), shortReceipt = new StringBuilder(8192);
            if (Failed(ObtemComprovanteTransacao(control, receipt, shortReceipt)))
                return null;
            return receipt.ToString().Split('\n');
        }
        #endregion
    }
}
