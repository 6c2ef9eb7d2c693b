/*
 * Wraps a card-payment gateway on top of OnlinePaymentBase. This partial class holds terminal,
 * pin-pad and installment settings as properties. It declares native entry points into the
 * CliSiTef32i and mkse libraries, plus Kernel32 helpers for INI files and system error text. The
 * constructor gives the string settings a non-null empty starting state. VerifyCardFlag reads
 * OperationData, so it only yields a flag once those results are present. It takes the card flag
 * code directly and, when that is missing or zero, matches the network code against the Bandeiras
 * table instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using NLog;
using System.Linq;
using System.IO;
using InteropTools;
using System.ComponentModel;

namespace OnlinePayment
{
    public partial class Sitef : OnlinePaymentBase
    {
        #region Constructor
        public Sitef()
        {
            // Empty strings rather than null here mean code that reads these settings before they
            // are assigned sees empty text, not null.
            CurrentFiscalReceipt = "";
            Operator = "";
            ProductList = "";
            NoStatus = false;
            // BatchConfirmation starts enabled, while NoStatus starts off.
            BatchConfirmation = true;
            LastActiveServer = "";
        }
        #endregion


        #region Variables
        private string InitialCompany;
        private string InitialTerminal;
        private string InitialServerAddress;
        private string InitialPinPadPort;
        private bool InitialTypedCreditCard;
        private bool InitialTypedDebitCard;
        private bool InitialServerHasChanged;
        private bool ServerConnected;
        /// <summary>
        /// Win32 flag telling FormatMessage to look the text up in the system message table, which
        /// is where codes returned by GetLastError are described.
        /// </summary>
        private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        private FileStream _acessoExclusivoStartOperation;
        private FileStream _acessoExclusivoEndOperation;
        /// <summary>
        /// These lookup tables are static, so every Sitef instance shares them, and they start as
        /// null.
        /// </summary>
        private static Dictionary<int, SitefField> _FieldType = null;
        private static Dictionary<string, SitefRedesAutorizadoras> _RedesAutorizadoras = null;
        private static Dictionary<string, SitefBandeiras> _Bandeiras = null;
        private string _lastMessage = "";
        /// <summary>
        /// Starts as an empty list, so it is never null on a new instance.
        /// </summary>
        private List<PendingTransaction> _pendingToConfirm = new List<PendingTransaction>();
        #endregion

        #region Imports
        /// <summary>
        /// Win32 INI-file writer that stores String under Section and KeyName in the file FileName.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool WritePrivateProfileString(string Section, string KeyName, string String, string FileName);

        /// <summary>
        /// Win32 INI-file reader that copies the stored value, or DefaultValue when the key is
        /// absent, into ReturnValue, writing at most Size characters.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool GetPrivateProfileString(string Section, string KeyName, string DefaultValue, StringBuilder ReturnValue, int Size, string FileName);

        [DllImport("Kernel32.dll")]
        private static extern uint GetLastError();

        [DllImport("kernel32.dll")]
        private static extern uint FormatMessage(uint dwFlags, IntPtr lpSource, uint dwMessageId, uint dwLanguageId, [Out] StringBuilder lpBuffer, uint nSize, string[] Arguments);

        /// <summary>
        /// Sets up the CliSiTef32i connection from the server address plus store and terminal
        /// identifiers; the Ex form below takes one extra parameter string.
        /// </summary>
        [DllImport("CliSiTef32i")]
        public static extern int ConfiguraIntSiTefInterativo(string SiTefAddress, string StoreId, string TerminalId, int Reserved);

        [DllImport("CliSiTef32i")]
        public static extern int ConfiguraIntSiTefInterativoEx(string SiTefAddress, string StoreId, string TerminalId, int Reserved, string AdditionalParameter);

        [DllImport("CliSiTef32i")]
        public static extern int IniciaFuncaoSiTefInterativo(int Operation, string Value, string FiscalNumber, string FiscalDate, string FiscalTime, string Operator, string AdditionalParameter);

        [DllImport("CliSiTef32i")]
        public static extern int IniciaFuncaoAASiTefInterativo(int Operation, string Value, string FiscalNumber, string FiscalDate, string FiscalTime, string Operator, string AdditionalParameter, string Products);

        [DllImport("CliSiTef32i")]
        public static extern int LeCartaoInterativo(string Message);

        [DllImport("CliSiTef32i")]
        public static extern int LeSenhaDireto(string Key, byte[] Password);

        /// <summary>
        /// Command, FieldType and the two size limits are passed by reference, so the library can
        /// read and update them on each call. Buffer is a caller-owned byte array whose length is
        /// given by BufferSize.
        /// </summary>
        [DllImport("CliSiTef32i")]
        public static extern int ContinuaFuncaoSiTefInterativo(ref int Command, ref int FieldType, ref int MinimumSize, ref int MaximumSize, byte[] Buffer, int BufferSize, int Continue);

        [DllImport("CliSiTef32i")]
        public static extern void FinalizaTransacaoSiTefInterativo(int Confirm, string FiscalNumber, string FiscalDate, string FiscalTime);

        [DllImport("CliSiTef32i")]
        public static extern void FinalizaFuncaoSiTefInterativo(int Confirm, string FiscalNumber, string FiscalDate, string FiscalTime, string ExtraParams);

        [DllImport("CliSiTef32i")]
        public static extern int ValidaCampoCodigoEmBarras(string Data, ref short Type);

        [DllImport("CliSiTef32i")]
        public static extern int VerificaPresencaPinPad();

        [DllImport("CliSiTef32i")]
        public static extern int EscreveMensagemPermanentePinPad(string Message);

        [DllImport("CliSiTef32i")]
        public static extern int CorrespondenteBancarioSiTefInterativo(string FiscalNumber, string FiscalDate, string FiscalTime, string Operator, string AdditionalParameter);

        [DllImport("CliSiTef32i")]
        public static extern int ObtemDadoPinPadEx(string AccessKey, string Identifier, string Input);

        [DllImport("CliSiTef32i")]
        public static extern int ObtemDadoPinPadDiretoEx(string AccessKey, string Identifier, string Input, byte[] Buffer);

        /// <summary>
        /// Both version strings are written into caller-supplied byte arrays rather than returned.
        /// </summary>
        [DllImport("CliSiTef32i")]
        public static extern int ObtemVersao(byte[] CliSiTefVersion, byte[] CliSiTefIVersion);

        [DllImport("mkse")]
        public static extern int SEObtemChaveSeguranca(byte[] KeyOutput, string BinCard, string KeySecret, byte[] Return);

        [DllImport("mkse")]
        public static extern int SEObtemSenhaClienteDireto(byte[] PasswordInput, string Password, string KeyOutput, string KeySecret, byte[] Return);
        #endregion

        #region Properties
        public string Company { get; set; }

        public string Terminal { get; set; }

        public string PinPadPort { get; set; }

        /// <summary>
        /// The private setter means only code in this class, across its partial parts, can change
        /// this value.
        /// </summary>
        public bool IsRemoteSession { get; private set; }

        public bool PinPadConnected { get; set; }

        public string Operator { get; set; }

        public DateTime CurrentDateTime { get; set; }

        public OnlinePaymentType OperationType { get; private set; }

        public string PinPadMessage { get; set; }

        public bool SelfService { get; set; }

        public short CreditCardMinInstallments { get; set; }

        public short CreditCardMaxInstallments { get; set; }

        public bool CredCardStoreInterest { get; set; }

        public bool CredCardAdmInterest { get; set; }

        public bool CredCardChooseInstallments { get; set; }

        public short CreditCardInstallmentsInterest { get; set; }

        public short CreditCardInstallmentsSuggestion { get; set; }

        public short CreditCardToAboveAlwaysStore { get; set; }

        public short CreditCardToAboveAlwaysAdm { get; set; }

        public bool TypedCreditCard { get; set; }

        public bool TypedDebitCard { get; set; }

        public string PaymentTypesRestrictions { get; set; }

        public string ProductList { get; set; }

        public bool NoStatus { get; set; }

        public string ClientVersion { get; private set; }

        public string CliSiTefVersion { get; private set; }

        public string CliSiTefIVersion { get; private set; }

        public bool NoRestrictions { get; set; }

        public string AdditionalRestrictions { get; set; }

        public string LastActiveServer { get; set; }

        public bool RestartRequired { get; set; }
        #endregion

        #region Methods

        public override string GetGatewayName()
        {
            // Fixed gateway identifier for this implementation.
            return "SITEF";
        }

        public override void VerifyCardFlag()
        {
            base.VerifyCardFlag();

            if (OperationData.ContainsKey(OperationResult.BandeiraCartao))
            {
                CardFlag = OperationData[OperationResult.BandeiraCartao];
            }
            else
            {
                // An absent key leaves the flag empty so the fallback below can fill it.
                CardFlag = "";
            }

            // The || short-circuits, so int.Parse only runs on non-empty text. For example, a flag
            // of "00" parses to 0 and, like an empty flag, triggers the network lookup. Text that
            // is not a number makes int.Parse throw a FormatException.
            if ((CardFlag.IsNullOrEmpty()) || (int.Parse(CardFlag) == 0))
            {
                if (OperationData.ContainsKey(OperationResult.Rede))
                {
                    // FirstOrDefault over a dictionary yields a KeyValuePair. When no entry's
                    // RedeAdmCode matches the network code, it returns the default pair, whose
                    // Value is null, which the next line checks. If several entries share the
                    // code, the first one in enumeration order wins.
                    var i = Bandeiras.FirstOrDefault(e => e.Value.RedeAdmCode == OperationData[OperationResult.Rede]);
                    if (i.Value != null)
                    {
                        // On a match the flag becomes that entry's Code. Without a match the empty
                        // or zero flag is left as it was.
                        CardFlag = i.Value.Code;
                    }
                }
            }
        }
        #endregion
    }
}
