/*
 * Drives the payment interop end to end through the InteropStructure delegates that Startup.Invoke
 * returns. Each test builds a fresh callback set and starts a TEF session. It then runs jobs such
 * as sales, confirmations, undos, reprints and PBM flows. It checks the CouponResult fields, the
 * events the host received, and the journal and restore points read through SitefTests. Prompt
 * callbacks pop scripted replies from Answers and push them back into the session, so each test
 * must queue exactly the replies its flow asks for.
 */
using OnlinePayment;
using OnlinePaymentNodeInterop;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using static Tests.Host;

namespace Tests
{
    /// <summary>
    /// The payment jobs through Startup.Invoke and the functions it returns, with the callbacks
    /// edge-js hands over; the host answers prompts from a queue, through SetDefaultValue and
    /// SetMenuOption, as the real host does.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// Every callback call, with the args object it received, in arrival order. Both the
        /// callback and Received take a lock on it.
        /// </summary>
        readonly List<(string Name, object Args)> Events = new List<(string, object)>();
        /// <summary>
        /// Scripted replies for requestDataEvent and displayMenuEvent, used front to back. Each
        /// prompt takes one Dequeue, so an unexpected extra prompt throws on the empty queue.
        /// </summary>
        readonly Queue<string> Answers = new Queue<string>();
        /// <summary>
        /// Runs after each callback has been recorded and answered. A test replaces it to act in
        /// the middle of an operation, as the cancel test does.
        /// </summary>
        Action<string> OnEvent = name => { };
        /// <summary>
        /// The callbacks read this field at call time, not a captured value, so after a second
        /// Start they answer through the new session.
        /// </summary>
        InteropStructure Tef;

        /// <summary>
        /// Input for the functions that take no arguments.
        /// </summary>
        static readonly ExpandoObject None = Input();
        /// <summary>
        /// The full SiTef settings that Start uses when it is given none.
        /// </summary>
        static readonly ExpandoObject SiTef = Input(("companyId", "1"), ("posId", "1"), ("serverAddress", "127.0.0.1"), ("pinpadPort", "COM3"), ("cnpjLoja", "12345678000195"));

        public PaymentTests()
        {
            // xUnit builds a new instance for every test. Clearing the restore point here keeps a
            // sale left pending by an earlier test from being settled during this test's Start.
            new OnlinePaymentBase().ClearRestorePoint();
        }

        /// <summary>
        /// Any setup other than SetSiTEF selects SetDTEF. Calling Start a second time in one test
        /// replaces Tef, which is how behaviour in a later session is tested.
        /// </summary>
        async Task<InteropStructure> Start(string setup = "SetSiTEF", ExpandoObject settings = null)
        {
            var callbacks = (IDictionary<string, object>)new ExpandoObject();
            // All twelve host callbacks get the same recorder, and only the two prompt kinds send
            // a reply back.
            foreach (var name in new[] { "collectStatusEvent", "defaultValueEvent", "displayMenuEvent", "displayMessageEvent", "displayErrorEvent", "confirmInformationEvent",
                "requestDataEvent", "waitWindowEvent", "cancelPaymentsOnOrderEvent", "activeServerChangedEvent", "dialupOperatorEvent", "showQrCodeEvent" })
            {
                callbacks[name] = (Func<object, Task<object>>)(args =>
                {
                    lock (Events) Events.Add((name, args));
                    // The reply is handed to the session before the callback returns its already
                    // completed task.
                    if (name == "requestDataEvent") Tef.SetDefaultValue(Input(("value", Answers.Dequeue())));
                    if (name == "displayMenuEvent") Tef.SetMenuOption(Input(("value", Answers.Dequeue())));
                    OnEvent(name);
                    return Task.FromResult<object>(null);
                });
            }
            Tef = (InteropStructure)await new Startup().Invoke(callbacks);
            // SetSiTEF returns true even when a setting is missing, as the first test shows.
            // Failure is therefore read from IsInitialized and displayErrorEvent, not from this
            // value.
            Assert.True((bool)await (setup == "SetSiTEF" ? Tef.SetSiTEF : Tef.SetDTEF)(settings ?? SiTef));
            return Tef;
        }

        /// <summary>
        /// Points the DTEF workingFolder at DirecaoTests.Folder, the same folder the certificate
        /// test reads its file from.
        /// </summary>
        Task<InteropStructure> StartDTEF() => Start("SetDTEF", Input(("companyId", "1"), ("posId", "2"), ("pinpadPort", "COM3"), ("workingFolder", DirecaoTests.Folder)));

