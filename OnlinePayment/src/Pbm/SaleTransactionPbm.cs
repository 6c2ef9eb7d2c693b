/*
 * Holds the result of a PBM sale transaction. The constructor stores most fields as received and
 * normalises the authorization, medicine quantity, control numbers and receipt lines. Unlike
 * BrowsePbmProducts, it keeps the sight value, card value and medicines block exactly as they came
 * in.
 */
using System;
using System.Collections.Generic;
using InteropTools;

namespace OnlinePayment.Pbm
{
    public class SaleTransactionPbm
    {
        public SaleTransactionPbm() { }
        public SaleTransactionPbm(int resultCode, string medicinesTotalValue, string couponNumber, string network,
            string trail1, string trail2, string typed, string authorization, string queryNsu, string crmData, string typeForSale,
            string sigthValue, string cardValue, string accreditedCode, string businessRule, string quantityOfMedicines,
            string medicines, string reserved, string controlNumber, string controlNumberNetwork, string operatorMessage, string[] printerData)
        {
            ResultCode = resultCode;
            MedicinesTotalValue = medicinesTotalValue;
            CouponNumber = couponNumber;
            PbmNetwork = network;
            Trail1 = trail1;
            Trail2 = trail2;
            Typed = typed;
            // Leading zeros are dropped after NumbersOnly: "000456" becomes "456".
            Authorization = authorization.NumbersOnly().TrimStart('0');
            NsuQuery = queryNsu;
            CrmData = crmData;
            TypeOfSale = typeForSale;
            SigthValue = sigthValue;
            CardValue = cardValue;
            AccreditedCode = accreditedCode;
            // A null business rule throws ArgumentNullException, and the constructor does not
            // complete.
            BusinessRule = businessRule ?? throw new ArgumentNullException("businessRule");
            QuantityMedicines = quantityOfMedicines.NumbersOnly();
            Medicines = medicines;
            Reserved = reserved;
            // Always six characters: "42" becomes "000042", and longer input keeps its first six.
            ControlNumber = controlNumber.NumbersOnly().PadLeft(6, '0').Substring(0, 6);
            // Not padded or cut, unlike ControlNumber.
            ControlNumberNetwork = controlNumberNetwork.NumbersOnly();
            OperatorMessage = operatorMessage;
            // A null array leaves PrinterData as the empty list from its initializer; otherwise
            // each line is copied in order.
            if (printerData != null)
            {
                foreach (var print in printerData)
                {
                    PrinterData.Add(print);
                }
            }
        }

        /// <summary>
        /// The initializer runs before the constructor body, so the copy loop can Add to this list;
        /// the setter also lets callers replace the list.
        /// </summary>
        public List<string> PrinterData { get; set; } = new List<string>();

        /// <summary>
        /// ResultCode and OperatorMessage have public setters, while the other fields can be set
        /// only by the constructor.
        /// </summary>
        public int ResultCode { get; set; }
        public string MedicinesTotalValue { get; private set; }
        public string CouponNumber { get; private set; }
        public string PbmNetwork { get; private set; }
        public string Trail1 { get; private set; }
        public string Trail2 { get; private set; }
        public string Typed { get; private set; }
        public string Authorization { get; private set; }
        public string NsuQuery { get; private set; }
        public string CrmData { get; private set; }
        public string TypeOfSale { get; private set; }
        public string SigthValue { get; private set; }
        public string CardValue { get; private set; }
        public string AccreditedCode { get; private set; }
        public string BusinessRule { get; private set; }
        public string QuantityMedicines { get; private set; }
        public string Medicines { get; private set; }
        public string Reserved { get; private set; }
        public string ControlNumber { get; private set; }
        public string ControlNumberNetwork { get; private set; }
        public string OperatorMessage { get; set; }
    }
}
