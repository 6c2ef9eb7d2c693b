/*
 * Base class for online-payment integrations. It exposes UI events, a lazily configured logger,
 * registry restore points and a file-based exclusive-access lock, while most operations are
 * virtual placeholders returning fixed results for subclasses to override. Every On* raiser except
 * OnShowQrCode logs its argument as JSON, and most also clear _lastLogOnCollectStatus, so repeated
 * collect-status logs are suppressed only between other events. TimerCancel runs a one-second
 * countdown that calls the overridable SetCancelOperation when it expires. PendingTransaction
 * stores restore points under the OnlinePaymentsRestorePoint registry key, and ClearRestorePoint
 * and RemoveRegistryRestorePoint delete them.
 */
using InteropTools;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Targets;
using OnlinePayment.Pbm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace OnlinePayment
{
    public class OnlinePaymentBase
    {
        #region [ Events ]

        public event EventHandler<DisplayErrorEventArgs> DisplayError;
        /// <summary>
        /// The raisers are public, so outside code can fire these events as well. Each clears the
        /// collect-status dedupe string first, so the next OnCollectStatus always logs.
        /// </summary>
        public void OnDisplayError(object sender, DisplayErrorEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDisplayError - Args: {JsonConvert.SerializeObject(e)}");
            if (DisplayError != null) DisplayError(sender, e);
        }
        public event EventHandler<DisplayMessageEventArgs> DisplayMessage;
        public void OnDisplayMessage(object sender, DisplayMessageEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDisplayMessage - Args: {JsonConvert.SerializeObject(e)}");
            if (DisplayMessage != null) DisplayMessage(sender, e);
        }
        /// <summary>
        /// Sends an empty operator message titled "Clear" through OnDisplayMessage, which logs a
        /// second line of its own; nothing is sent when DisplayMessage has no subscriber.
        /// </summary>
        public void OnClearDisplayMessage(object sender)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnClearDisplayMessage ");
            if (DisplayMessage != null) OnDisplayMessage(sender, new DisplayMessageEventArgs { Destination = MessageDestination.Operator, Message = "", Title = "Clear" });
        }

        public event EventHandler<CancelPaymentsOnOrderEventArgs> CancelPaymentsOnOrder;
        public void OnCancelPaymentsOnOrder(object sender, CancelPaymentsOnOrderEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnCancelPaymentsOnOrder - Args: {JsonConvert.SerializeObject(e)}");
            if (CancelPaymentsOnOrder != null) CancelPaymentsOnOrder(sender, e);
        }

        public event EventHandler<WaitWindowEventArgs> WaitWindow;
        public void OnWaitWindow(object sender, WaitWindowEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnWaitWindow - Args: {JsonConvert.SerializeObject(e)}");
            if (WaitWindow != null) WaitWindow(sender, e);
        }
        public event EventHandler<RequestDataEventArgs> RequestData;
        public void OnRequestData(object sender, RequestDataEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnRequestData - Args: {JsonConvert.SerializeObject(e)}");
            if (RequestData != null) RequestData(sender, e);
        }

        public event EventHandler<DisplayMenuEventArgs> DisplayMenu;
        public void OnDisplayMenu(object sender, DisplayMenuEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDisplayMenu - Args: {JsonConvert.SerializeObject(e)}");
            if (DisplayMenu != null) DisplayMenu(sender, e);
        }

        /// <summary>
        /// DefaultValue and DefaultMenu reuse the argument types of RequestData and DisplayMenu, so
        /// handlers see the same Value, Cancel and Back fields.
        /// </summary>
        public event EventHandler<RequestDataEventArgs> DefaultValue;
        public void OnDefaultValue(object sender, RequestDataEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDefaultValue - Args: {JsonConvert.SerializeObject(e)}");
            if (DefaultValue != null) DefaultValue(sender, e);
        }
        public event EventHandler<DisplayMenuEventArgs> DefaultMenu;
        public void OnDefaultMenu(object sender, DisplayMenuEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDefaultMenu - Args: {JsonConvert.SerializeObject(e)}");
            if (DefaultMenu != null) DefaultMenu(sender, e);
        }


        public event EventHandler<CollectStatusEventArgs> CollectStatus;
        /// <summary>
        /// Logs only when the JSON differs from the last logged collect-status text: polling three
        /// times with RemainingTime 20 writes one line, and moving to 19 writes another. Any raiser
        /// that resets the string makes the next call log again.
        /// </summary>
        public void OnCollectStatus(object sender, CollectStatusEventArgs e)
        {
            var log = $"Base - OnCollectStatus - Args: {JsonConvert.SerializeObject(e)}";
            if (!_lastLogOnCollectStatus.Equals(log))
            {
                _lastLogOnCollectStatus = log;
                LogConfig.Debug(log);
            }
            if (CollectStatus != null) CollectStatus(sender, e);
        }
        public event EventHandler<DataReceivedEventArgs> DataReceived;
        public void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDataReceived - Args: {JsonConvert.SerializeObject(e)}");
            if (DataReceived != null) DataReceived(sender, e);
        }
        public event EventHandler<ConfirmInfoEventArgs> ConfirmInformation;
        public void OnConfirmInformation(object sender, ConfirmInfoEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnConfirmInformation - Args: {JsonConvert.SerializeObject(e)}");
            if (ConfirmInformation != null) ConfirmInformation(sender, e);
        }
        public event EventHandler<DialupOperatorEventArgs> DialupOperator;
        public void OnDialupOperator(object sender, DialupOperatorEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnDialupOperator - Args: {JsonConvert.SerializeObject(e)}");
            if (DialupOperator != null) DialupOperator(sender, e);
        }

        public event EventHandler<ActiveServerChangedEventArgs> ActiveServerChanged;
        public void OnActiveServerChanged(object sender, ActiveServerChangedEventArgs e)
        {
            _lastLogOnCollectStatus = string.Empty;
            LogConfig.Debug($"Base - OnActiveServerChanged - Args: {JsonConvert.SerializeObject(e)}");
            if (ActiveServerChanged != null) ActiveServerChanged(sender, e);
        }

        public event EventHandler<ShowQrCodeEventArgs> ShowQrCode;
        /// <summary>
        /// Unlike the other raisers, it neither logs nor resets the collect-status dedupe string.
        /// </summary>
        public void OnShowQrCode(object sender, ShowQrCodeEventArgs e)
        {
            if (ShowQrCode != null) ShowQrCode(sender, e);
        }
        #endregion
        public string ServerAddress { get; set; }
        public Dictionary<int, string> ServerList { get; set; }
        public object ActiveWindow { get; set; }
        public string LastError { get; set; }
        protected string CurrentFolder { get; set; }
        protected string TempFolder { get; set; }
        public TEFType TEFType { get; set; }
        public string AdministratorDocument { get; set; }
        public string AdministratorCode { get; set; }
        public string CardFlag { get; set; }
        public bool CieloPremia { get; set; }
        public bool BatchConfirmation { get; set; }
        /// <summary>
        /// Seconds left in the running TimerCancel countdown, rewritten on each pass of its loop.
        /// </summary>
        protected int _awaitTimeoutCount { get; set; }
        /// <summary>
        /// Length of the TimerCancel countdown in seconds.
        /// </summary>
        protected int _awaitTimeout { get; set; } = 30;
        protected bool _operacaoCancelada;
        protected CancellationTokenSource _cancTokenAwaitCard;
        protected bool _awaitPinPad;
        protected List<PendingTransaction> _confirmedTransactions = new List<PendingTransaction>();
        /// <summary>
        /// Start time of the running TimerCancel countdown; elapsed time is measured from it.
        /// </summary>
        private DateTime _startTime { get; set; }
        private Logger _logConfig;
        /// <summary>
        /// Built on first read through StartLog, so the first On* raiser or method that logs also
        /// configures NLog.
        /// </summary>
        public Logger LogConfig
        {
            get
            {
                if (_logConfig == null) StartLog();
                return _logConfig;
            }
        }
        /// <summary>
        /// Last collect-status log text, kept for dedupe; it starts empty, so the first
        /// OnCollectStatus always logs.
        /// </summary>
        private string _lastLogOnCollectStatus = string.Empty;
        /// <summary>
        /// Capacity one and per instance; AcessoExclusivo only tries it without waiting, so it
        /// serializes that method's file step within one object.
        /// </summary>
        private SemaphoreSlim _semaphoreAcessoExclusivo = new SemaphoreSlim(1, 1);

        public OnlinePaymentBase()
        {
            // Both are captured once at construction, so a later change of the process working
            // directory does not update CurrentFolder.
            CurrentFolder = Directory.GetCurrentDirectory();
            TempFolder = Path.GetTempPath();
        }

        /// <summary>
        /// With _awaitTimeout 30, after 12 s _awaitTimeoutCount is 18, and at 30 s
        /// SetCancelOperation runs and the loop ends. Cancelling stoppingToken ends the loop
        /// without cancelling the operation. Task.Delay does not receive the token, so that stop is
        /// noticed up to one second later.
        /// </summary>
        public async Task TimerCancel(CancellationToken stoppingToken)
        {
            LogConfig.Debug($"Base - TimerCancel - Counter: {_awaitTimeout}");
            _startTime = DateTime.Now;
            _awaitTimeoutCount = _awaitTimeout;
            while (!stoppingToken.IsCancellationRequested)
            {
                // Elapsed time is truncated to whole seconds, so the cancel fires on the first
                // pass at or after the full timeout.
                int elapsedTime = (int)DateTime.Now.Subtract(_startTime).TotalSeconds;
                _awaitTimeoutCount = _awaitTimeout - elapsedTime;
                if (elapsedTime >= _awaitTimeout)
                {
                    LogConfig.Debug("Base - TimerCancel - Timeout");
                    SetCancelOperation();
                    break;
                }
                await Task.Delay(1000);
            }
            LogConfig.Debug("Base - TimerCancel - Finish");
        }

        /// <summary>
        /// "logs" and "NLog.config" are relative to the process working directory. When NLog.config
        /// exists there, no configuration is set here. Otherwise one file target receives every
        /// level from Trace to Fatal for all loggers.
        /// </summary>
        private void StartLog()
        {
            if (!Directory.Exists("logs")) Directory.CreateDirectory("logs");

            if (!File.Exists("NLog.config"))
            {
                LoggingConfiguration config = new LoggingConfiguration();

                FileTarget logfile = new FileTarget("logfile")
                { FileName = "logs/OnlinePayment.log" };

                config.AddRule(LogLevel.Trace, LogLevel.Fatal, logfile, "*");

                // Assigning LogManager.Configuration replaces the whole NLog configuration for the
                // process.
                LogManager.Configuration = config;
            }

            _logConfig = LogManager.GetCurrentClassLogger();
        }

        #region [ Regras de Negócio ]

        /// <summary>
        /// Forwards fixed values to the three-argument overload, so a subclass that overrides only
        /// that overload still runs on this path.
        /// </summary>
        public virtual bool Initialize()
        {
            return Initialize(false, "PDV Cloud", "1.1.0");
        }

        /// <summary>
        /// Deletes every value under OnlinePaymentsRestorePoint and then the key itself, after
        /// logging the value names joined by semicolons.
        /// </summary>
        public virtual void ClearRestorePoint()
        {
            List<string> valueNames = RegistryTools.CurrentUserEnumValues("OnlinePaymentsRestorePoint");
            LogConfig.Debug($"Base - ClearRestorePoint - operations [ {string.Join(";", valueNames)} ]");
            foreach (string valueName in valueNames)
            {
                RegistryTools.CurrentUserDeleteValue("OnlinePaymentsRestorePoint", valueName);
            }

            RegistryTools.CurrentUserDeleteKey("OnlinePaymentsRestorePoint");
        }

        /// <summary>
        /// Left-pads with zeros to ten characters, so "123" becomes "RP-0000000123"; a control
        /// longer than ten characters is kept whole.
        /// </summary>
        public string GetRestorePointName(string control)
        {
            return "RP-" + control.PadLeft(10, '0');
        }

        /// <summary>
        /// Always returns true; the result does not show whether a value was removed.
        /// </summary>
        public bool RemoveRegistryRestorePoint(string keyValue)
        {
            RegistryTools.CurrentUserDeleteValue("OnlinePaymentsRestorePoint", keyValue);
            return true;
        }

        public virtual void VerifyCardFlag()
        {
        }

        /// <summary>
        /// Returns the enum's underlying integer; an override can return a different code.
        /// </summary>
        public virtual int GetCreditPaymentForm(TipoOperacaoCartaoCredito typeOp)
        {
            return (int)typeOp;
        }

        public virtual int GetDebitPaymentForm(TipoOperacaoCartaoDebito typeOp)
        {
            return (int)typeOp;
        }

        /// <summary>
        /// The base version ignores its arguments, only logs and reports success.
        /// </summary>
        public virtual bool Initialize(bool confirmUnfinishedOperations, string applicationName, string applicationVersion)
        {
            LogConfig.Info("Base - VERSÃO Embarcado");
            return true;
        }

        public virtual void SetCnpjValue(string CNPJ)
        {
        }

        public virtual string GetGatewayName()
        {
            return "";
        }

        public string CnpjLoja { get; set; }

        public bool DontCancelConfirmPendingsOnRecovery { get; set; }

        /// <summary>
        /// From here to RequestPinpadPassword each method ignores its input and returns a fixed
        /// result until a subclass overrides it. Undo, confirm, cancel, finish and the pin-pad
        /// check give true; CNPJ, certificate and pin-pad search give false; the two pin-pad
        /// requests give "".
        /// </summary>
        public virtual bool UndoTransaction(string[] documents)
        {
            return true;
        }

        public virtual bool UndoConfirmedTransactions()
        {
            return true;
        }

        public virtual bool ConfirmTransaction(string[] documents)
        {
            return true;
        }

        public virtual bool CancelAllPendingOperations()
        {
            return true;
        }

        /// <summary>
        /// TimerCancel calls this on timeout, so unless a subclass overrides it, a timeout only
        /// logs.
        /// </summary>
        public virtual bool SetCancelOperation()
        {
            return true;
        }

        public virtual bool FinishTransactions(bool clearRestorePoint = true)
        {
            return true;
        }

        public virtual bool ConfiguraCNPJEstabelecimento(string cnpjEstabelecimento)
        {
            return false;
        }

        public virtual bool BuscaCertificado(string url, string pathCertificado)
        {
            return false;
        }

        public virtual bool ProcuraPinPad()
        {
            return false;
        }

        /// <summary>
        /// operationInfo is taken by ref so an override can replace the caller's object; the base
        /// leaves it untouched.
        /// </summary>
        public virtual bool CancelTransaction(ref OperationInfo operationInfo)
        {
            return true;
        }

        public virtual bool CheckPinPad(bool ComeFromInitializing, bool justVerify = false)
        {
            return true;
        }

        public virtual string RequestPinPadData(string message, string confirmation, int minSize, int maxSize)
        {
            return "";
        }

        public virtual string RequestPinpadPassword()
        {
            return "";
        }

        #region Properties

        public OperationInfo Operation { get; set; }
        /// <summary>
        /// Stores the caller's reference without reassigning the ref, so changes made through
        /// Operation and through the caller's variable affect the same object.
        /// </summary>
        public virtual bool StartOperation(ref OperationInfo operationInfo)
        {
            Operation = operationInfo;
            return true;
        }
        #endregion

        #region [ Métodos auxiliares ]

        /// <summary>
        /// Given result "001-000 = 123\r\n" and info "001-000", reading starts three characters
        /// past the key (0 + 7 + 3 = 10) and stops at '\r', giving "123". A key that is absent
        /// yields "".
        /// </summary>
        public string ExtractInfo(string info, string result)
        {
            string value = "";
            if (result.Contains(info))
            {
                value = result.Substring(result.IndexOf(info) + info.Length + 3);
                // The value ends at the next '\r', the start of FileIdentifier.NewLine, and
                // surrounding spaces are trimmed.
                value = value.Substring(0, value.IndexOf('\r')).Trim();
            }

            if (!string.IsNullOrEmpty(value))
            {
                // Only values of the receipt keys (029, 711, 713, 715) lose one leading and one
                // trailing double quote, so "\"LINE\"" becomes "LINE".
                if (info.Substring(0, 3) == "029" || info.Substring(0, 3) == "711" ||
                    info.Substring(0, 3) == "713" || info.Substring(0, 3) == "715")
                {
                    value = value.Substring(0, 1) == "\"" ? value.Substring(1, value.Length - 1) : value;
                    value = value.Substring(value.Length - 1, 1) == "\"" ? value.Substring(0, value.Length - 1) : value;
                }
            }

            return value;
        }

        /// <summary>
        /// Puts a "&lt;cutpaper/&gt;" marker between the first and second receipt copies only when
        /// the first copy is non-empty. "A" and "B" give "A&lt;cutpaper/&gt;B"; a missing first
        /// copy gives just "B".
        /// </summary>
        public virtual string GetReceiptText(Dictionary<int, string> operationData)
        {
            string vias = operationData.ContainsKey(OperationResult.PrimeiraViaComprovante) ? operationData[OperationResult.PrimeiraViaComprovante] : "";
            return $"{vias}{(vias != "" ? "<cutpaper/>" : "")}{(operationData.ContainsKey(OperationResult.SegundaViaComprovante) ? operationData[OperationResult.SegundaViaComprovante] : "")}";
        }
        #endregion

        #region [ Pbm ]
        /// <summary>
        /// The base returns null for the Pbm search, sale and print calls and true for confirm and
        /// cancel, so callers get no data unless a subclass implements them.
        /// </summary>
        public virtual BrowsePbmParameters SearchParametersPbmExecute(string numeroCupom)
        {
            return null;
        }

        public virtual BrowsePbmProducts SearchProductsPbmExecute(string numeroCupom, string redePbm, string autorizacao, string cardNumber)
        {
            return null;
        }

        public virtual SaleTransactionPbm SaleTransactionPbmExecute(string couponNumber,
                                               string networkPbm,
                                               string medicinesTotalValue,
                                               string authorization,
                                               string controlNumber,
                                               string quantityMedicines,
                                               string medicines)
        {
            return null;
        }

        public virtual bool ConfirmsSalePbmExecute(string numeroControle)
        {
            return true;
        }

        public virtual string[] PrintSalePbmExecute(string controlCode, DateTime currentDate)
        {
            return null;
        }

        public virtual string[] ReprintLastSalePbmExecute(string controlCode, DateTime currentDate)
        {
            return null;
        }

        public virtual bool CancellationTransactionPbmSaleExecute(string controlNumber, string reserved)
        {
            return true;
        }
        #endregion

        #endregion

        #region [ Propriedades ]
        public bool Initializing { get; set; }
        public bool Initialized { get; set; }
        public string CurrentFiscalReceipt { get; set; }
        public Dictionary<int, string> OperationData { get; set; }
        public List<BankPaymentData> BankPaymentsData { get; set; }
        public bool SkipNextRestorePoint { get; set; }
        #endregion

        #region [ Métodos ]

        /// <summary>
        /// Returns true only when this call creates BaseDirectory/idControl.txt and hands back its
        /// open stream in fileAccess. A concurrent call on the same instance finds the semaphore
        /// taken and gets false at once. The delete clears a leftover file; an IOException from the
        /// delete or from CreateNew, for example while the file is held open, is logged and gives
        /// false. When fileAccess is already non-null, no stream is made and the result is false.
        /// </summary>
        protected bool AcessoExclusivo(string method, string idControl, ref FileStream fileAccess)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, idControl + ".txt");
            try
            {
                if (!_semaphoreAcessoExclusivo.Wait(0))
                {
                    return false;
                }

                try
                {
                    File.Delete(path);

                    if (fileAccess == null)
                    {
                        fileAccess = new FileStream(path, FileMode.CreateNew);
                        LogConfig.Debug($"Base - [BLOQ] AcessoExclusivo {method} - Thread segura");
                        return true;
                    }
                }
                finally
                {
                    // The finally block frees the semaphore even on IOException, so it guards only
                    // the delete-and-create step; the open FileStream holds the lock afterwards.
                    _semaphoreAcessoExclusivo.Release();
                }
            }
            catch (IOException)
            {
                LogConfig.Debug($"Base - [BLOQ] AcessoExclusivo {method} - Falhou");
            }

            return false;
        }


        /// <summary>
        /// Closes the stream from AcessoExclusivo and nulls the caller's variable, which lets a
        /// later AcessoExclusivo call with that variable create a new stream. Null input returns
        /// false; an IOException on close is logged, leaves the variable set and returns false.
        /// </summary>
        protected bool LiberarAcessoExclusivo(string method, ref FileStream fileAccess)
        {
            if (fileAccess == null)
            {
                LogConfig.Debug($"Base - [LIBERAR] LiberarAcessoExclusivo {method} - Nada a liberar");
                return false;
            }

            try
            {
                fileAccess.Close();
                LogConfig.Debug($"Base - [LIBERAR] LiberarAcessoExclusivo {method} - Sucesso");
                fileAccess = null;
                return true;
            }
            catch (IOException)
            {
                LogConfig.Debug($"Base - [LIBERAR] LiberarAcessoExclusivo {method} - Falhou");
            }

            return false;
        }

        /// <summary>
        /// The base version is fixed at 1.0.0; CheckClientVersionCompatibility compares whatever an
        /// override returns.
        /// </summary>
        protected virtual Version GetClientVersion()
        {
            return new Version("1.0.0");
        }

        /// <summary>
        /// Rejects only a client newer than versionAccepted. With "2.1.0" accepted, client 2.2.0
        /// raises a DisplayError prefixed "[BLOCK_INITIALIZE]" and returns false, while 2.1.0 or
        /// 2.0.5 passes. versionAccepted must parse as a System.Version, or the constructor throws.
        /// </summary>
        protected bool CheckClientVersionCompatibility(string versionAccepted, string message)
        {
            Version ClientVersion = this.GetClientVersion();
            Version VersionAccepted = new Version(versionAccepted);

            LogConfig.Debug($"Base - CheckClientVersionCompatibility - VersionAccepted: ${versionAccepted} | ClientVersion: ${ClientVersion}");

            if (ClientVersion > VersionAccepted)
            {
                OnDisplayError(this, new DisplayErrorEventArgs()
                {
                    Message = string.Format("[BLOCK_INITIALIZE]" + message + "\nVersão instalada: {0}\nVersão compatível: {1}" +
                        "\nBusque no utilitários pela versão compatível. \n\n", ClientVersion, @versionAccepted)
                });
                return false;
            }

            LogConfig.Debug("Base - CheckClientVersionCompatibility - versão compatível");
            return true;
        }

        #endregion

    }

    /// <summary>
    /// One transaction's record, persisted either as encrypted JSON in the registry restore-point
    /// key or as plain JSON in a file.
    /// </summary>
    [Serializable]
    public class PendingTransaction
    {
        public string FiscalNumber { get; set; }
        public DateTime DateTime { get; set; }
        public Decimal Value { get; set; }

        #region parameters Cielo
        public string NSU { get; set; }
        public string NSUHost { get; set; }
        public string IdRedeAutorizadora { get; set; }
        public string RedeAutorizadora { get; set; }
        public string IdBandeira { get; set; }
        public string Bandeira { get; set; }
        #endregion

        public OnlinePaymentType Type { get; set; }
        public string PaymentNumber { get; set; }

        /// <summary>
        /// Writes the encrypted JSON as value keyName under OnlinePaymentsRestorePoint, the same
        /// key that ClearRestorePoint empties.
        /// </summary>
        public void SaveRestorePoint(string keyName)
        {
            RegistryTools.CurrentUserWriteValue("OnlinePaymentsRestorePoint", keyName, Encryption.Encrypt(this.AsJson()));
        }

        /// <summary>
        /// If decryption fails, the method returns and the object keeps its current values;
        /// otherwise its properties are filled from the decrypted JSON.
        /// </summary>
        public void LoadRestorePoint(string keyName)
        {
            string dataRestore = RegistryTools.CurrentUserReadValue("OnlinePaymentsRestorePoint", keyName);

            if (!Encryption.Decrypt(ref dataRestore))
                return;

            this.LoadPropertiesFromJson(dataRestore);
        }

        #region [ Serializador e Deserializador ]
        /// <summary>
        /// FileMode.Create overwrites an existing file and FileShare.None blocks other openers
        /// while writing; the method returns true or throws.
        /// </summary>
        public bool Serialize(string strFileName)
        {
            using (Stream stream = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(JsonConvert.SerializeObject(this));
                writer.Flush();
                stream.Flush();
                stream.Close();
            }
            return true;
        }

        /// <summary>
        /// Opens with FileShare.None, so it fails while the file is open elsewhere; it returns
        /// whatever JsonConvert produces from the whole file.
        /// </summary>
        public static PendingTransaction Deserialize(string strFileName)
        {
            using (Stream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                StreamReader reader = new StreamReader(stream);

                PendingTransaction state = JsonConvert.DeserializeObject<PendingTransaction>(reader.ReadToEnd());
                stream.Close();
                return state;
            }

        }

        #endregion
    }

}
