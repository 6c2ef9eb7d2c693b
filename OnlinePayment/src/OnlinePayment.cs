using InteropTools;
using Newtonsoft.Json.Linq;
using OnlinePayment.Pbm;
using System.Timers;

namespace OnlinePayment
{
    /// <summary>
    /// Numeric values are fixed codes and are not in declaration order; changing any of them
    /// changes the code that is used for the operation.
    /// </summary>
    public enum OnlinePaymentType
    {
        //  Administrativas
        //  Funções administrativas do PinPad
        Payment = 0,//0-Para todas as opções (se necessário)
        Check = 1,//1-Para cheque (se necessário)
        DebitCard = 2,//2-Para débito (se necessário)
        CreditCard = 3,//3-Para crédito (se necessário)
        Cards = 4,//4-Todos os cartões
        BankPayment = 310,//310-Para TEF CDC
        PrePaidCharge = 300,//300-Recarga de cartão pré-pago
        VoucherCard = 315,//315-Vale Alimentação, Vale Refeição, Vale Transporte
        PrivateLabelCard = 320,//320-Private Label
        InvoicePaymentPrivateLabel = 305,//305-Pagamento de faturas de Private Label
        Administration = 110,//110-Chamada da função Administrativa do ShowMenu
        Communication = 111,//111-Comunicação com o Gertec PPC II
        Cancel = 200,//200-Cancelamento de transação de cartão
        DigitalWallet = 122,//122-Carteira Digital
        /// <summary>
        /// Has no code comment, unlike the other members.
        /// </summary>
        CancelDigitalWallet = 123,
    }

    /// <summary>
    /// NONE = 0 is the default of an unset field.
    /// </summary>
    public enum TipoOperacaoCartaoCredito
    {
        NONE = 0,
        AV = 1,//A vista
        FL = 2,//Parcelemento com juros da loja
        FA = 3 // Parcelemento com juros da administradora
    }
    public enum TipoOperacaoCartaoDebito
    {
        NONE = 0,
        AV = 1,      //A vista
        CDC = 2,      //Débito com financiamento
    }

    public enum TEFType
    {
        Dedicated,
        Dialup,
        Direcao,
    }

    public enum AdministrativeOption
    {
        None = 0,
        Cancelling = 1,
        Reprint = 2,
        PrizeRescue = 3,
        SalesSummary = 4
    }

    public enum MessageWindowReturn
    {
        Yes = 0,
        No = 1
    }

    public enum MessageDestination
    {
        Operator = 0,
        Customer = 1,
        Both = 2
    }

    /// <summary>
    /// Keys of OperationData: the CliSiTef field code (TipoCampo) each value came back under. The
    /// codes from 90001 on are no field's: the project writes the first two itself, and the public
    /// interface names no code for the wallet fields after them, so they stay empty.
    /// </summary>
    public static class OperationResult
    {
        public const int ModalityCode = 100;//100-Modalidade de pagamento xxnn
        public const int IDCarteiraDigital = 106;//106-Identificador da carteira digital
        public const int NomeCarteiraDigital = 107;//107-Nome da carteira digital
        public const int BandeiraCarteiraDigital = 108;//108-Bandeira do cartão escolhido na carteira
        public const int ValorAprovadoCarteiraDigital = 109;//109-Valor aprovado
        public const int PrimeiraViaComprovante = 121;//121-Via do cliente
        public const int SegundaViaComprovante = 122;//122-Via do estabelecimento
        public const int Rede = 131;//131-Rede autorizadora
        public const int BandeiraCartao = 132;//132-Bandeira
        public const int NSU = 133;//133-NSU SiTef
        public const int NSUHost = 134;//134-NSU do host autorizador
        public const int CodigoAutorizacao = 135;//135-Código de autorização
        public const int ValorAprovadoComDesctoCarteiraDigital = 148;//148-Valor aprovado com desconto, em centavos
        public const int NumeroTitulo = 90001;
        public const int TipoOperacao = 90002;
        public const int CodAutorizadorCarteiraDigital = 90003;
        public const int CodConvenioCarteiraDigital = 90004;
        public const int ValorProdutoCarteiraDigital = 90005;
        public const int CodPSPCarteiraDigital = 90006;
        public const int RespSolicitanteCarteiraDigital = 90007;
    }

    /// <summary>
    /// Return codes of the CliSiTef functions.
    /// </summary>
    public enum TipoRetornoTEF
    {
        RetornoOk = 0,
        RetornoContinue = 10000
    }

    /// <summary>
    /// Ids the host receives in DisplayErrorEventArgs.IdEvent.
    /// </summary>
    public enum OnlinePaymentEvent
    {
        PendingOperationsFound = 1,//Transações pendentes encontradas, em JSON
        SitefCancelation = 2//Transações pendentes desfeitas
    }
}
