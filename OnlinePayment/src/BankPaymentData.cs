/*
 * Holds the data of one bank payment as a plain record of public settable properties, with no
 * logic or checks.
 */
using System;

namespace OnlinePayment
{
    public class BankPaymentData
    {
        /// <summary>
        /// Nullable, like DateAccounting, so a payment may carry no date, and readers must check
        /// HasValue first.
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Amounts are decimal, which keeps base-ten cents exact.
        /// </summary>
        public decimal PayValue { get; set; }

        public decimal OriginalValule { get; set; }

        public decimal IncreaseValue { get; set; }

        public decimal DiscountValue { get; set; }

        public DateTime? DateAccounting { get; set; }
        public string Name { get; set; }
        public int Index { get; set; }
        public string NSUBankPayment { get; set; }
        public int DoumentType { get; set; }
        public string CheckData { get; set; }

        public string NSUPayment { get; set; }
        public string NSUOriginal { get; set; }
        public string NSUBankPaymentOriginal { get; set; }
        public decimal BenefitValue { get; set; }
        public string FooterCode { get; set; }
        public string Barcode { get; set; }
    }
}
