/*
 * Builds the option-code string that Sitef sends to restrict which transaction codes are offered,
 * and checks that the SiTef connection settings are filled in and unchanged before a session
 * starts. LoadRestrictions fills a table of numeric codes with true or false. It works from the
 * requested operation type, whether a pin pad is connected, whether typed card entry is allowed,
 * the installment settings, and the bracketed codes in PaymentTypesRestrictions. It then joins the
 * true codes into a semicolon-terminated list. VerifySiTefParameters reports problems through
 * LastError and OnDisplayError and returns false, so callers can stop before going further.
 */
using System;
using System.Collections.Generic;

namespace OnlinePayment
{
	public partial class Sitef : OnlinePaymentBase
	{
        /// <summary>
        /// Returns the codes whose rule evaluates to true, as "code;" pairs in the dictionary's
        /// enumeration order. A code is listed when the current context rules it out. A bracketed
        /// code such as "[53]" found anywhere in PaymentTypesRestrictions keeps that code out of
        /// the list, unless a forcing condition joined by || (like validationOfCardsTyped) already
        /// made it true. Codes never added to the table, such as 59 or 65 to 69, can never appear.
        /// </summary>
        private string LoadRestrictions(OnlinePaymentType operationType)
        {
            // Keys must stay unique, because Dictionary.Add throws ArgumentException on a
            // duplicate key. Adding a code that is already present breaks the whole method.
            var rules = new Dictionary<string, bool>();
            // At most one of these flags is true, since each compares the same operationType to a
            // different value. Payment acts as the broadest case: nearly every rule below has
            // !isPayment in its optional branch.
            var isPayment = operationType == OnlinePaymentType.Payment;
            var isCards = operationType == OnlinePaymentType.Cards;
            var isCreditCard = operationType == OnlinePaymentType.CreditCard;
            var isDebitCard = operationType == OnlinePaymentType.DebitCard;
            var isCheck = operationType == OnlinePaymentType.Check;
            var isBankPayment = operationType == OnlinePaymentType.BankPayment;
            var isCancel = operationType == OnlinePaymentType.Cancel;
            var isPrePaidCharge = operationType == OnlinePaymentType.PrePaidCharge;
            // True only when there is no pin pad and typed credit entry is off. It then forces the
            // credit-card codes into the list whatever the operation type is. validationOfDebTyped
            // does the same for the debit codes from TypedDebitCard.
            var validationOfCardsTyped = !PinPadConnected && !TypedCreditCard;
            var validationOfDebTyped = !PinPadConnected && !TypedDebitCard;
            // Codes 10 to 14 are listed for any operation except Payment or Check, unless the
            // bracketed code is in PaymentTypesRestrictions. For a Check operation they are never
            // listed.
            rules.Add("10", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[10]") < 0);
            rules.Add("11", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[11]") < 0);
            rules.Add("12", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[12]") < 0);
            rules.Add("13", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[13]") < 0);
            rules.Add("14", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[14]") < 0);
            // Debit group (15 to 21): it is always listed when debit can be neither read by pin
            // pad nor typed. Otherwise it is listed unless the operation is Payment, Cards or
            // DebitCard, or the code is bracketed in PaymentTypesRestrictions.
            rules.Add("15", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[15]") < 0));
            rules.Add("16", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[16]") < 0));
            rules.Add("17", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[17]") < 0));
            rules.Add("18", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[18]") < 0));
            rules.Add("19", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[19]") < 0));
            rules.Add("20", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[20]") < 0));
            rules.Add("21", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[21]") < 0));
            // A constant false, so this code is never written to the result.
            rules.Add("22", false); //Indisponivel
            // Credit group (23 to 25, and 31 to 39 below): this follows the debit pattern but uses
            // validationOfCardsTyped, and CreditCard replaces DebitCard as the exempt operation.
            rules.Add("23", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[23]") < 0));
            rules.Add("24", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[24]") < 0));
            rules.Add("25", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[25]") < 0));
            // These flags decide whether codes 26, 27 and 28 can be offered. A false flag puts its
            // code in the list.
            bool isAvista = false;
            bool isAdmInstallments = false;
            bool isStoreInstallments = false;
            // When both limits are 0, all three options start enabled and are only narrowed by the
            // interest settings below.
            if (CreditCardMinInstallments == 0 && CreditCardMaxInstallments == 0)
            {
                isAvista = true;
                isAdmInstallments = true;
                isStoreInstallments = true;
                // Store installments are switched off when store interest is on with
                // ToAboveAlwaysStore 3, the admin side is not itself at 3 with interest, and the
                // customer cannot choose. Example: StoreInterest=true, Store=3, AdmInterest=false,
                // Choose=false gives isStoreInstallments=false, so code 28 is listed.
                if (!(CredCardAdmInterest && CreditCardToAboveAlwaysAdm == 3) && !CredCardChooseInstallments && CredCardStoreInterest && CreditCardToAboveAlwaysStore == 3)
                    isStoreInstallments = false;
                // Mirror of the previous rule with store and admin swapped. If both sides have
                // interest at mode 3, neither condition holds and both flags stay true.
                if (!(CredCardStoreInterest && CreditCardToAboveAlwaysStore == 3) && !CredCardChooseInstallments && CredCardAdmInterest && CreditCardToAboveAlwaysAdm == 3)
                    isAdmInstallments = false;
            }
            else
            {
                // With explicit limits, the single-payment option exists only when the maximum is
                // exactly 1. Installment options need a maximum above 1.
                isAvista = CreditCardMaxInstallments == 1;
                // && binds tighter than ||, so CredCardChooseInstallments alone is enough.
                // Otherwise the store settings decide the admin flag. Example: max=6,
                // CreditCardInstallmentsInterest=3, StoreInterest=true, Store=2, AdmInterest=false
                // gives 6>3, so the flag is true. With Store=1 instead, 6<=3 fails and the flag is
                // false.
                isAdmInstallments = CreditCardMaxInstallments > 1 && (CredCardChooseInstallments ||
                    !(CredCardAdmInterest && CreditCardToAboveAlwaysAdm == 3) && 
                    CredCardStoreInterest &&
                    (CreditCardToAboveAlwaysStore == 3 ||
                        (CreditCardToAboveAlwaysStore == 1 && CreditCardMaxInstallments <= CreditCardInstallmentsInterest) ||
                        CreditCardToAboveAlwaysStore == 2 && CreditCardMaxInstallments > CreditCardInstallmentsInterest));
                // Mirror of the admin rule: the admin settings decide the store flag. In the same
                // example (AdmInterest=false, Choose=false) the whole branch is false, so code 28
                // would be listed.
                isStoreInstallments = CreditCardMaxInstallments > 1 && (CredCardChooseInstallments ||
                    !(CredCardStoreInterest && CreditCardToAboveAlwaysStore == 3) &&
                    CredCardAdmInterest && 
                    (CreditCardToAboveAlwaysAdm == 3 || 
                        (CreditCardToAboveAlwaysAdm == 1 && CreditCardMaxInstallments <= CreditCardInstallmentsInterest) ||
                        CreditCardToAboveAlwaysAdm == 2 && CreditCardMaxInstallments > CreditCardInstallmentsInterest));
            }
            // Codes 26 to 28 are listed when typed-only credit blocks cards, or when the matching
            // installment flag is false. Otherwise they follow the usual credit pattern.
            rules.Add("26", validationOfCardsTyped || !isAvista || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[26]") < 0));
            rules.Add("27", validationOfCardsTyped || !isAdmInstallments || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[27]") < 0));
            rules.Add("28", validationOfCardsTyped || !isStoreInstallments || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[28]") < 0));
            // Code 29 depends on TypedCreditCard rather than the combined flag. It is listed
            // whenever typed credit is off, even if a pin pad is connected.
            rules.Add("29", !TypedCreditCard || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[29]") < 0));
            // Code 30 is listed whenever no pin pad is connected, even if typed credit entry is
            // allowed.
            rules.Add("30", !PinPadConnected || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[30]") < 0));
            rules.Add("31", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[31]") < 0));
            rules.Add("32", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[32]") < 0));
            rules.Add("33", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[33]") < 0));
            rules.Add("34", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[34]") < 0));
            rules.Add("35", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[35]") < 0));
            rules.Add("36", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[36]") < 0));
            rules.Add("37", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[37]") < 0));
            rules.Add("38", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[38]") < 0));
            rules.Add("39", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && PaymentTypesRestrictions.IndexOf("[39]") < 0));
            // Code 40 is exempt for Cancel operations instead of Check.
            rules.Add("40", !isPayment && !isCancel && PaymentTypesRestrictions.IndexOf("[40]") < 0);
            rules.Add("41", validationOfDebTyped || (!isPayment && !isCards && !isDebitCard && PaymentTypesRestrictions.IndexOf("[41]") < 0));
            // Codes 42 and 43 are the debit counterparts of 29 and 30: they key on TypedDebitCard
            // and PinPadConnected. BankPayment is also exempt here.
            rules.Add("42", !TypedDebitCard || (!isPayment && !isCards && !isDebitCard && !isBankPayment && PaymentTypesRestrictions.IndexOf("[42]") < 0));
            rules.Add("43", !PinPadConnected || (!isPayment && !isCards && !isDebitCard && !isBankPayment && PaymentTypesRestrictions.IndexOf("[43]") < 0));
            // Codes 44 and 45 are forced by the credit typing flag. CreditCard, DebitCard,
            // BankPayment, Cards and Payment operations are all exempt from the default branch.
            rules.Add("44", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && !isDebitCard && !isBankPayment && PaymentTypesRestrictions.IndexOf("[44]") < 0));
            rules.Add("45", validationOfCardsTyped || (!isPayment && !isCards && !isCreditCard && !isDebitCard && !isBankPayment && PaymentTypesRestrictions.IndexOf("[45]") < 0));
            // BankPayment-exempt group. Apart from Payment, only BankPayment operations keep these
            // codes out by default.
            rules.Add("46", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[46]") < 0);
            rules.Add("47", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[47]") < 0);
            rules.Add("48", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[48]") < 0);
            rules.Add("49", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[49]") < 0);
            rules.Add("50", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[50]") < 0);
            rules.Add("51", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[51]") < 0);
            rules.Add("52", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[52]") < 0);
            // Only Payment or a bracketed entry keeps these codes out. Every other operation type
            // lists them.
            rules.Add("53", !isPayment && PaymentTypesRestrictions.IndexOf("[53]") < 0);
            rules.Add("54", !isPayment && PaymentTypesRestrictions.IndexOf("[54]") < 0);
            rules.Add("55", !isPayment && PaymentTypesRestrictions.IndexOf("[55]") < 0);
            rules.Add("56", !isPayment && PaymentTypesRestrictions.IndexOf("[56]") < 0);
            rules.Add("57", !isPayment && PaymentTypesRestrictions.IndexOf("[57]") < 0);
            rules.Add("58", !isPayment && PaymentTypesRestrictions.IndexOf("[58]") < 0);
            // Codes 60 to 64 are exempt for PrePaidCharge operations.
            rules.Add("60", !isPayment && !isPrePaidCharge && PaymentTypesRestrictions.IndexOf("[60]") < 0);
            rules.Add("61", !isPayment && !isPrePaidCharge && PaymentTypesRestrictions.IndexOf("[61]") < 0);
            rules.Add("62", !isPayment && !isPrePaidCharge && PaymentTypesRestrictions.IndexOf("[62]") < 0);
            rules.Add("63", !isPayment && !isPrePaidCharge && PaymentTypesRestrictions.IndexOf("[63]") < 0);
            rules.Add("64", !isPayment && !isPrePaidCharge && PaymentTypesRestrictions.IndexOf("[64]") < 0);
            rules.Add("70", !isPayment && PaymentTypesRestrictions.IndexOf("[70]") < 0);
            rules.Add("71", !isPayment && PaymentTypesRestrictions.IndexOf("[71]") < 0);
            rules.Add("72", !isPayment && PaymentTypesRestrictions.IndexOf("[72]") < 0);
            rules.Add("73", !isPayment && PaymentTypesRestrictions.IndexOf("[73]") < 0);
            rules.Add("74", !isPayment && PaymentTypesRestrictions.IndexOf("[74]") < 0);
            rules.Add("75", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[75]") < 0);
            rules.Add("76", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[76]") < 0);
            rules.Add("77", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[77]") < 0);
            rules.Add("78", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[78]") < 0);
            rules.Add("79", !isPayment && PaymentTypesRestrictions.IndexOf("[79]") < 0);
            rules.Add("80", !isPayment && PaymentTypesRestrictions.IndexOf("[80]") < 0);
            rules.Add("81", !isPayment && PaymentTypesRestrictions.IndexOf("[81]") < 0);
            rules.Add("82", !isPayment && PaymentTypesRestrictions.IndexOf("[82]") < 0);
            rules.Add("83", !isPayment && PaymentTypesRestrictions.IndexOf("[83]") < 0);
            rules.Add("84", !isPayment && PaymentTypesRestrictions.IndexOf("[84]") < 0);
            rules.Add("85", !isPayment && PaymentTypesRestrictions.IndexOf("[85]") < 0);
            rules.Add("86", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[86]") < 0);
            rules.Add("87", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[87]") < 0);
            rules.Add("88", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[88]") < 0);
            rules.Add("89", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[89]") < 0);
            rules.Add("90", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[90]") < 0);
            rules.Add("91", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[91]") < 0);
            rules.Add("92", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[92]") < 0);
            rules.Add("93", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[93]") < 0);
            rules.Add("94", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[94]") < 0);
            rules.Add("95", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[95]") < 0);
            rules.Add("96", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[96]") < 0);
            rules.Add("97", !isPayment && !isBankPayment && PaymentTypesRestrictions.IndexOf("[97]") < 0);
            // Codes 98 and 99 follow the same Check exemption as 10 to 14 and 49.
            rules.Add("98", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[98]") < 0);
            rules.Add("99", !isPayment && !isCheck && PaymentTypesRestrictions.IndexOf("[99]") < 0);
            // From here on almost every code is a constant false, so it is never listed. The
            // exceptions are 3021, 3029, 3045 and 3065.
            rules.Add("3000", false); //Indisponivel
            rules.Add("3001", false); //Indisponivel
            rules.Add("3002", false); //Indisponivel
            rules.Add("3003", false); //Indisponivel
            rules.Add("3004", false); //Indisponivel
            rules.Add("3005", false); //Indisponivel
            rules.Add("3006", false); //Indisponivel
            rules.Add("3007", false); //Indisponivel
            rules.Add("3008", false); //Indisponivel
            rules.Add("3009", false); //Indisponivel
            rules.Add("3010", false); //Indisponivel
            rules.Add("3011", false); //Indisponivel
            rules.Add("3012", false); //Indisponivel
            rules.Add("3013", false); //Indisponivel
            rules.Add("3014", false); //Indisponivel
            rules.Add("3015", false); //Indisponivel
            rules.Add("3016", false); //Indisponivel
            rules.Add("3017", false); //Indisponivel
            rules.Add("3018", false); //Indisponivel
            rules.Add("3019", false); //Indisponivel
            rules.Add("3020", false); //Indisponivel
            // Listed only when there is no pin pad and typed credit is off. The operation type and
            // PaymentTypesRestrictions have no effect.
            rules.Add("3021", validationOfCardsTyped);
            rules.Add("3022", false); //Indisponivel
            rules.Add("3023", false); //Indisponivel
            rules.Add("3024", false); //Indisponivel
            rules.Add("3025", false); //Indisponivel
            rules.Add("3026", false); //Indisponivel
            rules.Add("3027", false); //Indisponivel
            rules.Add("3028", false); //Indisponivel
            rules.Add("3029", validationOfCardsTyped);
            rules.Add("3030", false); //Indisponivel
            rules.Add("3031", false); //Indisponivel
            rules.Add("3032", false); //Indisponivel
            rules.Add("3033", false); //Indisponivel
            rules.Add("3034", false); //Indisponivel
            rules.Add("3035", false); //Indisponivel
            rules.Add("3036", false); //Indisponivel
            rules.Add("3037", false); //Indisponivel
            rules.Add("3038", false); //Indisponivel
            rules.Add("3039", false); //Indisponivel
            rules.Add("3040", false); //Indisponivel
            rules.Add("3041", false); //Indisponivel
            rules.Add("3042", false); //Indisponivel
            rules.Add("3043", false); //Indisponivel
            rules.Add("3044", false); //Indisponivel
            rules.Add("3045", validationOfCardsTyped);
            rules.Add("3046", false); //Indisponivel
            rules.Add("3047", false); //Indisponivel
            rules.Add("3048", false); //Indisponivel
            rules.Add("3049", false); //Indisponivel
            rules.Add("3050", false); //Indisponivel
            rules.Add("3051", false); //Indisponivel
            rules.Add("3052", false); //Indisponivel
            rules.Add("3053", false); //Indisponivel
            rules.Add("3054", false); //Indisponivel
            rules.Add("3055", false); //Indisponivel
            rules.Add("3056", false); //Indisponivel
            rules.Add("3057", false); //Indisponivel
            rules.Add("3058", false); //Indisponivel
            rules.Add("3059", false); //Indisponivel
            rules.Add("3060", false); //Indisponivel
            rules.Add("3061", false); //Indisponivel
            rules.Add("3062", false); //Indisponivel
            rules.Add("3063", false); //Indisponivel
            rules.Add("3064", false); //Indisponivel
            rules.Add("3065", validationOfCardsTyped);
            rules.Add("3066", false); //Indisponivel
            rules.Add("3067", false); //Indisponivel
            rules.Add("3068", false); //Indisponivel
            rules.Add("3069", false); //Indisponivel
            rules.Add("3070", false); //Indisponivel
            rules.Add("3071", false); //Indisponivel
            rules.Add("3072", false); //Indisponivel
            rules.Add("3073", false); //Indisponivel
            rules.Add("3074", false); //Indisponivel
            rules.Add("3075", false); //Indisponivel
            rules.Add("3076", false); //Indisponivel
            rules.Add("3077", false); //Indisponivel
            rules.Add("3078", false); //Indisponivel
            rules.Add("3079", false); //Indisponivel
            rules.Add("3080", false); //Indisponivel
            rules.Add("3081", false); //Indisponivel
            rules.Add("3082", false); //Indisponivel
            rules.Add("3083", false); //Indisponivel
            rules.Add("3084", false); //Indisponivel
            rules.Add("3085", false); //Indisponivel
            rules.Add("3086", false); //Indisponivel
            rules.Add("3087", false); //Indisponivel
            rules.Add("3088", false); //Indisponivel
            rules.Add("3089", false); //Indisponivel
            rules.Add("3090", false); //Indisponivel
            rules.Add("3091", false); //Indisponivel
            rules.Add("3092", false); //Indisponivel
            rules.Add("3093", false); //Indisponivel
            rules.Add("3094", false); //Indisponivel
            rules.Add("3095", false); //Indisponivel
            rules.Add("3096", false); //Indisponivel
            rules.Add("3097", false); //Indisponivel
            rules.Add("3098", false); //Indisponivel
            rules.Add("3099", false); //Indisponivel
            rules.Add("3100", false); //Indisponivel
            rules.Add("3101", false); //Indisponivel
            rules.Add("3102", false); //Indisponivel
            rules.Add("3103", false); //Indisponivel
            rules.Add("3104", false); //Indisponivel
            rules.Add("3105", false); //Indisponivel
            rules.Add("3106", false); //Indisponivel
            rules.Add("3107", false); //Indisponivel
            rules.Add("3108", false); //Indisponivel
            rules.Add("3109", false); //Indisponivel
            rules.Add("3110", false); //Indisponivel
            rules.Add("3111", false); //Indisponivel
            rules.Add("3112", false); //Indisponivel
            rules.Add("3113", false); //Indisponivel
            rules.Add("3114", false); //Indisponivel
            rules.Add("3115", false); //Indisponivel
            rules.Add("3116", false); //Indisponivel
            rules.Add("3117", false); //Indisponivel
            rules.Add("3118", false); //Indisponivel
            rules.Add("3119", false); //Indisponivel
            rules.Add("3120", false); //Indisponivel
            rules.Add("3121", false); //Indisponivel
            rules.Add("3122", false); //Indisponivel
            rules.Add("3123", false); //Indisponivel
            rules.Add("3124", false); //Indisponivel
            rules.Add("3125", false); //Indisponivel
            rules.Add("3126", false); //Indisponivel
            rules.Add("3127", false); //Indisponivel
            rules.Add("3128", false); //Indisponivel
            rules.Add("3129", false); //Indisponivel
            rules.Add("3130", false); //Indisponivel
            rules.Add("3131", false); //Indisponivel
            rules.Add("3132", false); //Indisponivel
            rules.Add("3133", false); //Indisponivel
            rules.Add("3134", false); //Indisponivel
            rules.Add("3135", false); //Indisponivel
            rules.Add("3136", false); //Indisponivel
            rules.Add("3137", false); //Indisponivel
            rules.Add("3138", false); //Indisponivel
            rules.Add("3139", false); //Indisponivel
            rules.Add("3140", false); //Indisponivel
            rules.Add("3141", false); //Indisponivel
            rules.Add("3142", false); //Indisponivel
            rules.Add("3143", false); //Indisponivel
            rules.Add("3144", false); //Indisponivel
            rules.Add("3145", false); //Indisponivel
            rules.Add("3160", false); //Indisponivel
            rules.Add("3161", false); //Indisponivel
            rules.Add("3162", false); //Indisponivel
            rules.Add("3163", false); //Indisponivel
            rules.Add("3164", false); //Indisponivel
            rules.Add("3165", false); //Indisponivel
            rules.Add("3166", false); //Indisponivel
            rules.Add("3167", false); //Indisponivel
            rules.Add("3168", false); //Indisponivel
            rules.Add("3169", false); //Indisponivel
            rules.Add("3170", false); //Indisponivel
            rules.Add("3171", false); //Indisponivel
            rules.Add("3172", false); //Indisponivel
            rules.Add("3173", false); //Indisponivel
            rules.Add("3174", false); //Indisponivel
            rules.Add("3175", false); //Indisponivel
            rules.Add("3176", false); //Indisponivel
            rules.Add("3177", false); //Indisponivel
            rules.Add("3178", false); //Indisponivel
            rules.Add("3179", false); //Indisponivel
            rules.Add("3180", false); //Indisponivel
            rules.Add("3181", false); //Indisponivel
            rules.Add("3182", false); //Indisponivel
            rules.Add("3183", false); //Indisponivel
            rules.Add("3184", false); //Indisponivel
            rules.Add("3185", false); //Indisponivel
            rules.Add("3186", false); //Indisponivel
            rules.Add("3187", false); //Indisponivel
            rules.Add("3188", false); //Indisponivel
            rules.Add("3189", false); //Indisponivel
            rules.Add("3190", false); //Indisponivel
            rules.Add("3191", false); //Indisponivel
            rules.Add("3192", false); //Indisponivel
            rules.Add("3193", false); //Indisponivel
            rules.Add("3194", false); //Indisponivel
            rules.Add("3195", false); //Indisponivel
            rules.Add("3196", false); //Indisponivel
            rules.Add("3197", false); //Indisponivel
            rules.Add("3198", false); //Indisponivel
            rules.Add("3199", false); //Indisponivel
            rules.Add("3200", false); //Indisponivel
            rules.Add("3201", false); //Indisponivel
            rules.Add("3202", false); //Indisponivel
            rules.Add("3203", false); //Indisponivel
            rules.Add("3204", false); //Indisponivel
            rules.Add("3205", false); //Indisponivel
            rules.Add("3206", false); //Indisponivel
            rules.Add("3207", false); //Indisponivel
            rules.Add("3208", false); //Indisponivel
            rules.Add("3209", false); //Indisponivel
            rules.Add("3210", false); //Indisponivel
            rules.Add("3211", false); //Indisponivel
            rules.Add("3212", false); //Indisponivel
            rules.Add("3213", false); //Indisponivel
            rules.Add("3214", false); //Indisponivel
            rules.Add("3215", false); //Indisponivel
            rules.Add("3216", false); //Indisponivel
            rules.Add("3217", false); //Indisponivel
            rules.Add("3218", false); //Indisponivel
            rules.Add("3219", false); //Indisponivel
            rules.Add("3220", false); //Indisponivel
            rules.Add("3221", false); //Indisponivel
            rules.Add("3222", false); //Indisponivel
            rules.Add("3223", false); //Indisponivel
            rules.Add("3224", false); //Indisponivel
            rules.Add("3225", false); //Indisponivel
            rules.Add("3226", false); //Indisponivel
            rules.Add("3227", false); //Indisponivel
            rules.Add("3228", false); //Indisponivel
            rules.Add("3229", false); //Indisponivel
            rules.Add("3230", false); //Indisponivel
            rules.Add("3231", false); //Indisponivel
            rules.Add("3232", false); //Indisponivel
            rules.Add("3262", false); //Indisponivel
            rules.Add("3263", false); //Indisponivel
            rules.Add("3264", false); //Indisponivel
            rules.Add("3267", false); //Indisponivel
            rules.Add("3276", false); //Indisponivel
            rules.Add("3277", false); //Indisponivel
            rules.Add("3278", false); //Indisponivel
            rules.Add("3279", false); //Indisponivel
            rules.Add("3280", false); //Indisponivel
            rules.Add("3281", false); //Indisponivel
            rules.Add("3282", false); //Indisponivel
            rules.Add("3283", false); //Indisponivel
            rules.Add("3284", false); //Indisponivel
            rules.Add("3285", false); //Indisponivel
            rules.Add("3286", false); //Indisponivel
            rules.Add("3287", false); //Indisponivel
            rules.Add("3288", false); //Indisponivel
            rules.Add("3289", false); //Indisponivel
            rules.Add("3296", false); //Indisponivel
            rules.Add("3297", false); //Indisponivel
            rules.Add("3298", false); //Indisponivel
            rules.Add("3299", false); //Indisponivel
            rules.Add("3303", false); //Indisponivel
            rules.Add("3304", false); //Indisponivel
            rules.Add("3305", false); //Indisponivel

            // Example: a Payment operation with a pin pad connected and both typing flags on makes
            // every rule false except possibly 26, 27 or 28. If only isStoreInstallments is false,
            // the result is "28;".
            string restrictions = "";
            foreach (var rule in rules)
            {
                // Each true code is followed by a semicolon, so a non-empty result always ends
                // with ";".
                restrictions += rule.Value ? rule.Key + ";" : "";
            }

            // The result is an empty string when no rule is true, not null.
            return restrictions;
        }

        /// <summary>
        /// Returns true only when all four connection settings are non-empty and, if a startup
        /// snapshot exists, none of the six tracked settings differ from it. Each failure sets
        /// LastError, raises OnDisplayError with a Portuguese message and returns false.
        /// </summary>
        public bool VerifySiTefParameters()
		{
			// Message is built up by appending to it below. The first label is joined onto
			// whatever value the new instance holds.
			DisplayErrorEventArgs args = new DisplayErrorEventArgs();
			args.Title = "Atenção";
			// Company, Terminal, ServerAddress and PinPadPort are all required. Null and empty are
			// treated the same.
			if (string.IsNullOrEmpty(this.Company) || string.IsNullOrEmpty(this.Terminal) || string.IsNullOrEmpty(this.ServerAddress) || string.IsNullOrEmpty(this.PinPadPort))
			{
				// Counts the missing settings so the wording can be singular, partial or total.
				int missing = 0;

				if (string.IsNullOrEmpty(this.Company))
				{
					missing++;
					// Each label gets a leading newline, so the later list shows one setting per
					// line and the single-item case can inspect the first characters.
					args.Message += "\nLoja (Empresa)";
				}
				if (string.IsNullOrEmpty(this.Terminal))
				{
					missing++;
					args.Message += "\nTerminal";
				}
				if (string.IsNullOrEmpty(this.ServerAddress))
				{
					missing++;
					args.Message += "\nNome ou IP do servidor do SiTef";
				}
				if (string.IsNullOrEmpty(this.PinPadPort))
				{
					missing++;
					args.Message += "\nPorta do Pin Pad";
				}

				// With exactly one label, its first three characters pick the article: "\nLo" and
				// "\nPo" give "da", the others "do". Example: only PinPadPort empty gives the
				// message A configuração da "Porta do Pin Pad" para iniciar o TEF não foi feita.
				// Two or three missing give the partial wording, and all four give the total
				// wording, each followed by the list.
				if (missing == 1)
					args.Message = "A configuração " + ((args.Message.Substring(0, 3) == "\nLo" || args.Message.Substring(0, 3) == "\nPo") ? "da " : "do ") + "\"" + args.Message.Replace("\n", "") + "\" para iniciar o TEF não foi feita.\n\n";
				else if (missing < 4)
					args.Message = "Algumas configurações para iniciar o TEF não foram feitas.\n\nConfigurações que faltam:" + args.Message;
				else
					args.Message = "As configurações para iniciar o TEF não foram feitas.\n\nConfigurações que faltam:" + args.Message;

				// LastError keeps the same text shown to the user, so callers can read it after
				// the false return.
				LastError = args.Message;

				// The error is raised before returning, so handlers see it while the check is
				// still in progress.
				OnDisplayError(this, args);

				return false;
			}
			else if (InitialCompany != null)
			{
				// This check runs only once InitialCompany holds a value. Any difference from the
				// snapshot in the four connection settings or either typing flag is reported as
				// needing a restart.
				if (InitialCompany != this.Company || InitialTerminal != this.Terminal || InitialServerAddress != this.ServerAddress || InitialPinPadPort != this.PinPadPort || InitialTypedCreditCard != this.TypedCreditCard || InitialTypedDebitCard != this.TypedDebitCard)
				{
					args.Message = "Configurações foram alteradas.\n\nA aplicação deve ser reiniciada para que elas tenham efeito.";

					LastError = args.Message;

					OnDisplayError(this, args);

					return false;
				}
			}

			// Reached when all required values are present and either no snapshot exists or
			// nothing has changed.
			return true;
		}
	}
}
