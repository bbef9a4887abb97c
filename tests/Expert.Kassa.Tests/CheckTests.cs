/*
 * Checks the sale, refund and register-fault paths of CashController.Pay and PayReverce against
 * the test server, then reads back the saved checks, the account's debts and the register journal.
 * Each sale goes through the fixture's Sell, which pays four lines of 1000 + 20.30 + 300 + 150 =
 * 1470.30 with 1500 tendered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class CheckTests : ServerFixture
    {
        [Fact]
        public void SaleIsPrintedSavedWithItsLinesAndLowersDebts()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            Accounts account = MelviNia.GetListAccounts(token, "1", payer_name: "Петров Петр").Data.Single();

            Sell(new CashController(settings), settings, shift, account);

            JToken check = Checks(shift.Id).Single();
            Assert.Equal(1, (int)check["check_type"]);
            Assert.Equal(1470.30m, (decimal)check["amount"]);
            // The distributed service lines come back as one type-1 payment of 1000, followed by
            // penalty, duty and other kind in the order Sell adds them.
            Assert.Equal(new[] { 1, 2, 3, 4 }, check["payments"].Select(p => (int)p["payment_type"]));
            Assert.Equal(new[] { 1000m, 20.30m, 300m, 150m }, check["payments"].Select(p => (decimal)p["amount"]));
            Assert.Equal(1, (int)check["payments"][2]["source_type"]);
            Assert.Equal(1, (int)check["payments"][3]["source_id"]);
            AccountInfoData.AccountInfo debts = MelviNia.GetDataAccount(token, "101").Data;
            // Before the sale the account owes 4520.50, 120.30 and 300, as the refund test shows.
            // The sale takes off 1000, 20.30 and 300, while the 150 of the other kind touches no
            // debt. Itog is the sum of the four: 3520.50 + 100 + 0 + 1500 = 5120.50.
            Assert.Equal(new[] { 3520.50m, 100m, 0m, 1500m, 5120.50m }, new[] { debts.Balance, debts.Penalty, debts.Duty_debt, debts.Legal_debt, debts.Itog });
            Assert.Contains("КАССОВЫЙ ЧЕК №1 ПРИХОД", Journal(settings));
            Assert.Contains("Платеж по пени (ЛС:1000101) = 20.30", Journal(settings));
            Assert.Contains("ИТОГ = 1470.30", Journal(settings));

            // A controller built without settings prints with those passed to Pay
            Sell(new CashController(), settings, shift, account);
            // The second sale is saved as a second check of the same shift.
            Assert.Equal(2, Checks(shift.Id).Count);
        }

        [Fact]
        public void RefundReturnsSaleAndDebts()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);
            Sell(controller, settings, shift, MelviNia.GetListAccounts(token, "1", code: "1000101").Data[0]);
            JToken sale = Checks(shift.Id).Single();

            Refund(controller, settings, sale);

            // Last picks the refund, which the server lists after the sale.
            JToken refund = Checks(shift.Id).Last;
            Assert.Equal(2, (int)refund["check_type"]);
            Assert.Equal(-1470.30m, (decimal)refund["amount"]);
            // return_check links the refund to the sale's id.
            Assert.Equal((string)sale["id"], (string)refund["return_check"]);
            AccountInfoData.AccountInfo debts = MelviNia.GetDataAccount(token, "101").Data;
            // Every debt the sale lowered is back at its value from before the sale; legal debt
            // was never touched.
            Assert.Equal(new[] { 4520.50m, 120.30m, 300m, 1500m }, new[] { debts.Balance, debts.Penalty, debts.Duty_debt, debts.Legal_debt });
            Assert.Contains("КАССОВЫЙ ЧЕК №2 ВОЗВРАТ ПРИХОДА", Journal(settings));
        }

        [Fact]
        public void RegisterFaultIsRethrownAndNextCheckConnectsAgain()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);
            Accounts account = MelviNia.GetListAccounts(token, "1", code: "1000101").Data[0];
            // Repeat puts the same CashPaid instance in the list twice. The call below, with 10 +
            // 10 = 20 tendered and due, is expected to throw.
            List<CashPaid> twice = Enumerable.Repeat(new CashPaid { TypePaid = 2, TypeName = "Платеж по пени", PaidSum = 10m }, 2).ToList();

            Assert.ThrowsAny<Exception>(() => controller.Pay(settings, account.Id, 1000101, account.Org_name, account.Address, new DataTable(), twice, 0, 20m, 20m, "", 0, shift.Id, DateTime.Now.Date, ""));
            Sell(controller, settings, shift, account);

            // Single proves the failed call saved no check and the following sale saved exactly
            // one. The journal's disconnection entry shows the register connection was dropped
            // after the fault, and the later sale still went through.
            Assert.Single(Checks(shift.Id));
            Assert.Contains("Отключение", Journal(settings));
        }
    }
}
