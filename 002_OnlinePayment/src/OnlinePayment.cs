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
}
