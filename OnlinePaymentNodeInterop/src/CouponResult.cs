/*
 * Holds the outcome of a payment operation as plain string properties with no logic of its own, so
 * it only carries values from one caller to another.
 */
namespace OnlinePaymentNodeInterop
{
    public struct CouponResult
    {
        /// <summary>
        /// Because this is a struct, a default CouponResult has every property null, not empty.
        /// </summary>
        public string CouponFirstPage { get; set; }
        public string CouponSecondPage { get; set; }
        public string ControlCode { get; set; }
        public string AuthorizationCode { get; set; }
        public string SellerNumber { get; set; }
        public string NetworkCodeTef { get; set; }
        public string TefGateway { get; set; }
        public string BrandCode { get; set; }
        public string ModeCode { get; set; }
        public string ReceiptNumber { get; set; }
        public string AdministratorDocument { get; set; }

        /// <summary>
        /// The CarteiraDigital properties are strings too, including the Valor ones, so any numeric
        /// use needs parsing by the caller.
        /// </summary>
        public string IDCarteiraDigital { get; set; }
        public string NomeCarteiraDigital { get; set; }
        public string BandeiraCarteiraDigital { get; set; }
        public string ValorAprovadoCarteiraDigital { get; set; }
        public string ValorAprovadoComDesctoCarteiraDigital { get; set; }
        public string CodAutorizadorCarteiraDigital { get; set; }
        public string CodConvenioCarteiraDigital { get; set; }
        public string ValorProdutoCarteiraDigital { get; set; }
        public string CodPSPCarteiraDigital { get; set; }
        public string RespSolicitanteCarteiraDigital { get; set; }
    }
}
