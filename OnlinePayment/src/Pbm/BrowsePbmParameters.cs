/*
 * Holds the result of a PBM parameter query; the constructor refuses blank coupon, network-count
 * or network-data values before storing them.
 */
using System;
using InteropTools;

namespace OnlinePayment.Pbm
{
    public class BrowsePbmParameters
    {
        public BrowsePbmParameters() { }

        public BrowsePbmParameters(int resultCode, string couponNumber, string quantityNetworks, string networksData, string operatorMessage)
        {
            // Trim runs before the emptiness check, so a value of only spaces is rejected too, and
            // a null argument throws NullReferenceException instead of the ArgumentException.
            if (string.IsNullOrEmpty(couponNumber.Trim()) || string.IsNullOrEmpty(quantityNetworks.Trim()) || string.IsNullOrEmpty(networksData.Trim()))
            {
                throw new ArgumentException("Dados recebidos da função ConsultaParametrosPbm estão em um formato inválido.");

            }
            ResultCode = resultCode;
            CouponNumber = couponNumber;
            QuantityNetwork = quantityNetworks.NumbersOnly();
            OperatorMessage = operatorMessage.Trim();
            NetworksData = networksData;
        }
        public int ResultCode { get; set; }
        public string CouponNumber { get; private set; }
        public string QuantityNetwork { get; private set; }
        public string NetworksData { get; private set; }
        public string OperatorMessage { get; set; }
    }
}