        /// <summary>
        /// A flow that prompts fewer times than scripted fails the Assert.Empty below. A flow that
        /// prompts more times fails on Dequeue inside the callback.
        /// </summary>
        async Task<CouponResult> Run(Func<object, Task<object>> job, ExpandoObject input, params string[] answers)
        {
            foreach (var answer in answers)
                Answers.Enqueue(answer);
            var result = (CouponResult)await job(input);
            Assert.Empty(Answers);
            return result;
        }

        /// <summary>
        /// The amount is sent as invariant text, so 12.34m becomes "12.34" under any culture. The
        /// coupon number is the clock's ticks modulo 100000000. Extra pairs are appended after
        /// amount and coupon.
        /// </summary>
        static ExpandoObject Sale(decimal amount, params (string, object)[] more) =>
            Input(new[] { ("amount", (object)amount.ToString(System.Globalization.CultureInfo.InvariantCulture)), ("coupon", (object)(DateTime.Now.Ticks % 100000000)) }.Concat(more).ToArray());

        /// <summary>
        /// Copies the matching args into a new list, so events that arrive later do not change what
        /// a test is checking.
        /// </summary>
        List<object> Received(string name) { lock (Events) return Events.Where(e => e.Name == name).Select(e => e.Args).ToList(); }

        [Fact]
        public async Task SetSiTEF_starts_the_SiTef_provider_or_reports_the_missing_setting()
        {
            // Reached only because Start asserted true. The missing server address below passes
            // Start as well and shows up only as IsInitialized false plus an error that names the
            // server setting.
            await Start();
            Assert.True((bool)await Tef.IsInitialized(None));

            await Start("SetSiTEF", Input(("companyId", "1"), ("posId", "1"), ("serverAddress", ""), ("pinpadPort", "COM3"), ("cnpjLoja", "1")));
            Assert.False((bool)await Tef.IsInitialized(None));
            Assert.Contains(Received("displayErrorEvent"), e => ((DisplayErrorEventArgs)e).Message.Contains("Nome ou IP do servidor do SiTef"));
        }

        [Fact]
        public async Task A_pin_pad_error_leaves_the_provider_not_initialized()
        {
            // Without cnpjLoja and with the pin pad port NENHUM, configuration still succeeds. The
            // failure shows as an error message starting with PErr.
            await Start("SetSiTEF", Input(("companyId", "1"), ("posId", "1"), ("serverAddress", "127.0.0.1"), ("pinpadPort", "NENHUM")));
            Assert.False((bool)await Tef.IsInitialized(None));
            Assert.Contains(Received("displayErrorEvent"), e => ((DisplayErrorEventArgs)e).Message.StartsWith("PErr"));
        }

        [Fact]
        public async Task A_debit_sale_answered_by_the_host_returns_both_receipts_and_its_codes()
        {
            await Start();
            // The three replies answer the prompts in order. The texts of the first two prompts
            // are asserted at the end of the test.
            var coupon = await Run(Tef.StartDebitCard, Sale(12.34m), SitefTests.Card, "1230", "123");
            Assert.Contains("VIA CLIENTE", coupon.CouponFirstPage);
            Assert.Contains("VIA ESTABELECIMENTO", coupon.CouponSecondPage);
            Assert.Matches(@"^1\d{8}$", coupon.ControlCode);
            Assert.Matches(@"^\d{6}$", coupon.AuthorizationCode);
            Assert.Equal("00000001", coupon.SellerNumber);
            Assert.Equal(("00001", "00004", "0100", "SITEF"), (coupon.BrandCode, coupon.NetworkCodeTef, coupon.ModeCode, coupon.TefGateway));
            Assert.Equal("Digite o número do cartão", ((RequestDataEventArgs)Received("requestDataEvent")[0]).Message);
            Assert.Equal("VALIDADE: MM/AA", ((RequestDataEventArgs)Received("requestDataEvent")[1]).Message);
        }

