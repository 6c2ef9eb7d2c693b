/*
 * Bridges a payment object to a calling host. The constructor creates one TEF instance, and Invoke
 * attaches the host's callbacks to that instance's events, then returns a structure of delegates
 * bound to the same instance's methods. The host starts operations through those delegates, and
 * the TEF reports back by raising events that run the callbacks. A callback only receives events
 * raised after Invoke has attached it.
 */
using System;
using System.Threading.Tasks;
using OnlinePayment;

namespace OnlinePaymentNodeInterop
{
    public class Startup
    {
        /// <summary>
        /// Every delegate that Invoke returns is bound to the instance held here when Invoke runs.
        /// Replacing the property later leaves earlier structures calling the old instance.
        /// </summary>
        public TEF TEF_Interop { get; set; }
        
        public Startup() 
        {
            TEF_Interop = new TEF();
        }

        /// <summary>
        /// Each call attaches a further set of callbacks without removing earlier ones. Calling it
        /// twice on one Startup runs every callback twice per event.
        /// </summary>
        public async Task<object> Invoke(dynamic input)
        {
            // Each input property is cast to Func<object, Task<object>>, so every callback takes
            // one object and returns a task.
            TEF_Interop.CollectStatusEvent += (Func<object, Task<object>>)(input.collectStatusEvent);
            TEF_Interop.DefaultValueEvent += (Func<object, Task<object>>)(input.defaultValueEvent);
            TEF_Interop.DisplayMenuEvent += (Func<object, Task<object>>)(input.displayMenuEvent);
            TEF_Interop.DisplayMessageEvent += (Func<object, Task<object>>)(input.displayMessageEvent);
            TEF_Interop.DisplayErrorEvent += (Func<object, Task<object>>)(input.displayErrorEvent);
            TEF_Interop.ConfirmInformationEvent += (Func<object, Task<object>>)(input.confirmInformationEvent);
            TEF_Interop.RequestDataEvent += (Func<object, Task<object>>)(input.requestDataEvent);
            TEF_Interop.WaitWindowEvent += (Func<object, Task<object>>)(input.waitWindowEvent);
            TEF_Interop.CancelPaymentsOnOrderEvent += (Func<object, Task<object>>)(input.cancelPaymentsOnOrderEvent);
            TEF_Interop.ActiveServerChangedEvent += (Func<object, Task<object>>)(input.activeServerChangedEvent);
            TEF_Interop.DialupOperatorEvent += (Func<object, Task<object>>)(input.dialupOperatorEvent);
            TEF_Interop.ShowQrCodeEvent += (Func<object, Task<object>>)(input.showQrCodeEvent);

            // Task.FromResult completes at once, so no asynchronous work happens here. Each member
            // is a method group bound to TEF_Interop, so calls made through the structure act on
            // the same instance whose events were wired above.
            return await Task.FromResult(new InteropStructure
                {
                    SetDTEF = TEF_Interop.SetDTEF,
                    SetSiTEF = TEF_Interop.SetSiTEF,
                    StartCreditCard = TEF_Interop.StartCreditCard,
                    StartPrePaidCharge = TEF_Interop.StartPrePaidCharge,
                    StartVoucherCard = TEF_Interop.StartVoucherCard,
                    StartPrivateLabelCard = TEF_Interop.StartPrivateLabelCard,
                    StartDigitalWallet = TEF_Interop.StartDigitalWallet,
                    StartDebitCard = TEF_Interop.StartDebitCard,
                    StartConfirmCurrentOperation = TEF_Interop.StartConfirmCurrentOperation,
                    StartCancelCurrentOperation = TEF_Interop.StartCancelCurrentOperation,
                    StartCancellingTransaction = TEF_Interop.StartCancellingTransaction,
                    StartUndoConfirmedTransactions = TEF_Interop.StartUndoConfirmedTransactions,
                    IsInitialized = TEF_Interop.IsInitialized,
                    StartRePrint = TEF_Interop.StartRePrint,
                    SetMenuOption = TEF_Interop.SetMenuOption,
                    SetDefaultValue = TEF_Interop.SetDefaultValue,
                    CancelWaitingOperation = TEF_Interop.CancelWaitingOperation,
                    SearchParametersPbm = TEF_Interop.SearchParametersPbm,
                    SearchProductsPbm = TEF_Interop.SearchProductsPbm,
                    SaleTransactionPbm = TEF_Interop.SaleTransactionPbm,
                    ConfirmsSalePbm = TEF_Interop.ConfirmsSalePbm,
                    ReprintLastSalePbm = TEF_Interop.ReprintLastSalePbm,
                    PrintSalePbm = TEF_Interop.PrintSalePbm,
                    CancellationTransactionPbmSale = TEF_Interop.CancellationTransactionPbmSale,
                    FinishTefTransactions = TEF_Interop.FinishTefTransactions,
                    ConfiguraCNPJEstabelecimento = TEF_Interop.ConfiguraCNPJEstabelecimento,
                    BuscaCertificado = TEF_Interop.BuscaCertificado
                });
        }
    }
}
