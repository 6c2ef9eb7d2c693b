/*
 * Holds the answer to a PBM product query and reshapes some raw fields as they arrive. The
 * authorization loses its leading zeros, the control number is fixed to six characters, the sight
 * and card values pass through NumbersOnly, and the medicines block is cut to the length that the
 * stated medicine count implies.
 */
using System;
using InteropTools;

namespace OnlinePayment.Pbm
{
    public class BrowsePbmProducts
    {
        /// <summary>
        /// Characters per medicine record in the medicines string; GetMedicines multiplies it by
        /// the medicine count.
        /// </summary>
        private const int sizeOFPartMedicine = 142;
        public BrowsePbmProducts() { }

        public BrowsePbmProducts(int resultCode, string couponNumber, string network, string trail1, string trail2, string typed, string authorization, string crmData, string typeForSale, string medicinesTotalValue,
            string sigthValue, string cardValue, string accreditedCode, string quantityMedicines, string medicines, string reserved, string controlNumber, string operatorMessage)
        {
            ResultCode = resultCode;
            CouponNumber = couponNumber;
            PbmNetwork = network;
            Trail1 = trail1;
            Trail2 = trail2;
            Typed = typed;
            // Leading zeros are dropped: "000123" becomes "123", and an all-zero code becomes
            // empty.
            Authorization = authorization.TrimStart('0');
            CrmData = crmData;
            TypeForSale = typeForSale;
            SigthValue = sigthValue.NumbersOnly();
            CardValue = cardValue.NumbersOnly();
            AccreditedCode = accreditedCode;
            Reserved = reserved;
            // Padding and then taking the first six always gives six characters: "123" becomes
            // "000123", while "12345678" keeps its first six, "123456".
            ControlNumber = controlNumber.NumbersOnly().PadLeft(6, '0').Substring(0, 6);
            // int.Parse throws FormatException when the count is not an integer, so the properties
            // below are never set.
            Medicines = GetMedicines(int.Parse(quantityMedicines), medicines);
            QuantityMedicines = quantityMedicines;
            MedicinesTotalValue = medicinesTotalValue;
            OperatorMessage = operatorMessage;
        }

        private string GetMedicines(int qtdMedicines, string data)
        {
            var size = qtdMedicines * sizeOFPartMedicine;

            // With 2 medicines the expected size is 284; shorter data is returned whole instead of
            // failing, and longer data is cut to 284.
            if (data.Length < size)
                return data;

            return data.Substring(0, size);
        }

        public int ResultCode { get; set; }
        public string CouponNumber { get; private set; }
        public string PbmNetwork { get; private set; }
        public string Trail1 { get; private set; }
        public string Trail2 { get; private set; }
        public string Typed { get; private set; }
        public string Authorization { get; private set; }
        public string CrmData { get; private set; }
        public string TypeForSale { get; private set; }
        public string MedicinesTotalValue { get; private set; }
        public string SigthValue { get; private set; }
        public string CardValue { get; private set; }
        public string AccreditedCode { get; private set; }
        public string QuantityMedicines { get; private set; }
        public string Medicines { get; private set; }
        public string Reserved { get; private set; }
        public string ControlNumber { get; private set; }
        public string OperatorMessage { get; set; }
    }
}
