/*
 * Posts the payment registries of data.json through PayByReestr and ReversePaidByReestr, cancels
 * them with ReverseCheckByReestr, and refunds a posted check, then reads the outcome back from the
 * server. The checks saved use type 3 for refunds inside a registry and type 2 both for cancels
 * and for refunds of a posted check.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Expert.Kassa.Model;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class RegistryTests : ServerFixture
    {
        // The registries of data.json are dated today and yesterday.
        private readonly CurrentPeriod period = new CurrentPeriod(DateTime.Today.AddDays(-1).ToString(), DateTime.Today.ToString());

        [Fact]
        public void PostingLeavesNoRegistryToPostAndSavesRefundAsType3()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);

            PostRegistries(new CashController(settings), settings, shift, period);

            // Status "0" asks for the registries still to post, and after posting none remain.
            Assert.Empty(MelviNia.GetListReestrs(shift.Id.ToString(), period, "0", token, "gku").Data);
            JArray checks = Checks(shift.Id);
            // Every registry payment leaves at least one check carrying its payment_id, and
            // Distinct folds the several checks of a refund.
            Assert.Equal(new long[] { 1001, 1002, 1003, 2001, 2002, 2003 }, checks.Select(c => (long)c["payment_id"]).Distinct().OrderBy(id => id));
            // A refund's service lines are saved one check each
            JToken[] refund = checks.Where(c => (long)c["payment_id"] == 2002).ToArray();
            Assert.All(refund, c => Assert.Equal(3, (int)c["check_type"]));
            // The refund's lines add up to -300.
            Assert.Equal(-300m, refund.Sum(c => (decimal)c["amount"]));
            Assert.Contains("Замена счетчика = 500.00", Journal(settings));

            // The sum to distribute goes with a point under a culture with a decimal comma too
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under ru-RU, 1200.5 would format as "1200,5", so the assert shows the URL ignores
            // the current culture. The old culture is restored in finally so later tests on this
            // thread keep it.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.EndsWith("/101/?amount=1200.50", Urls.GetPaymentDistributions(101, 1200.5m));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CancelSavesType2AndPaymentsCanBePostedAgain()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);
            PostRegistries(controller, settings, shift, period);
            // Opened_shift holds the open shift's id, the value OpenShift returned, and it is
            // passed as the session of each cancel.
            int newOpenSession = (int)MelviNia.GetOpenCash("1", token).Data.Opened_shift;

            // CashCardViewModel.ReturnListReestrClick, then RegistrateReverseCheck for each payment
            foreach (PaimentsReestr payment in MelviNia.GetPaimentsReestrsForReverse(1, shift.Id, token).Data)
            {
                long fls = long.Parse(Regex.Match(payment.Account.Code, @"\d+").Value);
                // Unlike PostRegistries, only type 4 takes the service name here, and type 3 keeps
                // the payment-type name.
                string typeName = payment.Payment_type.Id == 4 ? payment.Service.Name : payment.Payment_type.Name;
                controller.ReverseCheckByReestr(settings, fls, newOpenSession, period.Start, DateTime.Now.Date, payment.Amount, payment.Id, payment.Account.Email, payment.Payment_type.Id, typeName, payment.Account.Id);
            }

            // Once cancelled, a payment is no longer offered for reversal.
            Assert.Empty(MelviNia.GetPaimentsReestrsForReverse(1, shift.Id, token).Data);
            // The type-2 checks, grouped by payment, sum to the negated posted amounts, in the
            // server's order.
            Assert.Equal(new[] { -1200m, -830m, -120.30m }, Checks(shift.Id).Where(c => (int)c["check_type"] == 2).GroupBy(c => (long)c["payment_id"]).Select(g => g.Sum(c => (decimal)c["amount"])));
            // After the cancel, registry 1 is listed to post again.
            Assert.Equal(new[] { 1 }, MelviNia.GetListReestrs(shift.Id.ToString(), period, "0", token, "gku").Data.Select(r => r.Id));
        }

        [Fact]
        public void RegistryCheckIsRefundedAsType2()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);
            PostRegistries(controller, settings, shift, period);
            JToken posted = Checks(shift.Id).Single(c => (long)c["payment_id"] == 1001);

            Refund(controller, settings, posted);

            JToken refund = Checks(shift.Id).Last;
            Assert.Equal(2, (int)refund["check_type"]);
            // Refunding posted payment 1001 gives a single type-2 check of -1200 linked by
            // return_check, not the type 3 used for refunds inside a registry.
            Assert.Equal(-1200m, (decimal)refund["amount"]);
            Assert.Equal((string)posted["id"], (string)refund["return_check"]);
        }
    }
}
