/*
 * Defines the keys of a line-based key/value text: each key is a "NNN-NNN" code, and NewLine is
 * the line terminator. ExtractInfo in OnlinePaymentBase finds a key inside a response and reads
 * its value up to the next '\r'. It strips surrounding quotes only for the Comprovante,
 * ViaReduzida, ViaCliente and ViaEstabelecimento keys (prefixes 029, 711, 713, 715). OperationInfo
 * tags many of its properties with these same codes in trailing comments.
 */
namespace OnlinePayment
{
    public class FileIdentifier
    {
        //System
        public const string Header = "000-000";
        /// <summary>
        /// ExtractInfo locates a key with Contains and IndexOf, so it always reads the first place
        /// the key text appears in the response.
        /// </summary>
        public const string Id = "001-000";
        public const string DocumentoFiscal = "002-000";
        public const string ValorTotal = "003-000";
        public const string Moeda = "004-000";
        public const string Cmc7 = "005-000";
        public const string PfPj = "006-000";
        public const string CpfCnpj = "007-000";
        public const string DataCheque = "008-000";
        public const string Status = "009-000";
        public const string Rede = "010-000";
        public const string TipoTransacao = "011-000";
        public const string Nsu = "012-000";
        public const string CodigoAutorizacao = "013-000";
        public const string Lote = "014-000";
        public const string TimestampHost = "015-000";
        public const string TimestampLocal = "016-000";
        public const string TipoParcelamento = "017-000";
        public const string QtdeParcelas = "018-000";
        /// <summary>
        /// Vencimento, ParcelaValor and TransacaoParcela end in -001 rather than -000; the whole
        /// string is matched, so the suffix has to match exactly.
        /// </summary>
        public const string Vencimento = "019-001";
        public const string ParcelaValor = "020-001";
        public const string TransacaoParcela = "021-001";
        public const string DataTransacao = "022-000";
        public const string HoraTransacao = "023-000";
        public const string DataPreDatado = "024-000";
        public const string NsuCancelamento = "025-000";
        public const string TimestampCancelamento = "026-000";
        public const string Finalizacao = "027-000";
        public const string QtdeLinhasComprovante = "028-000";
        /// <summary>
        /// Comprovante and the three Via* keys further down are the only keys whose values
        /// ExtractInfo unquotes.
        /// </summary>
        public const string Comprovante = "029-001";
        public const string MensagemOperador = "030-000";
        public const string MensagemCliente = "031-000";
        public const string AutenticacaoCheque = "032-000";
        public const string Banco = "033-000";
        public const string Agencia = "034-000";
        public const string AgenciaDigito = "035-000";
        public const string Conta = "036-000";
        public const string ContaDigito = "037-000";
        public const string NumeroCheque = "038-000";
        public const string NumeroChequeDigito = "039-000";
        public const string BandeiraCartao = "040-000";
        /// <summary>
        /// DddCliente and TelefoneCliente share prefix 150 and differ only in the suffix.
        /// </summary>
        public const string DddCliente = "150-001";
        public const string TelefoneCliente = "150-002";
        public const string NumeroFiscal = "204-001";
        public const string Aniversario = "210-031";
        public const string Filtros = "501-001";
        public const string RetornoMultiplo = "703-001";
        public const string QtdeLinhasViaReduzida = "710-000";
        public const string ViaReduzida = "711-001";
        public const string QtdeLinhasViaCliente = "712-000";
        public const string ViaCliente = "713-001";
        public const string QtdeLinhasViaEstabelecimento = "714-000";
        public const string ViaEstabelecimento = "715-001";
        public const string Footer = "999-999";
        /// <summary>
        /// Carriage return plus line feed; ExtractInfo ends a value at the '\r', so a single value
        /// cannot span lines.
        /// </summary>
        public const string NewLine = "\r\n";
    }
}
