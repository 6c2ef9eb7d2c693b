/*
 * Exposes a payment terminal library to a host that calls in with loosely typed input objects and
 * gets callbacks through Func<object, Task<object>> delegates. SetDTEF or SetSiTEF must run first:
 * it builds the provider object, hooks its events and initializes it, and every other entry point
 * uses that provider. The Start methods build an OperationInfo and hand it to StartOperation,
 * which runs the library on a worker thread while the library raises prompt, menu, message and
 * status events. The handlers forward these to the host's callbacks. In async mode the prompt and
 * menu handlers then block, polling the fields that SetDefaultValue(object), SetMenuOption and
 * CancelWaitingOperation fill. After a sale, GetTransactionResult turns the library's result data
 * into a CouponResult, and the host later confirms, undoes or cancels the pending transactions.
 */
using InteropTools;
using Newtonsoft.Json;
using NLog.Config;
using NLog.Targets;
using OnlinePayment;
using OnlinePayment.Pbm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OnlinePaymentNodeInterop
{
    /// <summary>
    /// Holds one provider and the answer and cancel fields that link the host's calls to the
    /// library's event handlers, so one instance serves one terminal at a time.
    /// </summary>
    public class TEF
    {
        /// <summary>
        /// Replaced by each SetDTEF or SetSiTEF call. It is null until then, and most entry points
        /// dereference it without a check.
        /// </summary>
        public OnlinePaymentBase OnlinePayment { get; set; }
        /// <summary>
        /// When true, the prompt and menu handlers wait for the host's answer and honour cancel
        /// requests. When false, they call the host and return at once, and CollectStatus never
        /// cancels.
        /// </summary>
        public bool AsyncExecution { get; set; }
        /// <summary>
        /// Set by DisplayError when a message starts with "PErr". Nothing in this class resets it,
        /// so IsInitialized stays false for the rest of this instance's life.
        /// </summary>
        private bool _hasPinpadError;
        private NLog.Logger _logConfig;

        /// <summary>
        /// Defaults to async mode, in which host answers arrive through separate calls.
        /// </summary>
        public TEF() : this(true) { }
        public TEF(bool asyncExecution)
        {
            AsyncExecution = asyncExecution;
        }

        /// <summary>
        /// Creates the logger on first use, so any entry point, even the first, can log without a
        /// separate setup call.
        /// </summary>
        public NLog.Logger LogConfig
        {
            get
            {
                if (_logConfig == null)
                {
                    StartLog();
                }
                return _logConfig;
            }
        }

        /// <summary>
        /// Paths are relative to the current working directory. If an NLog.config file is present
        /// there, NLog's own file configuration is left in place. Otherwise a configuration is
        /// built in code that sends every level from Trace to Fatal, for every logger name, to
        /// logs/OnlinePayment.log. Assigning LogManager.Configuration applies to the whole process,
        /// not only to this instance.
        /// </summary>
        private void StartLog()
        {
            if (!Directory.Exists("logs"))
            {
                Directory.CreateDirectory("logs");
            }
            if (!File.Exists("NLog.config"))
            {
                var loggerConfig = new LoggingConfiguration();
                var fileTarget = new FileTarget("logfile") { FileName = "logs/OnlinePayment.log" };
                loggerConfig.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, fileTarget, "*");
                NLog.LogManager.Configuration = loggerConfig;
            }
            // The logger is named after this class, and the "*" rule above matches it.
            _logConfig = NLog.LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Remembers the last CollectStatus log line so repeated identical status polls are logged
        /// once. Most other entry points reset it, so the same status is logged again after any
        /// other activity.
        /// </summary>
        private string _lastLogOnCollectStatus = string.Empty;


        #region "SetOnlinePayment"

        /// <summary>
        /// Builds a Direcao provider from the host input and initializes it on a thread-pool
        /// thread. Company and terminal are left-padded with zeros to eight characters, so "123"
        /// becomes "00000123", and longer values are kept whole because PadLeft never truncates.
        /// The task returns true whatever the library reports during initialization; the host
        /// checks readiness with IsInitialized.
        /// </summary>
        public async Task<object> SetDTEF(object input)
        {
            LogConfig.Debug($"Interop - SetDTEF - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.Run(() =>
            {
                var applicationName = ObjectExtension.GetPropValue(input, "applicationName");
                var applicationVersion = ObjectExtension.GetPropValue(input, "applicationVersion");

                // This provider gets an empty server list, and typed credit and debit card entry
                // are both switched on.
                OnlinePayment = new Direcao
                {
                    Company = ObjectExtension.GetPropValue(input, "companyId").PadLeft(8, '0'),
                    Terminal = ObjectExtension.GetPropValue(input, "posId").PadLeft(8, '0'),
                    PinPadPort = ObjectExtension.GetPropValue(input, "pinpadPort"),
                    TypedCreditCard = true,
                    TypedDebitCard = true,
                    WorkingFolder = ObjectExtension.GetPropValue(input, "workingFolder"),
                    CieloPremia = true,
                    ServerList = new Dictionary<int, string>()
                };

                // Blank or missing names and versions fall back to fixed defaults before they are
                // passed to the library.
                if (string.IsNullOrWhiteSpace(applicationName))
                {
                    applicationName = "PDV Cloud";
                }

                if (string.IsNullOrWhiteSpace(applicationVersion))
                {
                    applicationVersion = "1.0.0";
                }

                // Hooks the event handlers and then initializes the library; see Initialize for
                // why that order matters.
                Initialize(applicationName, applicationVersion);

                return true;
            }
            );
        }

        /// <summary>
        /// Same flow as SetDTEF, but builds a Sitef provider that also takes a server address and a
        /// store CNPJ. The address fills slot 1 of the server list, and slots 2 to 4 hold empty
        /// strings.
        /// </summary>
        public async Task<object> SetSiTEF(object input)
        {
            LogConfig.Debug($"Interop - SetSiTEF - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.Run(() =>
            {
                var applicationName = ObjectExtension.GetPropValue(input, "applicationName");
                var applicationVersion = ObjectExtension.GetPropValue(input, "applicationVersion");

                // DontCancelConfirmPendingsOnRecovery is true only when the input is exactly
                // "true"; the comparison is case-sensitive, so "True" or "1" give false.
                OnlinePayment = new Sitef
                {
                    Company = ObjectExtension.GetPropValue(input, "companyId").PadLeft(8, '0'),
                    Terminal = ObjectExtension.GetPropValue(input, "posId").PadLeft(8, '0'),
                    ServerAddress = ObjectExtension.GetPropValue(input, "serverAddress"),
                    PinPadPort = ObjectExtension.GetPropValue(input, "pinpadPort"),
                    PinPadMessage = "Beltaro Sistemas",
                    TypedCreditCard = true,
                    TypedDebitCard = true,
                    CieloPremia = true,
                    NoRestrictions = false,
                    ServerList = new Dictionary<int, string>() {
                        { 1, ObjectExtension.GetPropValue(input, "serverAddress") },
                        { 2, "" },
                        { 3, "" },
                        { 4, "" }},
                    CnpjLoja = ObjectExtension.GetPropValue(input, "cnpjLoja"),
                    DontCancelConfirmPendingsOnRecovery = ObjectExtension.GetPropValue(input, "dontCancelConfirmPendingsOnRecovery") == "true"
                };

                if (string.IsNullOrWhiteSpace(applicationName))
                {
                    applicationName = "PDV Cloud";
                }

                if (string.IsNullOrWhiteSpace(applicationVersion))
                {
                    applicationVersion = "1.0.0";
                }

                Initialize(applicationName, applicationVersion);

                return true;
            }
            );
        }

        #endregion

        #region "Events"

        #region "CollectStatus"

        /// <summary>
        /// Host callback for status polls. Like the other callbacks it receives the library's event
        /// args object, and the task it returns is not used.
        /// </summary>
        public Func<object, Task<object>> CollectStatusEvent { get; set; }
        /// <summary>
        /// Called by the library while it waits, so it runs often. In async mode it passes a
        /// pending cancel request on as e.Cancel. After a cancel it starts a background task that
        /// clears the flag two seconds later, and it returns without telling the host. Every poll
        /// in those two seconds also sees Cancel true and starts another delayed reset.
        /// </summary>
        private void OnlinePayment_CollectStatus(object sender, CollectStatusEventArgs e)
        {
            var log = $"Interop - {nameof(OnlinePayment_CollectStatus)} - " +
                $"AsyncExecution: {AsyncExecution} - " +
                $"_cancelWaitingOperation: {_cancelWaitingOperation} - " +
                $"Args: {JsonConvert.SerializeObject(e)}";

            // Compares the whole formatted line, args included. A run of identical polls writes
            // one line, and any change in the args or in the cancel flag writes a new one.
            if (!_lastLogOnCollectStatus.Equals(log))
            {
                _lastLogOnCollectStatus = log;
                LogConfig.Debug(log);
            }

            if (AsyncExecution)
            {
                e.Cancel = _cancelWaitingOperation;

                if (_cancelWaitingOperation)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(2000);
                        lock (this)
                        {
                            _cancelWaitingOperation = false;
                        }
                    }).ConfigureAwait(false).GetAwaiter();
                    return;
                }
            }
            else
            {
                // In sync mode a status poll never cancels the operation, whatever the flag holds.
                e.Cancel = false;
            }

            if (CollectStatusEvent != null)
            {
                // Reached in sync mode, or in async mode when no cancel is pending.
                CollectStatusEvent(e);
            }
        }

        #endregion

        #region "DefaultValue"

        public Func<object, Task<object>> DefaultValueEvent { get; set; }
        /// <summary>
        /// Only logs the default value the library offers. It leaves the args unchanged and does
        /// not call DefaultValueEvent.
        /// </summary>
        private void OnlinePayment_DefaultValue(object sender, RequestDataEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_DefaultValue)} - Message: {e.Message}");
        }

        #endregion

        #region "RequestData"

        private Dictionary<string, string> defaultValues = new Dictionary<string, string>()
        {
            { "Forneca o codigo do supervisor", "000001" },
            { "Data da transacao(DDMMAAAA)", "@Date" },
            { "Data da transacao (DDMMAAAA)", "@Date" },
            { "NSU", "@NSU" },
            { "Forneca o documento a ser re-impresso", "@NSU" },
            { "TAXA EMBARQUE?", "0" },
            { "TAXA SERVICO?", "0" },
            { "Forneca a taxa de embarque", "0" },
            { "Forneca a taxa de servico", "0" },
            { "VISA ELECTRON SAQUE", "0" },
            { "VISA ELECTRON\nSAQUE", "0" }
        };

        /// <summary>
        /// Host callback for free-text prompts. In async mode the host answers through
        /// SetDefaultValue(object) or stops through CancelWaitingOperation.
        /// </summary>
        public Func<object, Task<object>> RequestDataEvent { get; set; }
        /// <summary>
        /// Answers a prompt from the default table when it can. Otherwise it rewrites some prompt
        /// texts, attaches the card brand and forwards the prompt to the host, then in async mode
        /// blocks until an answer or a cancel arrives. If no host callback is set, the args go back
        /// to the library unchanged.
        /// </summary>
        private void OnlinePayment_RequestData(object sender, RequestDataEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;

            LogConfig.Debug($"Interop - {nameof(OnlinePayment_RequestData)} - " +
                $"AsyncExecution: {AsyncExecution} - " +
                $"Message: {e.Message} - " +
                $"RequestDataEvent: {JsonConvert.SerializeObject(RequestDataEvent)}");

            // A prompt answered from the table never reaches the host, so the host cannot override
            // those answers.
            if (SetDefaultValue(e))
            {
                return;
            }

            if (RequestDataEvent != null)
            {
                // Any cancel or answer left over from an earlier prompt is cleared before this
                // prompt is sent to the host. Otherwise the wait loop below would take it at once.
                lock (this) { _cancelWaitingOperation = false; _selectedDataValue = ""; }

                // Rewrites two prompts into the texts shown to the user. Any prompt containing
                // "(MMAA)" or "(MM/AA)" becomes the same expiry prompt, whatever the rest of its
                // text.
                if (e.Message == "Forneca o numero do cartao")
                    e.Message = "Digite o número do cartão";
                else if (e.Message.Contains("(MMAA)") || e.Message.Contains("(MM/AA)"))
                    e.Message = "VALIDADE: MM/AA";

                // Asks the library to refresh the card flag first, so the host can show the brand
                // beside the prompt.
                e.BrandCode = GetBrand();

                RequestDataEvent(e);

                // In sync mode the handler returns right after the callback, and e.Value stays as
                // it was when the library raised the event.
                if (AsyncExecution)
                {
                    while (true)
                    {
                        // A cancel wins over an answer when both are pending at the same poll.
                        if (_cancelWaitingOperation)
                        {
                            e.Cancel = true;
                            lock (this) { _cancelWaitingOperation = false; }
                            break;
                        }

                        // A whitespace-only value counts as no answer yet. The host sends "#00#"
                        // to answer with an empty string, which then reaches the library as "".
                        if (!string.IsNullOrWhiteSpace(_selectedDataValue))
                        {
                            e.Value = _selectedDataValue;
                            if (e.Value == "#00#")
                                e.Value = "";
                            lock (this) { _selectedDataValue = ""; }
                            break;
                        }

                        // Polls once a second, so an answer can take up to about a second to reach
                        // the library. The raising thread stays blocked until an answer or a
                        // cancel arrives.
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        private bool SetDefaultValue(RequestDataEventArgs e)
        {
            LogConfig.Debug($"Interop - {nameof(SetDefaultValue)} - Message: {e.Message}");
            bool result = false;

            var key = e.Message.Trim();
            if (defaultValues.ContainsKey(key))
            {
                e.Value = defaultValues[key];

                if (e.Value == "@NSU")
                {
                    e.Value = OnlinePayment.Operation.Nsu;
                }
                else if (e.Value == "@Date")
                {
                    e.Value = OnlinePayment.Operation.DataHoraOperacao.ToString("ddMMyyyy");
                }
                result = true;
            }

            return result;
        }

        #endregion

        #region "DisplayMenu"

        /// <summary>
        /// Menu headers answered with fixed option numbers, without asking the host. Unlike the
        /// prompt table, headers are matched as they come, with no trimming.
        /// </summary>
        private Dictionary<string, int> defaultMenuValues = new Dictionary<string, int>()
        {
            { "Selecione o produto", 1 },
            { "Via a ser reimpressa", 3 },
            { "REIMPRESSAO", 3 },
            { "Selecione parametros reimpressão", 3 }
        };

        /// <summary>
        /// Host callback for menus. In async mode the host answers through SetMenuOption or stops
        /// through CancelWaitingOperation.
        /// </summary>
        public Func<object, Task<object>> DisplayMenuEvent { get; set; }
        /// <summary>
        /// Tries an automatic choice first, then forwards the menu with the card brand and an array
        /// copy of its options. In async mode it blocks until the host picks an option or cancels.
        /// </summary>
        private void OnlinePayment_DisplayMenu(object sender, DisplayMenuEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;

            LogConfig.Debug($"Interop - {nameof(OnlinePayment_DisplayMenu)} - " +
                $"AsyncExecution: {AsyncExecution} - " +
                $"DisplayMenuEvent: {DisplayMenuEvent} - " +
                $"Args: {JsonConvert.SerializeObject(e)}");

            if (SetDefaultValue(e))
            {
                return;
            }

            if (DisplayMenuEvent != null)
            {
                // Clears any cancel or choice left from an earlier menu, so a stale SetMenuOption
                // value cannot answer this one.
                lock (this) { _cancelWaitingOperation = false; _selectedDisplayMenu = -1; }

                e.BrandCode = GetBrand();
                // Puts a copy of the key/value options into an array on the args, and the host
                // gets that array with the menu.
                e.OptionsList = e.Options.ToArray();

                DisplayMenuEvent(e);

                if (AsyncExecution)
                {
                    // This works like the RequestData loop, but polls _selectedDisplayMenu, which
                    // SetMenuOption fills. The value -1 means no choice has been made yet, so
                    // option -1 can never be picked.
                    while (true)
                    {
                        if (_cancelWaitingOperation)
                        {
                            e.Cancel = true;
                            lock (this) { _cancelWaitingOperation = false; }
                            // A cancelled menu also gets option 1 as its value, together with
                            // Cancel set to true.
                            e.Value = 1;
                            return;
                        }

                        if (_selectedDisplayMenu != -1)
                        {
                            // The chosen number goes to the library as it is; it is not checked
                            // against the offered option keys.
                            e.Value = _selectedDisplayMenu;
                            lock (this) { _selectedDisplayMenu = -1; }
                            break;
                        }

                        Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a menu option without the host, in three steps. First the fixed header table is
        /// checked. Then, only during an administrative reprint, an option labelled as a receipt
        /// reprint is searched for. If none is found and the header asks for the receipt type, the
        /// choice is "Ultimo comprovante" when the NSU is "000000", or else "Especifica" or the
        /// option named after the operation's network.
        /// </summary>
        private bool SetDefaultValue(DisplayMenuEventArgs e)
        {
            LogConfig.Debug($"Interop - {nameof(SetDefaultValue)} - Args: {JsonConvert.SerializeObject(e)}");
            bool result = false;

            if (defaultMenuValues.ContainsKey(e.Header))
            {
                e.Value = defaultMenuValues[e.Header];
                result = true;
            }
            else if (OnlinePayment.Operation.OperationType == OnlinePaymentType.Administration &&
                OnlinePayment.Operation.AdmSelectedOption == AdministrativeOption.Reprint)
            {
                // The options are key/value pairs with int keys. When nothing matches,
                // FirstOrDefault yields the default pair with Key 0, so the test below treats key
                // 0 as "not found", and an option really keyed 0 can never be chosen here.
                var option = e.Options.FirstOrDefault(o =>
                o.Value == "Reimpressao de comprovante" ||
                o.Value == "REIMPRESSÃO");

                if (option.Key > 0)
                {
                    e.Value = option.Key;
                    result = true;
                }
                else if (e.Header == "Tipo do comprovante a ser re-impresso")
                {
                    // StartRePrint copies controlCode into Nsu unchanged, so the last-receipt
                    // option is picked only when the host sends exactly "000000".
                    var headerType = OnlinePayment.Operation.Nsu == "000000" ? "Ultimo comprovante" : "Especifica";
                    // When the network code is blank or not in Sitef.RedesAutorizadoras, the name
                    // stays "None", so in practice only the receipt-type label can match.
                    var networkName = "None";
                    if (!string.IsNullOrWhiteSpace(OnlinePayment.Operation.NetworkCodeTef) &&
                        Sitef.RedesAutorizadoras.ContainsKey(OnlinePayment.Operation.NetworkCodeTef))
                    {
                        networkName = Sitef.RedesAutorizadoras[OnlinePayment.Operation.NetworkCodeTef].Name;
                    }

                    // When both labels are offered, the option that comes first in the menu's own
                    // order wins.
                    option = e.Options.FirstOrDefault(o =>
                    o.Value == headerType ||
                    o.Value == networkName);

                    if (option.Key > 0)
                    {
                        e.Value = option.Key;
                        result = true;
                    }
                }
            }

            return result;
        }

        #endregion

        #region "DisplayMessage"

        /// <summary>
        /// Host callback for plain messages.
        /// </summary>
        public Func<object, Task<object>> DisplayMessageEvent { get; set; }
        /// <summary>
        /// Blank messages are dropped without reaching the host. A message containing "SENHA" in
        /// any letter case also gets the card brand attached, which makes the library refresh its
        /// card flag.
        /// </summary>
        private void OnlinePayment_DisplayMessage(object sender, DisplayMessageEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_DisplayMessage)} - Args: {JsonConvert.SerializeObject(e)}");

            if (!string.IsNullOrWhiteSpace(e.Message))
            {
                if (e.Message.ToUpper().Contains("SENHA"))
                {
                    e.BrandCode = GetBrand();
                }

                if (DisplayMessageEvent != null)
                {
                    DisplayMessageEvent(e);
                }
            }
        }

        #endregion

        #region "DisplayError"

        /// <summary>
        /// Host callback for error messages.
        /// </summary>
        public Func<object, Task<object>> DisplayErrorEvent { get; set; }
        /// <summary>
        /// Blank errors are dropped, and they neither reach the host nor set the pinpad flag. A
        /// message starting with "PErr" (case-sensitive) marks a pinpad error before it is
        /// forwarded, which makes IsInitialized return false from then on.
        /// </summary>
        private void OnlinePayment_DisplayError(object sender, DisplayErrorEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_DisplayError)} - Args: {JsonConvert.SerializeObject(e)}");

            if (!string.IsNullOrWhiteSpace(e.Message))
            {
                if (e.Message.StartsWith("PErr"))
                {
                    _hasPinpadError = true;
                }

                if (DisplayErrorEvent != null)
                {
                    DisplayErrorEvent(e);
                }
            }
        }

        #endregion

        #region "ConfirmInformation"

        /// <summary>
        /// Host callback for yes/no confirmations.
        /// </summary>
        public Func<object, Task<object>> ConfirmInformationEvent { get; set; }
        private void OnlinePayment_ConfirmInformation(object sender, ConfirmInfoEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_ConfirmInformation)} - Args: {JsonConvert.SerializeObject(e)}");

            // Yes is set before the host is called, so it remains the answer when there is no
            // handler or the message is empty. The host callback is not awaited.
            e.Return = MessageWindowReturn.Yes;

            if (!string.IsNullOrWhiteSpace(e.Message) && ConfirmInformationEvent != null)
            {
                ConfirmInformationEvent(e);
            }
        }

        #endregion

        #region "CancelPaymentsOnOrder"

        /// <summary>
        /// Host callback; the args are forwarded whatever they contain, with no filtering.
        /// </summary>
        public Func<object, Task<object>> CancelPaymentsOnOrderEvent { get; set; }
        private void OnlinePayment_CancelPaymentsOnOrder(object sender, CancelPaymentsOnOrderEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_CancelPaymentsOnOrder)} - Args: {JsonConvert.SerializeObject(e)}");

            if (CancelPaymentsOnOrderEvent != null)
            {
                CancelPaymentsOnOrderEvent(e);
            }
        }

        #endregion

        #region "WaitWindow"

        /// <summary>
        /// Host callback for wait windows; blank messages are not forwarded.
        /// </summary>
        public Func<object, Task<object>> WaitWindowEvent { get; set; }
        private void OnlinePayment_WaitWindow(object sender, WaitWindowEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_WaitWindow)} - Args: {JsonConvert.SerializeObject(e)}");

            if (!string.IsNullOrWhiteSpace(e.Message) && WaitWindowEvent != null)
            {
                WaitWindowEvent(e);
            }
        }

        #endregion

        #region "ActiveServerChanged"

        /// <summary>
        /// Host callback for server switches; every event is forwarded with its args.
        /// </summary>
        public Func<object, Task<object>> ActiveServerChangedEvent { get; set; }
        private void OnlinePayment_ActiveServerChanged(object sender, ActiveServerChangedEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_ActiveServerChanged)} - Args: {JsonConvert.SerializeObject(e)}");

            if (ActiveServerChangedEvent != null)
            {
                ActiveServerChangedEvent(e);
            }
        }

        #endregion

        #region "DialupOperator"

        /// <summary>
        /// Host callback for dial-up operator events; every event is forwarded with its args.
        /// </summary>
        public Func<object, Task<object>> DialupOperatorEvent { get; set; }
        private void OnlinePayment_DialupOperator(object sender, DialupOperatorEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_DialupOperator)} - Args: {JsonConvert.SerializeObject(e)}");

            if (DialupOperatorEvent != null)
            {
                DialupOperatorEvent(e);
            }
        }

        #endregion

        #region "ShowQrCode"

        /// <summary>
        /// Host callback for QR codes; every event is forwarded with its args, with no check on the
        /// content.
        /// </summary>
        public Func<object, Task<object>> ShowQrCodeEvent { get; set; }
        private void OnlinePayment_ShowQrCode(object sender, ShowQrCodeEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(OnlinePayment_ShowQrCode)} - Args: {JsonConvert.SerializeObject(e)}");

            if (ShowQrCodeEvent != null)
            {
                ShowQrCodeEvent(e);
            }
        }

        #endregion

        #endregion


        /// <summary>
        /// The handlers are hooked before the library initializes, so any event raised during
        /// initialization already reaches them. With no provider set, nothing happens.
        /// </summary>
        private void Initialize(string applicationName, string applicationVersion)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - Initialize - applicationName: {applicationName}");

            if (OnlinePayment != null)
            {
                SetOnlinePaymentEvents();
                OnlinePayment.Initialize(false, applicationName, applicationVersion);
            }
        }

        /// <summary>
        /// Asks the library to update its card flag and returns it. It needs a provider, so it is
        /// called only from event handlers, which exist only after a Set call.
        /// </summary>
        public string GetBrand()
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(GetBrand)}");

            OnlinePayment.VerifyCardFlag();

            return OnlinePayment.CardFlag;
        }

        #region "Operations Debit/Credit"

        /// <summary>
        /// Starts a debit sale at sight. The amount is parsed with decimal.Parse under the current
        /// culture, so the decimal separator the host must send depends on the process culture. A
        /// missing or malformed amount or coupon throws before the library is called.
        /// </summary>
        public async Task<object> StartDebitCard(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartDebitCard)} - Args: {JsonConvert.SerializeObject(input)}");

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.DebitCard,
                TipoOperacaoDebito = TipoOperacaoCartaoDebito.AV,
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon"))
            };

            return await StartOperation(operationInfo);
        }

        /// <summary>
        /// Starts a digital wallet sale. It reads the same fields as a debit sale but sets no debit
        /// subtype.
        /// </summary>
        public async Task<object> StartDigitalWallet(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartDigitalWallet)} - Args: {JsonConvert.SerializeObject(input)}");

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.DigitalWallet,
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon"))
            };

            return await StartOperation(operationInfo);
        }

        /// <summary>
        /// Starts a credit sale. typeOperation is matched to a TipoOperacaoCredito name ignoring
        /// case, so "fl" gives FL. An unknown name, or installments that are not an integer, throws
        /// before the library starts.
        /// </summary>
        public async Task<object> StartCreditCard(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartCreditCard)} - Args: {JsonConvert.SerializeObject(input)}");

            var typeOperation = (TipoOperacaoCartaoCredito)Enum.Parse(typeof(TipoOperacaoCartaoCredito), ObjectExtension.GetPropValue(input, "typeOperation"), true);

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.CreditCard,
                TipoOperacaoCredito = typeOperation,
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon")),
                QtdeParcelas = int.Parse(ObjectExtension.GetPropValue(input, "installments"))
            };

            return await StartOperation(operationInfo);
        }

        /// <summary>
        /// Starts a prepaid charge. Nothing is read from the input, which is only logged; the
        /// library asks for any further data through its events.
        /// </summary>
        public async Task<object> StartPrePaidCharge(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartPrePaidCharge)} - Args: {JsonConvert.SerializeObject(input)}");

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.PrePaidCharge
            };

            return await StartOperation(operationInfo);
        }

        /// <summary>
        /// Amount and coupon are parsed as for a debit sale. The debit subtype is set in both
        /// branches.
        /// </summary>
        public async Task<object> StartVoucherCard(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartVoucherCard)} - Args: {JsonConvert.SerializeObject(input)}");

            // Under Sitef, a voucher sale runs as a debit sale at sight. Other providers run it
            // through the function tree instead.
            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePayment is Sitef ? OnlinePaymentType.DebitCard : OnlinePaymentType.Payment,
                TipoOperacaoDebito = TipoOperacaoCartaoDebito.AV,
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon"))
            };

            return await StartOperation(operationInfo);
        }

        /// <summary>
        /// Runs as a generic Payment carrying a credit subtype and installments. Because the
        /// operation type is not CreditCard, GetTransactionResult's fallback mode code is "0200"
        /// whatever the subtype, for example with FL.
        /// </summary>
        public async Task<object> StartPrivateLabelCard(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartPrivateLabelCard)} - Args: {JsonConvert.SerializeObject(input)}");

            var typeOperation = (TipoOperacaoCartaoCredito)Enum.Parse(typeof(TipoOperacaoCartaoCredito), ObjectExtension.GetPropValue(input, "typeOperation"), true);

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.Payment,
                TipoOperacaoCredito = typeOperation,
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon")),
                QtdeParcelas = int.Parse(ObjectExtension.GetPropValue(input, "installments"))
            };

            return await StartOperation(operationInfo);
        }

        #endregion

        #region "ReprintReceipt"

        public async Task<object> StartRePrint(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartRePrint)} - Args: {JsonConvert.SerializeObject(input)}");

            var operationInfo = new OperationInfo
            {
                OperationType = OnlinePaymentType.Administration,
                AdmSelectedOption = AdministrativeOption.Reprint,
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon")),
                Nsu = ObjectExtension.GetPropValue(input, "controlCode"),
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                CodigoAutorizacao = ObjectExtension.GetPropValue(input, "authorizationCode"),
                DataHoraOperacao = DateTime.Parse(ObjectExtension.GetPropValue(input, "documentDate")),
                NetworkCodeTef = ObjectExtension.GetPropValue(input, "networkCodeTef")
            };

            return await StartOperation(operationInfo);
        }

        #endregion

        #region "FinishTef"

        /// <summary>
        /// Runs the library call on the caller's thread; Task.FromResult only wraps a result that
        /// is already computed. The methods below that use Task.FromResult behave the same way.
        /// </summary>
        public async Task<object> FinishTefTransactions(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(FinishTefTransactions)} - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.FromResult(OnlinePayment.FinishTransactions(true));
        }

        #endregion

        #region "SITEF"

        /// <summary>
        /// Passes the store CNPJ from the input straight to the provider and returns its result.
        /// </summary>
        public async Task<object> ConfiguraCNPJEstabelecimento(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(ConfiguraCNPJEstabelecimento)} - Args: {JsonConvert.SerializeObject(input)}");

            var cnpj = ObjectExtension.GetPropValue(input, "cnpjEstabelecimento");

            return await Task.FromResult(OnlinePayment.ConfiguraCNPJEstabelecimento(cnpj));
        }

        /// <summary>
        /// Passes the certificate URL and the target path to the provider as they are, and returns
        /// its result.
        /// </summary>
        public async Task<object> BuscaCertificado(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(BuscaCertificado)} - Args: {JsonConvert.SerializeObject(input)}");

            var url = ObjectExtension.GetPropValue(input, "url");
            var pathCert = ObjectExtension.GetPropValue(input, "pathCertificado");

            return await Task.FromResult(OnlinePayment.BuscaCertificado(url, pathCert));
        }

        /// <summary>
        /// Runs the provider's pinpad search and returns its result.
        /// </summary>
        public async Task<object> ProcuraPinPad(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(ProcuraPinPad)} - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.FromResult(OnlinePayment.ProcuraPinPad());
        }

        #endregion

        #region "ConfirmAndCancelTef"

        /// <summary>
        /// Takes comma-separated NSU lists; see ConfirmCurrentOperation.
        /// </summary>
        public async Task<object> StartConfirmCurrentOperation(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartConfirmCurrentOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            return await ConfirmCurrentOperation(input);
        }

        /// <summary>
        /// Always resolves to true; see UndoConfirmedTransactions.
        /// </summary>
        public async Task<object> StartUndoConfirmedTransactions(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartUndoConfirmedTransactions)} - Args: {JsonConvert.SerializeObject(input)}");

            return await UndoConfirmedTransactions(input);
        }

        /// <summary>
        /// Also releases any handler blocked on a host answer; see CancelCurrentOperation.
        /// </summary>
        public async Task<object> StartCancelCurrentOperation(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartCancelCurrentOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            return await CancelCurrentOperation(input);
        }

        /// <summary>
        /// Starts a cancellation of an earlier sale, which StartOperation confirms and finishes at
        /// once. A blank documentDate falls back to the current local time. typeOperation must name
        /// a credit subtype even when a debit sale is cancelled, because an empty or unknown name
        /// makes Enum.Parse throw.
        /// </summary>
        public async Task<object> StartCancellingTransaction(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartCancellingTransaction)} - Args: {JsonConvert.SerializeObject(input)}");

            var documentDate = ObjectExtension.GetPropValue(input, "documentDate");
            var issueDate = string.IsNullOrWhiteSpace(documentDate) ? DateTime.Now : DateTime.Parse(documentDate);

            var typeOperation = (TipoOperacaoCartaoCredito)Enum.Parse(typeof(TipoOperacaoCartaoCredito),
                ObjectExtension.GetPropValue(input, "typeOperation"), true);

            var cancellingType = (OnlinePaymentType)Enum.Parse(typeof(OnlinePaymentType),
                ObjectExtension.GetPropValue(input, "cancellingType"), true);

            var operationInfo = new OperationInfo()
            {
                OperationType = OnlinePaymentType.Cancel,
                SourceOperationType = cancellingType,
                TipoOperacaoCredito = typeOperation,
                TipoOperacaoDebito = TipoOperacaoCartaoDebito.AV,
                NumeroCupom = long.Parse(ObjectExtension.GetPropValue(input, "coupon")),
                Nsu = ObjectExtension.GetPropValue(input, "controlCode").TrimStart('0').PadLeft(6, '0'),
                CodigoAutorizacao = ObjectExtension.GetPropValue(input, "authorizationCode"),
                ValorTotal = decimal.Parse(ObjectExtension.GetPropValue(input, "amount")),
                DataHoraOperacao = issueDate
            };

            return await StartOperation(operationInfo);
        }

        #endregion

        #region "Others"

        #region "SetMenuOption"

        /// <summary>
        /// -1 means no menu choice yet; it is reset before each menu and after each choice is
        /// taken.
        /// </summary>
        private int _selectedDisplayMenu = -1;
        /// <summary>
        /// Stores the host's menu choice for the DisplayMenu wait loop, which picks it up within
        /// about a second. A choice sent while no menu is waiting is wiped when the next menu
        /// starts. A non-integer value throws.
        /// </summary>
        public async Task<object> SetMenuOption(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(SetMenuOption)} - Args: {JsonConvert.SerializeObject(input)}");

            lock (this)
            {
                _selectedDisplayMenu = int.Parse(ObjectExtension.GetPropValue(input, "value"));
            }

            return await Task.FromResult(true);
        }

        #endregion

        #region "SetDataValue"

        /// <summary>
        /// Starts as null, which the RequestData loop treats like an empty string, meaning no
        /// answer yet.
        /// </summary>
        private string _selectedDataValue;
        /// <summary>
        /// Host-facing overload that shares its name with the private default-answer helpers; this
        /// one stores the host's answer to a RequestData prompt. An answer sent before the prompt
        /// is wiped when the prompt starts, and the host sends "#00#" for an empty answer.
        /// </summary>
        public async Task<object> SetDefaultValue(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(SetDefaultValue)}");

            lock (this)
            {
                _selectedDataValue = ObjectExtension.GetPropValue(input, "value");
            }

            return await Task.FromResult(true);
        }

        #endregion

        #region "CancelWaitingOperation"

        /// <summary>
        /// Shared cancel flag, read by CollectStatus and by both wait loops. StartOperation clears
        /// it at the start of each operation, and each prompt or menu clears it before calling the
        /// host.
        /// </summary>
        private bool _cancelWaitingOperation;
        /// <summary>
        /// Sets the flag to what the library's SetCancelOperation returns. When the library
        /// refuses, the flag becomes false, which also drops any cancel that was still pending, and
        /// waiting handlers keep waiting. The task always resolves to true, whatever the outcome.
        /// </summary>
        public async Task<object> CancelWaitingOperation(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(CancelWaitingOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            lock (this)
            {
                _cancelWaitingOperation = OnlinePayment.SetCancelOperation();
                LogConfig.Debug($"Interop - {nameof(CancelWaitingOperation)} - Result: {_cancelWaitingOperation}");
            }

            return await Task.FromResult(true);
        }

        #endregion

        #region SearchParametersPbm

        /// <summary>
        /// Passes the coupon number as the string it arrives in; it is not parsed.
        /// </summary>
        public async Task<object> SearchParametersPbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(SearchParametersPbm)} - Args: {JsonConvert.SerializeObject(input)}");

            var couponNumber = ObjectExtension.GetPropValue(input, "couponNumber");
            return await Task.FromResult(OnlinePayment.SearchParametersPbmExecute(couponNumber));
        }

        #endregion

        #region SearchProductsPbm

        /// <summary>
        /// Logs only the coupon and the network, not the whole input, so the authorization and card
        /// number read afterwards do not appear in the log. All four values go to the provider as
        /// strings.
        /// </summary>
        public async Task<object> SearchProductsPbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            var couponNumber = ObjectExtension.GetPropValue(input, "couponNumber");
            var networkPbm = ObjectExtension.GetPropValue(input, "networkPbm");

            LogConfig.Debug($"Interop - {nameof(SearchProductsPbm)} - couponNumber: {couponNumber} - networkPbm: {networkPbm}");
            var authorization = ObjectExtension.GetPropValue(input, "authorization");
            var cardNumber = ObjectExtension.GetPropValue(input, "cardNumber");
            return await Task.FromResult(OnlinePayment.SearchProductsPbmExecute(couponNumber, networkPbm, authorization, cardNumber));
        }

        #endregion

        #region SaleTransactionPbm

        /// <summary>
        /// Every value, including the totals, the quantity and the medicines, goes to the provider
        /// as the string read from the input, with no parsing here.
        /// </summary>
        public async Task<object> SaleTransactionPbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(SaleTransactionPbm)} - Args: {JsonConvert.SerializeObject(input)}");

            var couponNumber = ObjectExtension.GetPropValue(input, "couponNumber");
            var networkPbm = ObjectExtension.GetPropValue(input, "networkPbm");
            var medicinesTotalValue = ObjectExtension.GetPropValue(input, "medicinesTotalValue");
            var authorization = ObjectExtension.GetPropValue(input, "authorization");
            var controlNumber = ObjectExtension.GetPropValue(input, "controlNumber");
            var quantityMedicines = ObjectExtension.GetPropValue(input, "quantityMedicines");
            var medicines = ObjectExtension.GetPropValue(input, "medicines");

            return await Task.FromResult(OnlinePayment.SaleTransactionPbmExecute(couponNumber, networkPbm, medicinesTotalValue, authorization, controlNumber, quantityMedicines, medicines));
        }

        #endregion

        #region ConfirmsSalePbm

        /// <summary>
        /// Passes the PBM control number to the provider and returns its result.
        /// </summary>
        public async Task<object> ConfirmsSalePbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(ConfirmsSalePbm)} - Args: {JsonConvert.SerializeObject(input)}");

            var controlNumber = ObjectExtension.GetPropValue(input, "controlNumber");
            return await Task.FromResult(OnlinePayment.ConfirmsSalePbmExecute(controlNumber));
        }

        #endregion

        #region PrintSalePbm

        /// <summary>
        /// Passes the whole input's string form, not one of its properties, together with the
        /// current UTC time.
        /// </summary>
        public async Task<object> PrintSalePbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(PrintSalePbm)} - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.FromResult(OnlinePayment.PrintSalePbmExecute(input.ToString(), DateTime.UtcNow));
        }

        #endregion

        #region ReprintLastSalePbm

        /// <summary>
        /// Reads the control number from the "controlCode" property and passes it with the current
        /// UTC time.
        /// </summary>
        public async Task<object> ReprintLastSalePbm(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(ReprintLastSalePbm)} - Args: {JsonConvert.SerializeObject(input)}");

            var controlNumberSale = ObjectExtension.GetPropValue(input, "controlCode");
            return await Task.FromResult(OnlinePayment.ReprintLastSalePbmExecute(controlNumberSale, DateTime.UtcNow));
        }

        #endregion

        #region CancellationTransactionPbmSale

        /// <summary>
        /// Passes the control number and the "reserved" value to the provider as strings.
        /// </summary>
        public async Task<object> CancellationTransactionPbmSale(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(CancellationTransactionPbmSale)} - Args: {JsonConvert.SerializeObject(input)}");

            var controlNumber = ObjectExtension.GetPropValue(input, "controlNumber");
            var reserved = ObjectExtension.GetPropValue(input, "reserved");

            return await Task.FromResult(OnlinePayment.CancellationTransactionPbmSaleExecute(controlNumber, reserved));
        }

        #endregion

        /// <summary>
        /// Unlike most entry points, it leaves the CollectStatus log memory alone, so a host
        /// polling readiness does not make identical status lines reappear in the log.
        /// </summary>
        public async Task<object> IsInitialized(object input)
        {
            LogConfig.Debug($"Interop - {nameof(IsInitialized)} - Args: {JsonConvert.SerializeObject(input)}");

            // The terminal counts as ready only when a provider is set up, the library has
            // initialized and no pinpad error has been seen since this instance was created.
            return await Task.FromResult(OnlinePayment != null && OnlinePayment.Initialized && !_hasPinpadError);
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Clears any leftover cancel so the new operation is not aborted by a request meant for
        /// the previous one. The library runs on a thread-pool thread and may update input through
        /// the ref parameter. If the provider is not initialized or the operation fails, the host
        /// gets an empty CouponResult with no control code.
        /// </summary>
        private async Task<CouponResult> StartOperation(OperationInfo input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(StartOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            lock (this) { _cancelWaitingOperation = false; }

            return await Task.Run(() =>
            {
                var result = new CouponResult();

                if (OnlinePayment.Initialized &&
                    OnlinePayment.StartOperation(ref input))
                {
                    // Read right after the library finishes, while its result data still describe
                    // this operation.
                    result = GetTransactionResult(input);

                    // Cancellations and reprints are confirmed and finished right away. Sales stay
                    // pending until the host calls StartConfirmCurrentOperation,
                    // StartUndoConfirmedTransactions or StartCancelCurrentOperation.
                    if (input.OperationType == OnlinePaymentType.Cancel ||
                        input.AdmSelectedOption == AdministrativeOption.Reprint)
                    {
                        // With no NSU in the result data, confirmation is skipped, but the
                        // transactions are still finished.
                        if (result.ControlCode != null)
                            OnlinePayment.ConfirmTransaction(new[] { result.ControlCode });
                        OnlinePayment.FinishTransactions(true);
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Both inputs are comma-separated NSU lists. The ones to undo are undone first, then the
        /// rest are confirmed. Empty entries are dropped but spaces are kept, so "123,,456" gives
        /// two NSUs while "123, 456" gives "123" and " 456". The result is false only when the
        /// confirmation fails; the undo's outcome is not checked, and two blank lists give true
        /// with no library call.
        /// </summary>
        private async Task<bool> ConfirmCurrentOperation(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(ConfirmCurrentOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            var nsus = ObjectExtension.GetPropValue(input, "nsus");
            var cancnsus = ObjectExtension.GetPropValue(input, "cancnsus");

            return await Task.Run(() =>
            {
                bool result = true;

                if (!string.IsNullOrWhiteSpace(cancnsus))
                {
                    string[] toCancel = cancnsus.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    OnlinePayment.UndoTransaction(toCancel);
                }

                if (!string.IsNullOrWhiteSpace(nsus))
                {
                    string[] toConfirm = nsus.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (!OnlinePayment.ConfirmTransaction(toConfirm))
                    {
                        result = false;
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Always resolves to true; the library call returns nothing that is checked.
        /// </summary>
        private async Task<bool> UndoConfirmedTransactions(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(UndoConfirmedTransactions)} - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.Run(() =>
            {
                OnlinePayment.UndoConfirmedTransactions();
                return true;
            });
        }

        /// <summary>
        /// Sets the cancel flag before asking the library to cancel, so any handler blocked on a
        /// host answer stops within about a second and status polls report Cancel. Returns the
        /// library's own result.
        /// </summary>
        private async Task<bool> CancelCurrentOperation(object input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(CancelCurrentOperation)} - Args: {JsonConvert.SerializeObject(input)}");

            return await Task.Run(() =>
            {
                lock (this)
                {
                    _cancelWaitingOperation = true;
                }
                return OnlinePayment.CancelAllPendingOperations();
            });
        }

        /// <summary>
        /// Copies the library's result data into a CouponResult. Each field is copied only when its
        /// key is present and is otherwise left null, with some fallbacks. The control code prefers
        /// NSUHost over NSU, and the authorization code falls back to the NSU, so the two can be
        /// equal.
        /// </summary>
        private CouponResult GetTransactionResult(OperationInfo input)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(GetTransactionResult)} - Args: {JsonConvert.SerializeObject(input)}");

            CouponResult result = new CouponResult();
            result.AdministratorDocument = OnlinePayment.AdministratorDocument;

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.PrimeiraViaComprovante))
            {
                result.CouponFirstPage = OnlinePayment.OperationData[OperationResult.PrimeiraViaComprovante];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.SegundaViaComprovante))
            {
                result.CouponSecondPage = OnlinePayment.OperationData[OperationResult.SegundaViaComprovante];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.NSUHost))
            {
                result.ControlCode = OnlinePayment.OperationData[OperationResult.NSUHost];
            }
            else if (OnlinePayment.OperationData.ContainsKey(OperationResult.NSU))
            {
                result.ControlCode = OnlinePayment.OperationData[OperationResult.NSU];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.CodigoAutorizacao))
            {
                result.AuthorizationCode = OnlinePayment.OperationData[OperationResult.CodigoAutorizacao];
            }
            else if (OnlinePayment.OperationData.ContainsKey(OperationResult.NSU))
            {
                result.AuthorizationCode = OnlinePayment.OperationData[OperationResult.NSU];
            }

            // Falls back to the first receipt copy, passing its text to StringExtension.Extract
            // with "ESTAB:" and a space as delimiters. With no key and no receipt, SellerNumber
            // stays null.
            if (OnlinePayment.OperationData.ContainsKey(157))
            {
                result.SellerNumber = OnlinePayment.OperationData[157];
            }
            else if (!string.IsNullOrWhiteSpace(result.CouponFirstPage))
            {
                result.SellerNumber = StringExtension.Extract(result.CouponFirstPage, "ESTAB:", " ");
            }

            result.TefGateway = OnlinePayment.GetGatewayName();

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.Rede))
            {
                result.NetworkCodeTef = OnlinePayment.OperationData[OperationResult.Rede];
            }

            // Without a brand in the result data, the card flag the library last detected is used.
            if (OnlinePayment.OperationData.ContainsKey(OperationResult.BandeiraCartao))
            {
                result.BrandCode = OnlinePayment.OperationData[OperationResult.BandeiraCartao];
            }
            else
            {
                result.BrandCode = OnlinePayment.CardFlag;
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.ModalityCode))
            {
                result.ModeCode = OnlinePayment.OperationData[OperationResult.ModalityCode];
            }
            else
            {
                // When the library gives no modality code, it is built from a two-digit mode and a
                // two-digit type, as the library's own xxnn codes. Debit gives "0100". Credit gives
                // "0200", or "0202" for FL (store installments) and "0203" for FA (administrator
                // installments). Any other operation type also gets mode "02".
                var modeCode = (input.OperationType == OnlinePaymentType.DebitCard) ? "01" : "02";
                var typeCode = "00";

                // Only CreditCard looks at the credit subtype, and subtypes other than FL and FA
                // keep "00". A private label sale is a Payment, so it gets "0200" even with FL.
                if (input.OperationType == OnlinePaymentType.CreditCard)
                {
                    switch (input.TipoOperacaoCredito)
                    {
                        case TipoOperacaoCartaoCredito.FL:
                            typeCode = "02";
                            break;
                        case TipoOperacaoCartaoCredito.FA:
                            typeCode = "03";
                            break;
                    }
                }

                result.ModeCode = $"{modeCode}{typeCode}";
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.NumeroTitulo))
            {
                result.ReceiptNumber = OnlinePayment.OperationData[OperationResult.NumeroTitulo];
            }

            #region "Carteira Digital"
            // Each digital wallet field is copied only when the library returned it. A card sale
            // leaves all of them null.
            if (OnlinePayment.OperationData.ContainsKey(OperationResult.IDCarteiraDigital))
            {
                result.IDCarteiraDigital = OnlinePayment.OperationData[OperationResult.IDCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.NomeCarteiraDigital))
            {
                result.NomeCarteiraDigital = OnlinePayment.OperationData[OperationResult.NomeCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.BandeiraCarteiraDigital))
            {
                result.BandeiraCarteiraDigital = OnlinePayment.OperationData[OperationResult.BandeiraCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.ValorAprovadoCarteiraDigital))
            {
                result.ValorAprovadoCarteiraDigital = OnlinePayment.OperationData[OperationResult.ValorAprovadoCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.ValorAprovadoComDesctoCarteiraDigital))
            {
                result.ValorAprovadoComDesctoCarteiraDigital = OnlinePayment.OperationData[OperationResult.ValorAprovadoComDesctoCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.CodAutorizadorCarteiraDigital))
            {
                result.CodAutorizadorCarteiraDigital = OnlinePayment.OperationData[OperationResult.CodAutorizadorCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.CodConvenioCarteiraDigital))
            {
                result.CodConvenioCarteiraDigital = OnlinePayment.OperationData[OperationResult.CodConvenioCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.ValorProdutoCarteiraDigital))
            {
                result.ValorProdutoCarteiraDigital = OnlinePayment.OperationData[OperationResult.ValorProdutoCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.CodPSPCarteiraDigital))
            {
                result.CodPSPCarteiraDigital = OnlinePayment.OperationData[OperationResult.CodPSPCarteiraDigital];
            }

            if (OnlinePayment.OperationData.ContainsKey(OperationResult.RespSolicitanteCarteiraDigital))
            {
                result.RespSolicitanteCarteiraDigital = OnlinePayment.OperationData[OperationResult.RespSolicitanteCarteiraDigital];
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Subscribes all twelve handlers to the current provider. Initialize calls it once per new
        /// provider; a second call on the same provider would subscribe each handler again, and
        /// each event would then run its handler twice.
        /// </summary>
        private void SetOnlinePaymentEvents()
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Interop - {nameof(SetOnlinePaymentEvents)}");

            if (OnlinePayment == null)
            {
                return;
            }

            OnlinePayment.DialupOperator += OnlinePayment_DialupOperator;
            OnlinePayment.CollectStatus += OnlinePayment_CollectStatus;
            OnlinePayment.DefaultValue += OnlinePayment_DefaultValue;
            OnlinePayment.DisplayMenu += OnlinePayment_DisplayMenu;
            OnlinePayment.DisplayMessage += OnlinePayment_DisplayMessage;
            OnlinePayment.ConfirmInformation += OnlinePayment_ConfirmInformation;
            OnlinePayment.DisplayError += OnlinePayment_DisplayError;
            OnlinePayment.RequestData += OnlinePayment_RequestData;
            OnlinePayment.WaitWindow += OnlinePayment_WaitWindow;
            OnlinePayment.CancelPaymentsOnOrder += OnlinePayment_CancelPaymentsOnOrder;
            OnlinePayment.ActiveServerChanged += OnlinePayment_ActiveServerChanged;
            OnlinePayment.ShowQrCode += OnlinePayment_ShowQrCode;
        }

        #endregion
    }
}
