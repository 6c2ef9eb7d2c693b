/*
 * Gathers asynchronous delegates into one struct so that a whole set of callable operations can be
 * handed over as a single value. Every member has the same Func<dynamic, Task<dynamic>> shape, so
 * argument and result types are checked only at run time. Whichever code assigns the properties
 * decides what each one does.
 */
using System;
using System.Threading.Tasks;

namespace OnlinePaymentNodeInterop
{
    /// <summary>
    /// An unassigned property stays null, and invoking it throws NullReferenceException. Copying
    /// the struct copies the delegate references, so both copies call the same targets.
    /// </summary>
    public struct InteropStructure
    {
        public Func<dynamic, Task<dynamic>> SetDTEF { get; set; }

        public Func<dynamic, Task<dynamic>> SetSiTEF { get; set; }
        public Func<dynamic, Task<dynamic>> StartDebitCard { get; set; }
        public Func<dynamic, Task<dynamic>> StartCreditCard { get; set; }
        public Func<dynamic, Task<dynamic>> StartPrePaidCharge { get; set; }
        public Func<dynamic, Task<dynamic>> StartVoucherCard { get; set; }
        public Func<dynamic, Task<dynamic>> StartPrivateLabelCard { get; set; }
        public Func<dynamic, Task<dynamic>> StartDigitalWallet { get; set; }
        public Func<dynamic, Task<dynamic>> StartConfirmCurrentOperation { get; set; }
        public Func<dynamic, Task<dynamic>> StartCancelCurrentOperation { get; set; }
        public Func<dynamic, Task<dynamic>> StartCancellingTransaction { get; set; }
        public Func<dynamic, Task<dynamic>> StartUndoConfirmedTransactions { get; set; }
        /// <summary>
        /// Even this check returns a Task&lt;dynamic&gt; that must be awaited, and its result is
        /// read at run time.
        /// </summary>
        public Func<dynamic, Task<dynamic>> IsInitialized { get; set; }
        public Func<dynamic, Task<dynamic>> StartRePrint { get; set; }
        public Func<dynamic, Task<dynamic>> SetMenuOption { get; set; }
        public Func<dynamic, Task<dynamic>> SetDefaultValue { get; set; }
        public Func<dynamic, Task<dynamic>> CancelWaitingOperation { get; set; }

        /// <summary>
        /// Each delegate takes a single dynamic argument, so several inputs have to be packed into
        /// one object.
        /// </summary>
        public Func<dynamic, Task<dynamic>> SearchParametersPbm { get; set; }
        public Func<dynamic, Task<dynamic>> SearchProductsPbm { get; set; }
                
        public Func<dynamic, Task<dynamic>> SaleTransactionPbm { get; set; }
        public Func<dynamic, Task<dynamic>> ConfirmsSalePbm { get; set; }
        public Func<dynamic, Task<dynamic>> PrintSalePbm { get; set; }
        public Func<dynamic, Task<dynamic>> ReprintLastSalePbm { get; set; }
        public Func<dynamic, Task<dynamic>> CancellationTransactionPbmSale { get; set; }

        public Func<dynamic, Task<dynamic>> FinishTefTransactions { get; set; }
        public Func<dynamic, Task<dynamic>> ConfiguraCNPJEstabelecimento { get; set; }

        /// <summary>
        /// A failed operation surfaces its exception when the returned task is awaited, not when
        /// the delegate is invoked.
        /// </summary>
        public Func<dynamic, Task<dynamic>> BuscaCertificado { get; set; }



    }
}
