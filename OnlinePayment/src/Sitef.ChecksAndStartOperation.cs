/*
 * Runs a card-payment library's interactive call sequence to check the server, find and check the
 * pinpad, and start a payment operation. CheckServer and StartOperation both open a session with
 * IniciaFuncaoSiTefInterativo (or its AA variant) and pass the return code to VerifyResponse.
 * CheckServer then drives ContinuaFuncaoSiTefInterativo itself, while StartOperation hands the
 * open session to OperationTransaction. Feedback goes out through OnDisplayMessage and
 * OnDisplayError, and a DisplayErrorEventArgs whose Return stays default is read as consent to
 * call Initialize. Shared state includes ServerConnected, PinPadConnected, PinPadPort,
 * CurrentFiscalReceipt, OperationData and _operacaoCancelada.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using InteropTools;

namespace OnlinePayment;

public partial class Sitef
    : OnlinePaymentBase
{
    /// <summary>
    /// Check the Server connection.
    /// </summary>
    private bool CheckServer (
        bool ignoreError = false
    )
    {
        // Once a check succeeds, later calls return here at once; ServerConnected is only set at
        // the end, from whether the loop expired.
        if (ServerConnected) return true;

        CurrentDateTime = DateTime.Now;

        LogConfig.Debug($"SiTef - CheckServer - {CurrentDateTime} - ignoreError: {ignoreError}");

        // Both strings come from the same CurrentDateTime, so the 8-digit date and 6-digit time
        // describe one instant.
        string dt = CurrentDateTime.ToString ("yyyyMMdd");
        string tt = CurrentDateTime.ToString ("HHmmss");

        DisplayMessageEventArgs args = new DisplayMessageEventArgs();
        args.Title = "TEF";
        args.Message = "Verificando o servidor do SiTef. Aguarde...";
        OnDisplayMessage(this, args);

        LogConfig.Debug($"SiTef - CheckServer - IniciaFuncaoSiTefInterativo - CurrentFiscalReceipt: {CurrentFiscalReceipt}");

        int intReturn = IniciaFuncaoSiTefInterativo (
            (int)OnlinePaymentType.Communication
            , ""
            , CurrentFiscalReceipt
            , dt
            , tt
            , ""
            , ""
        );

        LogConfig.Debug($"SiTef - CheckServer - IniciaFuncaoSiTefInterativo - intReturn: {intReturn}");

        // args is reused so that later OnDisplayMessage calls with an empty message clear the
        // waiting text on the failure and normal exit paths.
        args.Message = "";

        if ( ! VerifyResponse (intReturn, ignoreError))
        {
            OnDisplayMessage(this, args);
            return false;
        }

        bool expired = false;
        int intCommand   = 0;
        int intFieldType = 0;
        int intMinSize   = 0;
        int intMaxSize   = 0;
        // The library writes into this 32768-byte buffer at each ContinuaFuncaoSiTefInterativo
        // step; intContinue stays 0 throughout the loop.
        int intBufSize   = 32768;
        int intContinue  = 0;

        byte[] btBuffer = new byte[intBufSize];
        Array.Clear (btBuffer, 0, btBuffer.Length);

        var startDate = DateTime.Now;
        LogConfig.Debug($"SiTef - CheckServer - ContinuaFuncaoSiTefInterativo - start");

        do {
            intReturn = ContinuaFuncaoSiTefInterativo (
                ref intCommand
                , ref intFieldType
                , ref intMinSize
                , ref intMaxSize
                , btBuffer
                , intBufSize
                , intContinue
            );

            // The library leaves a NUL-terminated string in a larger buffer, so the text is cut at
            // the first NUL; it is used only for the log line.
            string msgBuffer = Encoding.ASCII.GetString (btBuffer, 0, btBuffer.Length);
            if (msgBuffer.IndexOf("\0") >= 0)
                msgBuffer = msgBuffer.Substring (0, msgBuffer.IndexOf("\0"));

            LogConfig.Debug($"SiTef - CheckServer - ContinuaFuncaoSiTefInterativo - loop - intCommand: {intCommand} | btBuffer: {msgBuffer.Trim()}");

            // Any return other than RetornoContinue ends the loop, and that code is then judged by
            // VerifyResponse after the loop.
            if (intReturn != (int)TipoRetornoTEF.RetornoContinue)
                break;

            switch (intCommand) {
                case 20:
                    // For command 20, the reply handed back on the next call is "0" padded with
                    // NULs to the full buffer size.
                    btBuffer = Encoding.ASCII.GetBytes ("0".PadRight (intBufSize, '\0'));
                    break;
                case 22:
                    // For command 22, the untrimmed buffer text is searched for two message
                    // fragments. Either one shows an error and returns false without clearing the
                    // display or touching ServerConnected. The buffer is replaced with a zeroed
                    // one so the next call starts empty.
                    string texto = ByteArrayParaString (btBuffer);
                    btBuffer = new byte[intBufSize];

                    if (texto.Contains ("CNPJ divergente")) {
                        var errorArgs = new DisplayErrorEventArgs () {
                            Message = "O CNPJ cadastrado não corresponde ao registrado no módulo SiTef.\n\r Não será possivel efetuar vendas com cartão (TEF)."
                        };
                        OnDisplayError(this, errorArgs);
                        return false;
                    }
                    if (texto.Contains ("CNPJ automacao")) {
                        var errorArgs = new DisplayErrorEventArgs () {
                            Message = "O CNPJ da automação cadastrado não corresponde ao registrado no módulo SiTef.\n\r Não será possivel efetuar vendas com cartão (TEF)."
                        };
                        OnDisplayError(this, errorArgs);
                        return false;
                    }
                    break;
            }

            // The loop is capped at 60 seconds from startDate; on expiry it breaks with intReturn
            // still equal to RetornoContinue and expired set.
            if (DateTime.Now.Subtract(startDate).TotalSeconds > 60) {
                LogConfig.Debug($"SiTef - CheckServer - ContinuaFuncaoSiTefInterativo - break - startDate [{startDate}] is greater than 60s");
                expired = true;
                break;
            }

            // Listeners are polled on each pass. Cancel, timeout or _operacaoCancelada stops the
            // loop but leaves expired false.
            var args2 = new CollectStatusEventArgs();
            OnCollectStatus(this, args2);

            if (args2.Cancel || args2.Timeout || _operacaoCancelada) {
                LogConfig.Debug(string.Format (
                    "SiTef - CheckServer - ContinuaFuncaoSiTefInterativo - " +
                    "Cancel: {0} | " +
                    "Timeout: {1} | " +
                    "_operacaoCancelada: {2}"
                    , args2.Cancel
                    , args2.Timeout
                    , _operacaoCancelada
                )
                );
                break;
            }
        } while (intReturn == (int)TipoRetornoTEF.RetornoContinue);

        LogConfig.Debug($"SiTef - CheckServer - ContinuaFuncaoSiTefInterativo - end - intReturn: {intReturn}");

        OnDisplayMessage(this, args);
        if ( ! VerifyResponse (intReturn, ignoreError))
            return false;

        // The expiry error is shown only when ignoreError is false, and only if VerifyResponse has
        // accepted the last return code.
        if (expired && !ignoreError) {
            var serverArgs = new DisplayErrorEventArgs () {
                Message = "Tempo de verificação expirado.\n\nOs atendimentos com cartões não serão possíveis."
            };
            OnDisplayError(this, serverArgs);
        }

        // Only expiry decides the connected flag, so a cancelled loop that passes VerifyResponse
        // still marks the server as connected.
        ServerConnected = ! expired;
        return !expired;
    }

    /// <summary>
    /// Decodes the whole array as ASCII without trimming, so trailing zero bytes stay as '\0'
    /// characters; Contains checks still find text before them.
    /// </summary>
    public static string ByteArrayParaString (byte[] matrizByte)
    {
        ASCIIEncoding codificador = new ASCIIEncoding();
        return codificador.GetString(matrizByte);
    }

    /// <summary>
    /// Check if pin pad exists.
    /// </summary>
    /// <returns><c>true</c>, if pin pad was found, <c>false</c> otherwise.</returns>
    public bool FindPinPad ()
    {
        LogConfig.Debug("SiTef - FindPinPad ");

        var args = new DisplayMessageEventArgs () { Title = "TEF" };

        // Each serial port is tried in turn by starting the current executable with "FINDPINPAD
        // <port>" and reading its exit code. PinPadPort is set before each launch, so it names the
        // port under test.
        List<string> ports = System.IO.Ports.SerialPort.GetPortNames ().ToList ();

        int intReturn = -1;

        foreach (var port in ports) {
            args.Message = $"Testando a conexão com o pinpad na {port}. Aguarde...";
            OnDisplayMessage(this, args);

            PinPadPort = port;
            using var currentProcess = Process.GetCurrentProcess ();
            // With `using var` inside the loop, both Process objects are disposed at the end of
            // each iteration.
            using var teste = Process.Start (currentProcess.ProcessName + ".exe", $"FINDPINPAD {this.PinPadPort}")!;

            // A child process still running after 5000 ms is killed and the port is skipped;
            // intReturn keeps its previous value.
            if (!teste.WaitForExit (5000)) {
                teste.Kill ();
                PinPadPort = String.Empty;
                continue;
            }
            intReturn = teste.ExitCode;

            // An exit code of 0 stops the search with PinPadPort left set. With no ports at all,
            // intReturn stays -1 and the result is false.
            if (intReturn == 0) break;
            PinPadPort = String.Empty;
        }
        args.Message = "";
        OnDisplayMessage(this, args);
        return intReturn == 0;
    }

    public bool CheckPinPad ()
    {
        return CheckPinPad(false, false);
    }

    /// <summary>
    /// The base check runs first. justVerify skips the initialize prompt, parameter verification
    /// and the waiting message, and only reports presence.
    /// </summary>
    public override bool CheckPinPad (bool ComeFromInitializing, bool justVerify = false)
    {
        LogConfig.Debug($"SiTef - CheckPinPad - ComeFromInitializing: {ComeFromInitializing}");
        if ( ! base.CheckPinPad (ComeFromInitializing, false))
            return false;

        // Resetting the flag here leaves it false on every failure path below.
        PinPadConnected = false;

        var error = new DisplayErrorEventArgs ();
        if ( ! Initialized && ! ComeFromInitializing && ! justVerify) {
            error.Message = "O TEF não foi iniciado.\n\nDeseja iniciá-lo agora?";
            OnDisplayError(this, error);

            // A Return left at default means the user accepted starting the TEF now; any other
            // answer aborts.
            if (error.Return == default) {
                if ( ! Initialize ())
                    return false;
            } else {
                return false;
            }
        }

        error = new DisplayErrorEventArgs ();
        if (!justVerify && ! VerifySiTefParameters ())
            return false;

        var args = new DisplayMessageEventArgs() {
            Title = "TEF",
            Message = "Verificando o pin pad. Aguarde..."
        };
        if(!justVerify)
            OnDisplayMessage(this, args);

        var ppReturn = VerificaPresencaPinPad ();
        // In verify-only mode, any result other than 1 returns false without showing an error.
        if (justVerify) {
            args.Message = "";
            OnDisplayMessage(this, args);
            PinPadConnected = ppReturn == 1;
            if ( PinPadConnected ) {
                // The null-or-empty test sends a whitespace-only PinPadMessage as is. The full
                // path below uses IsNullOrWhiteSpace and sends "" instead.
                EscreveMensagemPermanentePinPad(String.IsNullOrEmpty(PinPadMessage) ? "" : PinPadMessage);
            }
            return PinPadConnected;
        }

        // Codes 0 and -1 get their own messages; every other value except 1 gets the generic one.
        switch (ppReturn) {
            case 1:
                EscreveMensagemPermanentePinPad (String.IsNullOrWhiteSpace (PinPadMessage) ? "" : PinPadMessage);
                PinPadConnected = true;
                args.Message = "";
                OnDisplayMessage(this, args);
                return true;
            case 0:
                error.Message = "PErr - Não existe um pinpad conectado ao computador.";
                break;
            case -1:
                error.Message = "PErr - Biblioteca de acesso ao pinpad não encontrada.";
                break;

            default:
                error.Message = "PErr - Erros detectados pela rotina de acesso ao pinpad.";
                break;
        }

        args.Message = "";
        OnDisplayMessage(this, args);

        OnDisplayError(this, error);

        return false;
    }

    public int ValidateBarCode (string barCode, ref short? typeCode)
    {
        // Type starts at -2 and is copied to typeCode even if the library leaves it unchanged; the
        // library's return value is passed through.
        short Type = -2;
        int ret = ValidaCampoCodigoEmBarras (barCode, ref Type);
        typeCode = Type;
        return ret;
    }

    public override bool StartOperation (ref OperationInfo operationInfo)
    {
        bool exclusiveAccessTaken = false;
        try
        {
            base.StartOperation(ref operationInfo);

            LogConfig.Debug($"SiTef - StartOperation - OperationType: {operationInfo.OperationType} - NumeroCupom/CurrentFiscalReceipt: {operationInfo.NumeroCupom}");

            // Only one StartOperation may run at a time. exclusiveAccessTaken is set only after the
            // lock is taken, so the finally block releases only a lock this call holds.
            if (!AcessoExclusivo("StartOperation", "StartOperation", ref _acessoExclusivoStartOperation))
            {
                LogConfig.Debug("SiTef - StartOperation - Already in operation active");
                return false;
            }
            exclusiveAccessTaken = true;

            // Per-operation state is reset here: the cancel flag, the pinpad wait flag, a 60 wait
            // timeout, and a new token source that the finally block sets back to null.
            _operacaoCancelada = false;
            _awaitPinPad = false;
            _awaitTimeout = 60;
            _cancTokenAwaitCard = new System.Threading.CancellationTokenSource();

            CurrentFiscalReceipt = operationInfo.NumeroCupom.ToString();

            var error = new DisplayErrorEventArgs();
            error.Title = "Atenção";

            if (!Initialized)
            {
                error.Message += "O TEF não foi iniciado.\n\nDeseja iniciá-lo agora?";
                OnDisplayError(this, error);

                if (error.Return == default)
                {
                    if (!Initialize())
                        return false;
                }
                else
                {
                    return false;
                }
            }

            // When a last active server is known and ServerAddress does not start with it, that
            // server is moved to the front. Each other non-empty server follows, separated by ';'.
            // For example, a last server B and a list A, B, C give "B;A;C". If the reconfiguration
            // call returns nonzero, a full Initialize is tried, and listeners are then told the
            // new address.
            if (!string.IsNullOrWhiteSpace(LastActiveServer) && !ServerAddress.StartsWith(LastActiveServer))
            {
                ServerAddress = LastActiveServer;

                foreach (var srv in ServerList.Where(it => it.Value != LastActiveServer && it.Value != ""))
                    ServerAddress += $";{srv.Value}";

                InitialServerAddress = ServerAddress;

                if (ConfiguraIntSiTefInterativoEx (ServerAddress
                    , Company
                    , Terminal
                    , 0
                    , CieloPremia ? "[VersaoAutomacaoCielo=Beltaro10]" : ""
                ) != 0)
                {
                    if (!Initialize())
                        return false;
                }
                OnActiveServerChanged(this, new ActiveServerChangedEventArgs() { ActiveServer = ServerAddress });
            }

            if (!VerifySiTefParameters())
                return false;

            error = new DisplayErrorEventArgs();

            OperationType = operationInfo.OperationType;

            // Restrictions are loaded only when NoRestrictions is false and the type is not
            // Payment, Administration or PrePaidCharge. SourceOperationType takes precedence over
            // OperationType when it is set.
            string restrictions = (NoRestrictions || operationInfo.OperationType == OnlinePaymentType.Payment ||
                operationInfo.OperationType == OnlinePaymentType.Administration ||
                operationInfo.OperationType == OnlinePaymentType.PrePaidCharge) ? "" : LoadRestrictions(operationInfo.SourceOperationType ?? operationInfo.OperationType);

            string strRestriction = restrictions;
            if (!NoRestrictions && operationInfo.OperationType != OnlinePaymentType.Administration)
                strRestriction += "51;";
            if (operationInfo.OperationType != OnlinePaymentType.PrePaidCharge)
                strRestriction += String.IsNullOrEmpty(strRestriction) ? "" : ";";
            if (!String.IsNullOrWhiteSpace(AdditionalRestrictions))
            {
                // AdditionalRestrictions is appended once and then cleared, so it applies to this
                // operation only.
                strRestriction += AdditionalRestrictions;
                AdditionalRestrictions = "";
            }

            strRestriction = "[" + strRestriction + "]";
            if (CieloPremia) {
                strRestriction += "{TipoTratamento=4;}";
            }

            OperationData = new Dictionary<int, string>();
            BankPaymentsData = new List<BankPaymentData>();

            // cType is 0 for Cards, or for any type but Administration when NoRestrictions is set;
            // otherwise it is the enum's integer value.
            var cType = ((NoRestrictions && operationInfo.OperationType != OnlinePaymentType.Administration) || operationInfo.OperationType == OnlinePaymentType.Cards) ? 0 : (int)operationInfo.OperationType; //Tipo da Operação
            // The value uses a comma decimal separator and no group separator, for example 1234.5
            // becomes "1234,50"; prepaid charge always sends "0,00".
            var cValue = (operationInfo.OperationType == OnlinePaymentType.PrePaidCharge) ? "0,00" : operationInfo.ValorTotal.ToString("F2").Replace('.', ',');
            CurrentDateTime = DateTime.Now;
            Operator = Operator ?? "";
            var cDate = CurrentDateTime.ToString("yyyyMMdd");
            var cTime = CurrentDateTime.ToString("HHmmss");
            int intReturn = 0;

            var args = new DisplayMessageEventArgs();
            args.Title = "TEF";
            args.Message = "Iniciando operação de TEF...";
            OnDisplayMessage(this, args);
            args.Message = "";

            LogConfig.Debug($"SiTef - StartOperation - IniciaFuncaoSiTefInterativo - NumeroCupom/CurrentFiscalReceipt: {operationInfo.NumeroCupom} - Data: {CurrentDateTime.ToString("yyyyMMdd")}");
            // In self-service mode the AA variant is used, which also sends ProductList.
            if (!SelfService)
                intReturn = IniciaFuncaoSiTefInterativo(cType, cValue, CurrentFiscalReceipt, cDate, cTime, Operator, strRestriction);
            else
                intReturn = IniciaFuncaoAASiTefInterativo(cType, cValue, CurrentFiscalReceipt, cDate, cTime, Operator, strRestriction, ProductList);

            LogConfig.Debug(string.Format("SiTef - StartOperation - intReturn: {0}", intReturn));

            OnDisplayMessage(this, args);
            OnClearDisplayMessage(this);

            if (!VerifyResponse(intReturn))
            {
                OnDisplayMessage(this, args);
                return false;
            }

            if ( ! OperationTransaction (ref operationInfo))
            {
                // When the transaction fails, the operation is cancelled with OperationData entry
                // 161 if present, or "0" if it is absent or null.
                CancelCurrentOperation ((OperationData.TryGetValue (161, out var undoParameter) ? undoParameter : null) ?? "0");
                OnDisplayMessage(this, args);
                return false;
            }

            // NumeroTitulo takes the authorization code if present, else the host NSU, else an
            // empty string.
            OperationData[OperationResult.NumeroTitulo] = OperationData.ContainsKey (OperationResult.CodigoAutorizacao) ?
                OperationData[OperationResult.CodigoAutorizacao] : OperationData.ContainsKey (OperationResult.NSUHost) ?
                    OperationData[OperationResult.NSUHost] : "";

                OperationData[OperationResult.TipoOperacao] = OperationType.ToString();
                try {
                    // A false result or an exception from saving the restore point fails the whole
                    // start; the exception text is shown to the user.
                    if (!CreateRestorePoint(operationInfo.ValorTotal))
                        return false;
                } catch (Exception ex) {
                    error = new DisplayErrorEventArgs () { Message = $"Não foi possível salvar os dados de desfazimento: {ex.GetCompleteExceptionMessage()}" };
                    OnDisplayError(this, error);
                    return false;
                }

            return true;
        }
        finally
        {
            // The lock and token are cleared only when this call took the lock. Early returns
            // before the lock, including a refused lock, leave both untouched.
            if (exclusiveAccessTaken) {
                LiberarAcessoExclusivo("StartOperation", ref _acessoExclusivoStartOperation);
                _cancTokenAwaitCard = null;
            }
        }
    }

    public override int GetDebitPaymentForm (TipoOperacaoCartaoDebito typeOp)
    {
        // CDC maps to 5; every other value passes through as its enum integer.
        switch (typeOp) {
            case TipoOperacaoCartaoDebito.CDC: // CDC
                return 5;
            default:
                return (int)typeOp;
        }
    }
}