        [Fact]
        public async Task Credit_voucher_and_private_label_sales_take_their_kind_and_installments()
        {
            await Start();
            // The private-label sale takes one extra reply, "4", ahead of the card number, so it
            // answers four prompts where credit and voucher answer three.
            var credit = await Run(Tef.StartCreditCard, Sale(300m, ("typeOperation", "FA"), ("installments", 3)), "5555555555554444", "1230", "123");
            Assert.Equal(("0203", "00002"), (credit.ModeCode, credit.BrandCode));
            var voucher = await Run(Tef.StartVoucherCard, Sale(20m), SitefTests.Card, "1230", "123");
            Assert.Equal("0100", voucher.ModeCode);
            var privateLabel = await Run(Tef.StartPrivateLabelCard, Sale(90m, ("typeOperation", "FL"), ("installments", 2)), "4", SitefTests.Card, "1230", "123");
            Assert.Equal("0202", privateLabel.ModeCode);
        }

        [Fact]
        public async Task A_digital_wallet_sale_shows_the_qr_code_and_returns_the_wallet_fields()
        {
            await Start();
            // The QR callback must fire at least twice, since its first call carries a PIX code
            // and its last call an empty string.
            var coupon = await Run(Tef.StartDigitalWallet, Sale(25m), "1");
            Assert.Contains("PIX", ((ShowQrCodeEventArgs)Received("showQrCodeEvent")[0]).qrCode);
            Assert.Equal("", ((ShowQrCodeEventArgs)Received("showQrCodeEvent").Last()).qrCode);
            Assert.Equal(("PIX", "00001", "2500"), (coupon.NomeCarteiraDigital, coupon.IDCarteiraDigital, coupon.ValorAprovadoComDesctoCarteiraDigital));
        }

        [Fact]
        public async Task CancelWaitingOperation_stops_a_sale_that_waits_for_the_customer()
        {
            await Start();
            // Cancels from inside the collectStatusEvent callback, blocking on Wait. The sale then
            // returns a coupon without a control code instead of throwing.
            OnEvent = name => { if (name == "collectStatusEvent") Tef.CancelWaitingOperation(None).Wait(); };
            var coupon = await Run(Tef.StartDigitalWallet, Sale(25m), "1");
            Assert.Null(coupon.ControlCode);
        }

        [Fact]
        public async Task A_prepaid_recharge_asks_the_host_for_carrier_phone_and_amount()
        {
            await Start();
            // With no input at all, carrier, phone and amount all come from the replies. The
            // amount reply "15" is shown as R$ 15,00 in the single confirmation prompt.
            var coupon = await Run(Tef.StartPrePaidCharge, None, "2", "21987654321", "15");
            Assert.Contains("OPERADORA: Oi", coupon.CouponFirstPage);
            Assert.Contains("CELULAR: 21987654321", coupon.CouponFirstPage);
            Assert.Contains("Confirma a recarga de R$ 15,00", ((ConfirmInfoEventArgs)Received("confirmInformationEvent").Single()).Message);
        }

        [Fact]
        public async Task Sales_confirmed_by_nsu_are_confirmed_and_the_listed_cancellations_undone_when_finished()
        {
            await Start();
            var kept = await Run(Tef.StartDebitCard, Sale(1m), SitefTests.Card, "1230", "123");
            var dropped = await Run(Tef.StartDebitCard, Sale(2m), SitefTests.Card, "1230", "123");
            // nsus is a comma-separated list that may hold empty entries around the code, and
            // cancnsus names the sale to undo. Both outcomes reach the journal once
            // FinishTefTransactions runs, and no restore point remains.
            Assert.True((bool)await Tef.StartConfirmCurrentOperation(Input(("nsus", $",{kept.ControlCode},"), ("cancnsus", dropped.ControlCode))));
            Assert.True((bool)await Tef.FinishTefTransactions(None));
            Assert.Contains($"CONFIRMADA cupom={Nsu(kept)}", SitefTests.Journal);
            Assert.Contains($"DESFEITA cupom={Nsu(dropped)}", SitefTests.Journal);
            Assert.Empty(SitefTests.RestorePoints);
        }

        /// <summary>
        /// "coupon pagamento=N nsu=NSU" of a receipt, as the journal writes it.
        /// </summary>
        static string Nsu(CouponResult coupon)
        {
            // For a receipt holding "CUPOM: 42 ..." and "NSU: 123456", the result is "42
            // pagamento=1 nsu=123456". The NSU is read as the six characters after its label, and
            // the coupon number runs up to the next space.
            var receipt = coupon.CouponFirstPage;
            var nsu = receipt.Substring(receipt.IndexOf("NSU: ") + 5, 6);
            var number = receipt.Substring(receipt.IndexOf("CUPOM: ") + 7).Split(' ')[0];
            return $"{number} pagamento=1 nsu={nsu}";
        }

