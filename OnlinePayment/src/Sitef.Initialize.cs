/*
 * Prepares and opens a SiTef TEF session for the Sitef payment class. Initialize first runs the
 * base check. It then picks a server when none is set, validates parameters and locates the
 * pinpad. Next it writes the shared-pinpad keys of CliSiTef.ini and, only when that file was
 * absent on entry, a fixed set of default keys. It snapshots the working settings, connects
 * through ConnectServer (trying the other configured servers in key order on failure), checks the
 * pinpad and finally reads the client library version through GetClientVersion, with failures
 * setting LastError, raising OnDisplayError and returning false.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace OnlinePayment
{
    /// <summary>
    /// Classe principal de integração com o Tef Sitef/Rede
    /// </summary>
    public partial class Sitef : OnlinePaymentBase
    {
        /// <summary>
        /// Inicializa o tef
        /// </summary>
        /// <param name="confirmUnfinishedOperations">Indica se deverá confirmar operações pendentes anteriores</param>
        /// <returns>Last error containing the false type</returns>
        public override bool Initialize(bool confirmUnfinishedOperations, string applicationName, string applicationVersion)
        {
            // Logs the configuration as the caller set it, before server selection or pinpad
            // detection below can change ServerAddress or PinPadPort.
            LogConfig.Debug($"SiTef - Initialize - Company: {Company} | Terminal: {Terminal} | ServerAddress: {ServerAddress} | PinPadPort: {PinPadPort} | CnpjLoja: {CnpjLoja}");
            // The base class is checked first; if it refuses, nothing in this method has been
            // changed yet and false is returned at once.
            if (!base.Initialize(confirmUnfinishedOperations, applicationName, applicationVersion))
            {
                return false;
            }
            TEFType = TEFType.Dedicated;
            DisplayErrorEventArgs displayError = new DisplayErrorEventArgs();
            PaymentTypesRestrictions = "";

            // Initialized stays false through every step below and is set true only after the
            // connection and pinpad steps; any earlier return leaves it false.
            Initialized = false;

            InitialServerHasChanged = false;
            // The query is deferred, and its predicate reads ServerAddress each time it is
            // enumerated. Once a server is assigned below, the later uses in the connection step
            // exclude that server too. Entries with an empty value are never candidates.
            var listservers = ServerList.Where(it => it.Value != ServerAddress && it.Value != "");
            if (string.IsNullOrWhiteSpace(ServerAddress))
            {
                // Example: ServerAddress is blank and ServerList holds {1:"A", 2:""}, so the
                // candidates are [A]. A becomes the server, and InitialServerHasChanged is set so
                // that a successful connection later announces it. The pick follows ServerList's
                // own enumeration order, not key order.
                if (listservers.Count() > 0)
                {
                    ServerAddress = listservers.First().Value;
                    InitialServerAddress = ServerAddress;
                    InitialServerHasChanged = true;
                }
            }
            //Verificando se os parametro necessários para inicialização do SiTef estão ok
            if (!VerifySiTefParameters())
            {
                // Validation runs after the server pick, so a blank ServerAddress filled from the
                // list above is what gets validated.
                return false;
            }
            //Verificando a porta do Pinpad Virgem E iniciando rotina para identificar automaticamente a porta onde esta o pinpad
            if (string.IsNullOrWhiteSpace(PinPadPort) || PinPadPort.Trim().ToUpper() == "COM0")
            {
                // A blank port or COM0 (case and surrounding spaces ignored) triggers automatic
                // detection; the port parsing below works on whatever PinPadPort holds after this
                // call.
                FindPinPad();
            }
            //Verificando se o arquivo CliSiTef.ini existe; caso não exista, grava as configurações necessárias definidas pela Cielo
            bool exists = File.Exists(CurrentFolder + "\\CliSiTef.ini");


            //Configurando o pinpad compartilhado como tipo de comunicação padrão do SiTef
            StringBuilder err = new StringBuilder(101);
            // exists has to be read before this line, because WritePrivateProfileString creates
            // CliSiTef.ini when it is absent, and a later check would always find the file. The
            // [PinPad] Tipo key is rewritten on every Initialize, whether or not the file existed.
            if (!WritePrivateProfileString("PinPad", "Tipo", "Compartilhado", CurrentFolder + "\\CliSiTef.ini"))
            {
                // On a failed write, FormatMessage turns the Win32 GetLastError code into system
                // text in err (capacity 101 characters), which is appended to LastError; the same
                // builder is reused by every later failure branch.
                FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                LastError = "Erro salvando a chave \"Tipo\" na seção [PinPad] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                displayError.Message = LastError;
                OnDisplayError(this, displayError);
                return false;
            }
            //Selecionando a porta onde o pinpad está instalado
            string sPinPadPort = "";
            string newPinPadPort;
            if (!string.IsNullOrWhiteSpace(PinPadPort))
            {
                // Collects the run of digits at the end of PinPadPort by walking backwards and
                // stopping at the first non-digit. Examples: "COM3" gives "3", "COM12" gives "12",
                // and "COM1A" gives "" because its last character is not a digit.
                for (int i = PinPadPort.Length - 1; i >= 0; i--)
                {
                    if (PinPadPort[i] >= '0' && PinPadPort[i] <= '9')
                    {
                        sPinPadPort = PinPadPort.Substring(i, 1) + sPinPadPort;
                        continue;
                    }
                    break;
                }
            }
            // Pads to at least two digits: "3" becomes "03" and "12" stays "12". An empty result
            // (blank port or no trailing digits) becomes "00", and longer runs are not shortened.
            newPinPadPort = sPinPadPort.PadLeft(2, '0');
            // The exact, case-sensitive value NENHUM has no digits and would otherwise be written
            // as "00"; here it is passed through unchanged instead.
            if (PinPadPort == "NENHUM")
            {
                newPinPadPort = "NENHUM";
            }

            // Written on every call, like the Tipo key, so a port change takes effect on the next
            // Initialize even when CliSiTef.ini already exists.
            if (!WritePrivateProfileString("PinPadCompartilhado", "Porta", newPinPadPort, CurrentFolder + "\\CliSiTef.ini"))
            {
                FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                LastError = "Erro salvando a chave \"Porta\" na seção [PinPadCompartilhado] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                displayError.Message = LastError;
                OnDisplayError(this, displayError);
                return false;
            }
            // Defaults are written only when CliSiTef.ini was absent on entry, so values already
            // in an existing file are left as they are. Each write is checked in turn, and the
            // first failure stops initialization with the system error text; keys written before
            // it stay in the file.
            if (!exists)
            {
                //Habilitando chamada USE CHEQUE!!!
                if (!WritePrivateProfileString("Geral", "TransacoesAdicionaisHabilitadas", "60;61;62;63;64;3323", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaRecargaMultiConcessionaria\" na seção [RecargaCelular] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                // [RecargaCelular] receives four keys, each set to "1".
                if (!WritePrivateProfileString("RecargaCelular", "HabilitaRecargaMultiConcessionaria", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaRecargaMultiConcessionaria\" na seção [RecargaCelular] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("RecargaCelular", "IncluiMenuAdministrativo", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"IncluiMenuAdministrativo\" na seção [RecargaCelular] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }

                if (!WritePrivateProfileString("RecargaCelular", "HabilitaTratamentoTrocoPgtoDinheiro", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaTratamentoTrocoPgtoDinheiro\" na seção [RecargaCelular] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("RecargaCelular", "TipoConfirmacaoNumeroCelular", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"TipoConfirmacaoNumeroCelular\" na seção [RecargaCelular] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }

                // [Redes] gets two keys set to "1", then [ACSP] two keys set to "2".
                if (!WritePrivateProfileString("Redes", "HabilitaRedeSysdata", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaRedeSysdata\" na seção [Redes] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Redes", "HabilitaRedeACSP", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaRedeACSP\" na seção [Redes] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("ACSP", "HabilitaConsultaUseCheque", "2", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"HabilitaConsultaUseCheque\" na seção [ACSP] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }

                if (!WritePrivateProfileString("ACSP", "TipoConsultaSCPC", "2", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"TipoConsultaSCPC\" na seção [ACSP] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }

                if (!WritePrivateProfileString("GARANT TELECHEQUE", "ColetaQtdChq", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"ColetaQtdChq\" na seção [GARANT TELECHEQUE] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }

                // In [Cheques] the first seventeen keys written are set to "0" and the last four
                // to "1".
                if (!WritePrivateProfileString("Cheques", "CHEQUE-OK", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CHEQUE-OK\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CHEQUE-PRE", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CHEQUE-PRE\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "SERASA", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"SERASA\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "ACSP-CHEQUE", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"ACSP-CHEQUE\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "ACSP-SCPC", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"ACSP-SCPC\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "ACSP-CHEQUE+SCPC", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"ACSP-CHEQUE+SCPC\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CHECK-CHECK", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CHECK-CHECK\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "ACPR", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"ACPR\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "TELEDATA", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"TELEDATA\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "GARANT TELECHEQUE", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"GARANT TELECHEQUE\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "BANRISUL", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"BANRISUL\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CDL-RJ", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CDL-RJ\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CONSULTA CHQ SPCBR", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CONSULTA CHQ SPCBR\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "GAR CHQ SPCBR", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"GAR CHQ SPCBR\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "POTTENCIAL", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"POTTENCIAL\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "COOPERCRED", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"COOPERCRED\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "SERASA-MAKRO", "0", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"SERASA-MAKRO\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CONSULTA GENERICA", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CONSULTA GENERICA\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "GARANTIA CHEQUE PAPEL TECBAN", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"GARANTIA CHEQUE PAPEL TECBAN\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "TELECHEQUE GAR TB", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"TELECHEQUE GAR TB\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
                if (!WritePrivateProfileString("Cheques", "CONSULTA CHEQUE PAPEL TECBAN", "1", CurrentFolder + "\\CliSiTef.ini"))
                {
                    FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, GetLastError(), 0, err, 101, null);
                    LastError = "Erro salvando a chave \"CONSULTA CHEQUE PAPEL TECBAN\" na seção [Cheques] do arquivo \"" + CurrentFolder + "\\CliSiTef.ini\".\n\n" + err.ToString();
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                    return false;
                }
            }

            //Gravando os dados por precaução se caso o sitef te um crash no meio da iteração esses dados podem ser recuperados
            InitialCompany = Company;
            // The snapshot is taken after any server selection above, so it holds the values the
            // connection attempt starts with; InitialServerAddress is rewritten again if a
            // fallback server connects.
            InitialTerminal = Terminal;
            InitialServerAddress = ServerAddress;
            InitialPinPadPort = PinPadPort;
            InitialTypedCreditCard = TypedCreditCard;
            InitialTypedDebitCard = TypedDebitCard;

            //Obtendo conexão com o SiTef
            Initializing = true;
            // This progress text is raised before the first connection attempt; ConnectServer
            // follows it with an empty message once the library call returns.
            DisplayMessageEventArgs displayMessage = new DisplayMessageEventArgs();
            displayMessage.Title = "TEF";
            displayMessage.Message = "Configurando SiTef. Aguarde...";
            OnDisplayMessage(this, displayMessage);
            // lastServer is the last of the filtered list in the key order the loop below uses.
            // hasmore turns false when the loop reaches that entry.
            var lastServer = listservers.OrderBy(it => it.Key).LastOrDefault();
            // hasmore is true when at least one other non-empty server exists. It is passed as
            // ConnectServer's ignoreError, so the first attempt fails quietly when a fallback
            // remains and shows its error when none does.
            var hasmore = listservers.Count() >= 1;
            if (!ConnectServer(confirmUnfinishedOperations, ServerAddress, hasmore))
            {
                //Caso tenha falhado a conexão e tenha mais de um servidor na lista tenta pelos outros servidores
                if (!hasmore)
                {
                    // With no alternatives, ignoreError was false, so ConnectServer has already
                    // reported the failure and the method only returns.
                    return false;
                }
                // Example: ServerList {1:"A", 2:"B", 3:"C"} with ServerAddress "B" gives
                // candidates A and C, and lastServer is C. B fails quietly and A is tried quietly,
                // then C is tried with hasmore false; if C also fails its error is shown and false
                // is returned. The loop therefore ends either in a break on success or in a
                // return.
                foreach (var server in listservers.OrderBy(it => it.Key))
                {
                    if (server.Equals(lastServer))
                    {
                        hasmore = false;
                    }
                    if (ConnectServer(confirmUnfinishedOperations, server.Value, hasmore))
                    {
                        // On success the event carries the new address, and both ServerAddress and
                        // InitialServerAddress are updated so later code uses the server that
                        // actually connected.
                        OnActiveServerChanged(this, new ActiveServerChangedEventArgs() { ActiveServer = server.Value });
                        ServerAddress = server.Value;
                        InitialServerAddress = ServerAddress;
                        break;
                    }
                    else if (!hasmore)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Raised only when the address was picked from the list because it was blank on
                // entry; a direct success on a caller-supplied address raises nothing.
                if (InitialServerHasChanged)
                {
                    OnActiveServerChanged(this, new ActiveServerChangedEventArgs() { ActiveServer = ServerAddress });
                }
            }

            //Verificando se o Pinpad está ok
            if (!CheckPinPad(true, false))
            {
                // Both branches below set ignoreError to true, so a failed pinpad check reports a
                // message and initialization carries on.
                bool ignoreError = false;
                if (TypedCreditCard || TypedDebitCard)
                {
                    // Example: typed credit allowed, typed debit not. acceptType is "cartão de
                    // credito" and problemClienteAcceptType is "cartão de débito", so the message
                    // warns that debit service will have problems. With both allowed, the second
                    // text is empty and the warning names magnetic cards in general.
                    string acceptType = "";
                    string problemClienteAcceptType = "";
                    if (TypedCreditCard)
                    {
                        acceptType += "cartão de credito";
                    }
                    if (TypedDebitCard)
                    {
                        acceptType = acceptType + (string.IsNullOrEmpty(acceptType) ? "" : " e ") + "cartão de débito";
                    }
                    if (!TypedCreditCard)
                    {
                        problemClienteAcceptType += "cartão de credito";
                    }
                    if (!TypedDebitCard)
                    {
                        problemClienteAcceptType = problemClienteAcceptType + (string.IsNullOrEmpty(problemClienteAcceptType) ? "" : " e ") + "cartão de débito";
                    }
                    displayError.Message =
                        $"O sistema permite {acceptType} digitado." +
                        $"\n\n{(string.IsNullOrEmpty(problemClienteAcceptType) ? "Os atendimentos com cartões magnéticos" : $"Os atendimentos com {problemClienteAcceptType}")} terão problemas.";
                    ignoreError = true;
                }
                else
                {
                    // With no typed-card option, the message says card service is not possible and
                    // points at the pinpad.
                    ignoreError = true;
                    displayError.Message =
                        "\n\n" +
                        "O sistema não está configurado para aceitar cartão manual, portanto \n" +
                        " os atendimentos com cartões não serão possíveis.\n\n" +
                        "Verifique o problema com o pinpad.";
                }
                OnDisplayError(this, displayError);
                if (!ignoreError)
                {
                    Initializing = false;
                    return false;
                }
            }

            // Set once the connection and pinpad steps are done, ahead of the version query below.
            Initialized = true;

            //Obtendo Versão do Client SiTef
            if (!GetClientVersion())
            {
                // Initializing is cleared on both exits from here on.
                Initializing = false;
                return false;
            }
            Initializing = false;
            return true;
        }

        /// <summary>
        /// CnpjLoja is read by ConnectServer when it builds the ParmsClient parameter, so a value
        /// set here applies to the next connection attempt.
        /// </summary>
        public override void SetCnpjValue(string Cnpj)
        {
            CnpjLoja = Cnpj;
        }

        /// <summary>
        /// Configures the CliSiTef library for one server address and, on success, verifies pending
        /// operations and server communication. ignoreError suppresses only the display of a
        /// configuration error here and is also passed to CheckServer; any failure returns false
        /// either way.
        /// </summary>
        private bool ConnectServer(bool confirmUnfinishedOperations, string serverAddress, bool ignoreError)
        {
            LogConfig.Debug($"SiTef - ConnectServer - confirmUnfinishedOperations: {confirmUnfinishedOperations} | serverAddress: {serverAddress} | ignoreError: {ignoreError}");
            int ret = 0;
            DisplayMessageEventArgs displayMessage = new DisplayMessageEventArgs();
            DisplayErrorEventArgs displayError = new DisplayErrorEventArgs();
            // The last argument is a bracketed parameter string with CnpjLoja embedded as item 1
            // of ParmsClient; Company and Terminal are passed as given.
            ret = ConfiguraIntSiTefInterativoEx(serverAddress, Company, Terminal, 0, "[VersaoAutomacaoCielo=Beltaro10];[ParmsClient=1=" + CnpjLoja + ";2=00000000000000]");
            // An empty message is raised right after the library call returns, following the
            // progress text the caller showed.
            displayMessage.Message = "";
            OnDisplayMessage(this, displayMessage);
            LastError = "";
            // Maps the library return code to LastError text. Codes without a case, such as 4 or
            // 5, fall to default, and for example read "4 - Erro indefinido."
            switch (ret)
            {
                case 0:
                    LastError = "";
                    break;
                case 1:
                    LastError = "Endereço IP inválido ou não resolvido.";
                    break;
                case 2:
                    LastError = "Código da loja inválido.";
                    break;
                case 3:
                    LastError = "Código do terminal inválido.";
                    break;
                case 6:
                    LastError = "Erro na inicialização do TCP/IP.";
                    break;
                case 7:
                    LastError = "Falta de memória.";
                    break;
                case 8:
                    LastError = "Não encontrou a \"CliSiTef.dll\" ou ela está com problemas.";
                    break;
                case 9:
                    LastError = "Configuração de servidores SiTef foi excedida.";
                    break;
                case 10:
                    LastError = "Erro de acesso na pasta CliSiTef (possível falta de permissão para escrita).";
                    break;
                case 11:
                    LastError = "Dados inválidos passados pela automação.";
                    break;
                case 12:
                    LastError = "Modo seguro não ativo (possível falta de configuração no servidor SiTef do arquivo .cha).";
                    break;
                case 13:
                    LastError = "Caminho DLL inválido (o caminho completo das bibliotecas está muito grande).";
                    break;
                default:
                    LastError = $"{ret} - Erro indefinido.";
                    break;
            }
            if (ret != 0)
            {
                // With ignoreError true the failure is silent: nothing is displayed and
                // Initializing is left as it was.
                if (!ignoreError)
                {
                    Initializing = false;
                    displayError.Message = LastError;
                    OnDisplayError(this, displayError);
                }
                return false;
            }
            // Runs after every successful configuration, with both flags true; a failure ends the
            // attempt whatever ignoreError is.
            if (!VerifyUnfinishedOperation(true, true))
            {
                Initializing = false;
                return false;
            }
            //Verificando a comunicação com o servidor
            if (!CheckServer(ignoreError))
            {
                // CheckServer receives the same ignoreError flag as the configuration step.
                Initializing = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks CliSiTef for its two version strings and stores them in CliSiTefVersion,
        /// CliSiTefIVersion and the combined ClientVersion text.
        /// </summary>
        private bool GetClientVersion()
        {
            // Fixed 255-byte buffers that ObtemVersao fills; the usable text ends at the first NUL
            // byte.
            byte[] CliSiTefVersion = new byte[255];
            byte[] CliSiTefIVersion = new byte[255];
            DisplayMessageEventArgs displayMessage = new DisplayMessageEventArgs();
            DisplayErrorEventArgs displayError = new DisplayErrorEventArgs();
            displayMessage.Title = "TEF";
            displayMessage.Message = "Recuperando a versão do Client do SiTef. Aguarde...";
            OnDisplayMessage(this, displayMessage);
            displayMessage.Message = "";
            // The empty message sent after this call follows the progress text raised above.
            int ret = ObtemVersao(CliSiTefVersion, CliSiTefIVersion);
            OnDisplayMessage(this, displayMessage);
            if (ret != 0)
            {
                LastError = "Erro recuperando a versão do Client do SiTef.";
                displayError.Message = LastError;
                OnDisplayError(this, displayError);
                return false;
            }
            this.CliSiTefVersion = Encoding.ASCII.GetString(CliSiTefVersion, 0, CliSiTefVersion.Length);
            // Keeps only the text before the first NUL, dropping the zero padding of the buffer; a
            // buffer that starts with NUL yields an empty string.
            this.CliSiTefVersion = this.CliSiTefVersion.Split('\0')[0];
            this.CliSiTefIVersion = Encoding.ASCII.GetString(CliSiTefIVersion, 0, CliSiTefIVersion.Length);
            this.CliSiTefIVersion = this.CliSiTefIVersion.Split('\0')[0];
            // Example: version "X" and second version "Y" give "Versão SiTef: X/Y"; an empty
            // second version gives "Versão SiTef: X" with no slash.
            ClientVersion = "Versão SiTef: " + this.CliSiTefVersion + (string.IsNullOrEmpty(this.CliSiTefIVersion) ? "" : "/" + this.CliSiTefIVersion);
            return true;
        }
    }
}
