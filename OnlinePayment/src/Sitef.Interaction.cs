/*
 * Runs the library's interactive loop: each command it returns is turned into a host event
 * (message, menu, data request, confirmation, QR code or a wait) and the host's answer is written
 * back for the next call. Return codes become texts through ReturnMessages and VerifyResponse.
 * Waits for the card or customer share _awaitPinPad, _cancTokenAwaitCard and _awaitTimeoutCount
 * with a timer task started by AwaitCustomer and stopped by OperationTransaction. The remaining
 * members settle the current payment, set the establishment number and download a certificate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OnlinePayment
{
    public partial class Sitef : OnlinePaymentBase
    {
        /// <summary>
        /// Texts of the CliSiTef return codes other than 0 and 10000; any other positive code is a
        /// refusal by the authorizer.
        /// </summary>
        private static readonly Dictionary<int, string> ReturnMessages = new Dictionary<int, string>()
        {
            { -1, "Módulo não inicializado." },
            { -2, "Operação cancelada pelo operador." },
            { -3, "Função inválida." },
            { -4, "Falta de memória." },
            { -5, "Sem comunicação com o SiTef." },
            { -6, "Operação cancelada pelo cliente." },
            { -10, "Continuação chamada sem função iniciada." },
            { -12, "Erro na execução da rotina iterativa." },
            { -15, "Operação cancelada pela automação." },
            { -20, "Parâmetro inválido." },
            { -40, "Transação negada pelo servidor SiTef." },
            { -41, "Dados inválidos." },
            { -43, "Falha no pinpad." },
            { -100, "Erro interno do módulo." }
        };

        /// <summary>
        /// True for 0 and 10000. Otherwise LastError takes the code's text and, unless ignored, it
        /// goes to DisplayError.
        /// </summary>
        public bool VerifyResponse(int code, bool ignoreError = false)
        {
            // Both the success and the continue codes count as success, so a caller never treats a
            // pending continuation as an error.
            if (code == (int)TipoRetornoTEF.RetornoOk || code == (int)TipoRetornoTEF.RetornoContinue)
                return true;

            // Known codes use the table; for example 5 gives "Transação negada pelo autorizador
            // (código 5)." and -99 gives "-99 - Erro indefinido.".
            LastError = ReturnMessages.TryGetValue(code, out var message) ? message
                : code > 0 ? $"Transação negada pelo autorizador (código {code})." : $"{code} - Erro indefinido.";
            LogConfig.Debug($"SiTef - VerifyResponse - code: {code} - {LastError}");

            // LastError is set even when ignored, so a caller can still read it.
            if (!ignoreError)
                OnDisplayError(this, new DisplayErrorEventArgs() { Message = LastError });
            return false;
        }

        /// <summary>
        /// Runs the started function to its end, handing each command of the library to the
        /// events and its answer back. Returns whether the function ended well.
        /// </summary>
        private bool OperationTransaction(ref OperationInfo operationInfo)
        {
            // next is what the host says about the current command: 0 to go on, 1 to go back, -1
            // to cancel; it is reset to 0 for every command.
            int command = 0, fieldType = 0, minSize = 0, maxSize = 0, next = 0, result;
            const int bufferSize = 32768;
            // Shared in both directions: the library writes the command text into it and the
            // answer is written back into it before the next call.
            byte[] buffer = new byte[bufferSize];
            string header = "";

            // The loop lasts while the library answers continue; its final code is judged by
            // VerifyResponse at the end.
            while ((result = ContinuaFuncaoSiTefInterativo(ref command, ref fieldType, ref minSize, ref maxSize, buffer, bufferSize, next)) == (int)TipoRetornoTEF.RetornoContinue)
            {
                string text = Encoding.ASCII.GetString(buffer);
                // Only the text before the first NUL is kept, since the rest of the fixed-size
                // buffer is padding.
                text = text.Substring(0, text.IndexOf('\0') < 0 ? text.Length : text.IndexOf('\0'));
                string answer = null;
                next = 0;
                LogConfig.Debug($"SiTef - OperationTransaction - command: {command} | fieldType: {fieldType} | buffer: {text}");

                // Any command but a wait ends the wait for the card or the customer.
                if (command != 23 && _awaitPinPad)
                {
                    // Clearing the flag and cancelling the timer lets a later wait start with a
                    // fresh timeout.
                    _awaitPinPad = false;
                    _cancTokenAwaitCard?.Cancel();
                }

                switch (command)
                {
                    // Command 0 hands over a result field, stored under its field type in
                    // OperationData.
                    case 0:
                        OperationData[fieldType] = text;
                        break;
                    case 1:
                    case 2:
                    case 3:
                        // Commands 1 to 3 map to destinations 0 to 2 by subtracting one.
                        OnDisplayMessage(this, new DisplayMessageEventArgs() { Destination = (MessageDestination)(command - 1), Message = text, Title = "TEF" });
                        break;
                    case 4:
                        // The header is kept across commands and used as the title of the next
                        // menu.
                        header = text;
                        break;
                    case 11:
                    case 12:
                    case 13:
                    case 16:
                        OnClearDisplayMessage(this);
                        break;
                    case 14:
                        header = "";
                        break;
                    case 15:
                        OnDisplayMessage(this, new DisplayMessageEventArgs() { Destination = MessageDestination.Both, Message = text, Title = "TEF" });
                        break;
                    case 20:
                        var confirm = new ConfirmInfoEventArgs() { Message = text };
                        OnConfirmInformation(this, confirm);
                        // Yes answers "0"; any other reply, including none, answers "1".
                        answer = confirm.Return == MessageWindowReturn.Yes ? "0" : "1";
                        break;
                    case 21:
                        // A payment form menu that the operation already answers is skipped
                        // without showing the host any menu.
                        answer = PaymentForm(operationInfo, header);
                        if (answer == null)
                        {
                            // Options come as "1:Crédito;2:Débito": each piece with a colon
                            // becomes number and text, so that gives {1: Crédito, 2: Débito};
                            // pieces without a colon are dropped, and a piece whose prefix is not
                            // a number makes int.Parse throw.
                            var menu = new DisplayMenuEventArgs()
                            {
                                Header = header,
                                Options = text.Split(';').Where(o => o.Contains(':'))
                                    .ToDictionary(o => int.Parse(o.Substring(0, o.IndexOf(':'))), o => o.Substring(o.IndexOf(':') + 1))
                            };
                            OnDisplayMenu(this, menu);
                            next = menu.Cancel ? -1 : menu.Back ? 1 : 0;
                            answer = menu.Value.ToString();
                        }
                        // The header belongs to one menu only, so it is cleared once the menu is
                        // answered.
                        header = "";
                        break;
                    case 22:
                        OnDisplayError(this, new DisplayErrorEventArgs() { Message = text });
                        break;
                    case 23:
                        // Each wait command is one poll, and a false from AwaitCustomer cancels
                        // the operation.
                        next = AwaitCustomer() ? 0 : -1;
                        break;
                    case 29:
                    case 30:
                    case 31:
                    case 34:
                    case 35:
                    case 41:
                        // When field 505 is asked for and the operation gives installments, that
                        // count is answered without asking the host.
                        if (fieldType == 505 && operationInfo.QtdeParcelas > 0)
                        {
                            answer = operationInfo.QtdeParcelas.ToString();
                            break;
                        }
                        var request = new RequestDataEventArgs()
                        {
                            OperationType = operationInfo.OperationType,
                            Field = fieldType,
                            Message = text,
                            MinLength = minSize,
                            MaxLength = maxSize,
                            IsPassword = command == 41
                        };
                        // Type and precision are set only for field types the FieldType table
                        // knows; for others they keep their defaults.
                        if (FieldType.TryGetValue(fieldType, out var field))
                        {
                            request.Type = field.Type;
                            request.Precision = field.Precision;
                        }
                        OnRequestData(this, request);
                        // Cancel wins over Back when both are set.
                        next = request.Cancel ? -1 : request.Back ? 1 : 0;
                        answer = request.Value;
                        break;
                    case 50:
                        // An empty text is sent for command 51 instead of a code.
                        OnShowQrCode(this, new ShowQrCodeEventArgs() { qrCode = text });
                        break;
                    case 51:
                        OnShowQrCode(this, new ShowQrCodeEventArgs() { qrCode = "" });
                        break;
                }

                // A fresh zeroed buffer, so no byte of the previous text survives after the
                // answer.
                buffer = new byte[bufferSize];
                // The answer is cut to bufferSize - 1 bytes, which keeps at least one trailing
                // zero byte; a null answer leaves the buffer empty.
                if (answer != null)
                    Encoding.ASCII.GetBytes(answer, 0, Math.Min(answer.Length, bufferSize - 1), buffer, 0);
            }

            // The wait is ended here too, so a timer never outlives the function.
            _awaitPinPad = false;
            _cancTokenAwaitCard?.Cancel();
            LogConfig.Debug($"SiTef - OperationTransaction - result: {result}");
            return VerifyResponse(result);
        }

        /// <summary>
        /// The answer to a payment form menu that the operation already gives: its credit type, or
        /// else its debit type; null when the menu is another one or the operation gives none.
        /// </summary>
        private string PaymentForm(OperationInfo operationInfo, string header)
        {
            // Only a header containing "pagamento", in any case, is taken as a payment form menu.
            if (header.IndexOf("pagamento", StringComparison.OrdinalIgnoreCase) < 0)
                return null;
            // A credit type answers unless the operation is a debit card; a debit card, or an
            // operation without a credit type, uses the debit type.
            if (operationInfo.TipoOperacaoCredito != TipoOperacaoCartaoCredito.NONE && operationInfo.OperationType != OnlinePaymentType.DebitCard)
                return GetCreditPaymentForm(operationInfo.TipoOperacaoCredito).ToString();
            if (operationInfo.TipoOperacaoDebito != TipoOperacaoCartaoDebito.NONE)
                return GetDebitPaymentForm(operationInfo.TipoOperacaoDebito).ToString();
            return null;
        }

        /// <summary>
        /// One poll while the library waits for the card or the customer: the first starts the
        /// timeout, each tells the host the seconds left. False when the wait must stop: the host
        /// cancelled, SetCancelOperation was called, or the time ran out.
        /// </summary>
        private bool AwaitCustomer()
        {
            // Only the first poll of a wait starts a timer, and it is restarted only after
            // OperationTransaction clears the flag.
            if (!_awaitPinPad)
            {
                _awaitPinPad = true;
                _cancTokenAwaitCard = new CancellationTokenSource();
                // The count starts at the full timeout each time a wait begins.
                _awaitTimeoutCount = _awaitTimeout;
                var token = _cancTokenAwaitCard.Token;
                // The timer runs on the thread pool with the token of this wait, so cancelling
                // that source stops only this wait's timer.
                Task.Run(() => TimerCancel(token));
            }

            // Timeout is reported when the count has reached zero or below, and the host may set
            // it or Cancel on the event.
            var status = new CollectStatusEventArgs() { RemainingTime = _awaitTimeoutCount, Timeout = _awaitTimeoutCount <= 0 };
            OnCollectStatus(this, status);
            // Any of the three stops the wait; polling goes on only when none is set.
            return !(status.Cancel || status.Timeout || _operacaoCancelada);
        }

        /// <summary>
        /// Confirms the given payment of the current coupon and drops the coupon's restore point.
        /// </summary>
        public bool ConfirmCurrentOperation(string paymentNumber)
        {
            return FinishCurrentOperation(1, paymentNumber);
        }

        /// <summary>
        /// Undoes the given payment of the current coupon and drops the coupon's restore point.
        /// </summary>
        public bool CancelCurrentOperation(string paymentNumber)
        {
            return FinishCurrentOperation(0, paymentNumber);
        }

        private bool FinishCurrentOperation(int confirm, string paymentNumber)
        {
            LogConfig.Debug($"SiTef - FinishCurrentOperation - confirm: {confirm} | CurrentFiscalReceipt: {CurrentFiscalReceipt} | paymentNumber: {paymentNumber}");
            // Confirm is 1 and undo is 0; the coupon date and time come from CurrentDateTime as
            // yyyyMMdd and HHmmss, and payment "3" is sent as {NumeroPagamentoCupom=3}.
            FinalizaFuncaoSiTefInterativo(confirm, CurrentFiscalReceipt, CurrentDateTime.ToString("yyyyMMdd"), CurrentDateTime.ToString("HHmmss"), $"{{NumeroPagamentoCupom={paymentNumber}}}");
            // The restore point is dropped after the call in both the confirm and the undo case.
            RemoveRestorePoint(CurrentFiscalReceipt);
            return true;
        }

        public override bool ConfiguraCNPJEstabelecimento(string cnpjEstabelecimento)
        {
            // Stores the number through SetCnpjValue; this method returns true in every case.
            SetCnpjValue(cnpjEstabelecimento);
            return true;
        }

        /// <summary>
        /// Fetches the certificate at url and saves it at pathCertificado.
        /// </summary>
        public override bool BuscaCertificado(string url, string pathCertificado)
        {
            try
            {
                using (var client = new WebClient())
                {
                    // DownloadFile writes the file at the given path, and any exception it throws
                    // lands in the catch below.
                    client.DownloadFile(url, pathCertificado);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception's message goes into LastError and DisplayError, and the method
                // returns false.
                LastError = $"Não foi possível obter o certificado: {ex.Message}";
                OnDisplayError(this, new DisplayErrorEventArgs() { Message = LastError });
                return false;
            }
        }
    }
}