        [Fact]
        public async Task Pending_sales_are_undone_by_StartCancelCurrentOperation_and_StartUndoConfirmedTransactions()
        {
            await Start();
            var first = await Run(Tef.StartDebitCard, Sale(3m), SitefTests.Card, "1230", "123");
            // The sale is still unconfirmed, so cancelling the current operation undoes it.
            Assert.True((bool)await Tef.StartCancelCurrentOperation(None));
            Assert.Contains($"DESFEITA cupom={Nsu(first)}", SitefTests.Journal);

            var second = await Run(Tef.StartDebitCard, Sale(4m), SitefTests.Card, "1230", "123");
            await Tef.StartConfirmCurrentOperation(Input(("nsus", second.ControlCode)));
            // This sale was confirmed but never finished, and StartUndoConfirmedTransactions
            // undoes it.
            Assert.True((bool)await Tef.StartUndoConfirmedTransactions(None));
            Assert.Contains($"DESFEITA cupom={Nsu(second)}", SitefTests.Journal);
        }

        [Fact]
        public async Task A_sale_left_pending_is_settled_at_the_next_start_and_the_host_is_told()
        {
            await Start();
            var coupon = await Run(Tef.StartDebitCard, Sale(5m), SitefTests.Card, "1230", "123");
            // The second Start finds the unconfirmed sale from the first session. It confirms that
            // sale and reports its NSU through displayErrorEvent.
            await Start();
            Assert.Contains(Received("displayErrorEvent"), e => ((DisplayErrorEventArgs)e).Message.Contains($"NSU: {coupon.ControlCode}"));
            Assert.Contains($"CONFIRMADA cupom={Nsu(coupon)}", SitefTests.Journal);
            Assert.Empty(SitefTests.RestorePoints);
        }

        [Fact]
        public async Task Cancelling_and_reprinting_past_sales_by_their_control_code_are_answered_and_confirmed_by_TEF_itself()
        {
            await Start();
            var sale = await Run(Tef.StartDebitCard, Sale(6m), SitefTests.Card, "1230", "123");
            await Tef.StartConfirmCurrentOperation(Input(("nsus", sale.ControlCode)));
            await Tef.FinishTefTransactions(None);
            // The reprint names the past sale by control code, amount, authorization code, network
            // and today's date. It comes back as the original first page with REIMPRESSAO
            // prepended.
            var reprint = await Run(Tef.StartRePrint, Input(("coupon", 1), ("controlCode", sale.ControlCode), ("amount", "6"), ("authorizationCode", sale.AuthorizationCode),
                ("documentDate", DateTime.Now.ToString("yyyy-MM-dd")), ("networkCodeTef", sale.NetworkCodeTef)));
            Assert.Equal("REIMPRESSAO\n" + sale.CouponFirstPage, reprint.CouponFirstPage);

            var cancel = await Run(Tef.StartCancellingTransaction, Sale(6m, ("controlCode", sale.ControlCode), ("authorizationCode", sale.AuthorizationCode),
                ("documentDate", DateTime.Now.ToString("yyyy-MM-dd")), ("typeOperation", "AV"), ("cancellingType", "DebitCard")));
            Assert.Contains($"NSU ORIGINAL: {Nsu(sale).Split('=').Last()}", cancel.CouponFirstPage);
            Assert.Contains($"CONFIRMADA cupom={Nsu(cancel)}", SitefTests.Journal);
            // These operations settle themselves: no cancellation notice is raised, there are no
            // prompts beyond the three of the original sale, and no menu appears.
            Assert.DoesNotContain(Received("displayErrorEvent"), e => ((DisplayErrorEventArgs)e).IdEvent == (int)OnlinePaymentEvent.SitefCancelation);
            Assert.Empty(SitefTests.RestorePoints);
            Assert.Empty(Received("requestDataEvent").Skip(3));
            Assert.Empty(Received("displayMenuEvent"));
        }

        [Fact]
        public async Task The_host_sends_an_empty_answer_as_00()
        {
            await Start();
            // A third reply of "#00#" still lets the sale complete with a control code.
            var coupon = await Run(Tef.StartDebitCard, Sale(7m), SitefTests.Card, "1230", "#00#");
            Assert.NotNull(coupon.ControlCode);
        }

        [Fact]
        public async Task ConfiguraCNPJEstabelecimento_and_BuscaCertificado_reach_the_SiTef_provider()
        {
            await Start();
            await Tef.ConfiguraCNPJEstabelecimento(Input(("cnpjEstabelecimento", "11222333000181")));
            // The delegate's Target is the TEF object, which exposes the provider that stores the
            // CNPJ.
            Assert.Equal("11222333000181", ((TEF)Tef.ConfiguraCNPJEstabelecimento.Target).OnlinePayment.CnpjLoja);
            var path = Path.GetTempFileName();
            // An unreachable URL makes BuscaCertificado return false. A file URI built from a
            // local file is copied to pathCertificado, which is checked by comparing the two
            // texts.
            Assert.False((bool)await Tef.BuscaCertificado(Input(("url", "http://127.0.0.1:9/cert.pem"), ("pathCertificado", path))));
            var served = Path.Combine(DirecaoTests.Folder, "dposdrv.dat");
            Assert.True((bool)await Tef.BuscaCertificado(Input(("url", new Uri(served).AbsoluteUri), ("pathCertificado", path))));
            Assert.Equal(File.ReadAllText(served), File.ReadAllText(path));
        }

        [Fact]
        public async Task Under_DTEF_a_credit_sale_gets_the_mode_code_TEF_builds_and_a_PBM_sale_runs_to_its_cancellation()
        {
            await StartDTEF();
            Assert.True((bool)await Tef.IsInitialized(None));
            // Under DTEF the credit sale needs no replies. For three FA installments it reports
            // the same mode code as the SiTef credit sale.
            var credit = await Run(Tef.StartCreditCard, Sale(300m, ("typeOperation", "FA"), ("installments", 3)));
            Assert.Equal(("0203", "DTEF"), (credit.ModeCode, credit.TefGateway));

            // The PBM calls chain together. The products found for the coupon and network feed the
            // sale, and the sale's control number then confirms, prints and, in the next session,
            // reprints and cancels it.
            var parameters = (OnlinePayment.Pbm.BrowsePbmParameters)await Tef.SearchParametersPbm(Input(("couponNumber", "701")));
            Assert.Equal("02", parameters.QuantityNetwork);
            var products = (OnlinePayment.Pbm.BrowsePbmProducts)await Tef.SearchProductsPbm(Input(("couponNumber", "701"), ("networkPbm", "00001"), ("authorization", "123456"), ("cardNumber", "")));
            var sale = (OnlinePayment.Pbm.SaleTransactionPbm)await Tef.SaleTransactionPbm(Input(("couponNumber", "701"), ("networkPbm", "00001"), ("medicinesTotalValue", products.MedicinesTotalValue),
                ("authorization", "123456"), ("controlNumber", products.ControlNumber), ("quantityMedicines", products.QuantityMedicines), ("medicines", products.Medicines)));
            Assert.Equal("4890", sale.MedicinesTotalValue);
            Assert.True((bool)await Tef.ConfirmsSalePbm(Input(("controlNumber", sale.ControlNumber))));
            Assert.Equal(sale.PrinterData, await Tef.PrintSalePbm(None));

            // A later session reprints and cancels it.
            await StartDTEF();
            // ReprintLastSalePbm takes the control number under the key controlCode, not
            // controlNumber, and returns the same printer data.
            Assert.Equal(sale.PrinterData, await Tef.ReprintLastSalePbm(Input(("controlCode", sale.ControlNumber))));
            Assert.True((bool)await Tef.CancellationTransactionPbmSale(Input(("controlNumber", sale.ControlNumber), ("reserved", ""))));
        }

        [Fact]
        public void ThreadExtBase_runs_queued_actions_in_order_and_reports_a_failing_one()
        {
            var thread = new ThreadExtBase();
            var done = new List<int>();
            // Each action sleeps before recording its number. Any overlap between actions could
            // leave done out of order, so the 1 to 5 order shows that they ran one after another
            // in queue order.
            var tasks = Enumerable.Range(1, 5).Select(i => (Task<bool>)thread.ExecuteAsync(() => { System.Threading.Thread.Sleep(20); done.Add(i); })).ToList();
            // ExecuteAsync yields true when the action finishes and false when it throws.
            var failing = (Task<bool>)thread.ExecuteAsync(() => throw new InvalidOperationException());
            // Disposing it runs what was queued before.
            thread.Dispose();
            // The tasks are already complete once Dispose returns, so reading Result here does not
            // block.
            Assert.True(tasks.All(t => t.IsCompleted && t.Result));
            Assert.False(failing.Result);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, done);
        }
    }
}
