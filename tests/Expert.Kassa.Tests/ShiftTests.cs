/*
 * Tests shift listing by month, shift numbering from the register, lookup of the open shift
 * through its cashbox, and the X and Z reports written to the register journal.
 */
using System;
using System.Linq;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class ShiftTests : ServerFixture
    {
        [Fact]
        public void ShiftOpenedTodayIsListedInCurrentMonthOnly()
        {
            CashList shift = OpenShift(1, out _);

            Assert.Contains(shift.Id, MelviNia.GetCashList(token, Month(DateTime.Today)).Data.Select(s => s.Id));
            // The previous month's period does not include a shift opened today.
            Assert.DoesNotContain(shift.Id, MelviNia.GetCashList(token, Month(DateTime.Today.AddMonths(-1))).Data.Select(s => s.Id));
        }

        [Fact]
        public void ShiftIsNumberedAfterRegistersLastAndOnlyOneOpensWhereRegisterAnswers()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);

            Assert.Equal(1, shift.Shift);
            // A second shift cannot open while shift 1 is open.
            Assert.Null(MelviNia.CreateCash(1, 2, token));
            Assert.Equal("В кассе уже открыта смена.", MelviNia.Error.Error_list[0]);
            // With port 0 the register does not answer, and GetSessionNo gives 0.
            settings.Port_number = 0;
            Assert.Equal(0, new CashController(settings).GetSessionNo(settings));
        }

        [Fact]
        public void OpenShiftIsFoundThroughItsCashBox()
        {
            CashList shift = OpenShift(2, out _);

            Assert.Equal(shift.Id, MelviNia.GetOpenCash("2", token).Data.Opened_shift);
            Assert.Null(MelviNia.GetOpenCash("1", token).Data.Opened_shift);
        }

        [Fact]
        public void XReportCountsShiftChecksAndSums()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);
            Sell(controller, settings, shift, MelviNia.GetListAccounts(token, "1", code: "1000101").Data[0]);

            controller.PrintSession(settings);

            // After one sale of 1470.30 the X report ends with these four lines. Carriage returns
            // are stripped so the text matches whatever line ending the journal uses.
            Assert.EndsWith("X-ОТЧЕТ, смена 1\nЧеков: 1\nПриход: 1470.30\nВозврат прихода: 0.00\n", Journal(settings).Replace("\r", ""));
        }

        [Fact]
        public void CloseShiftPrintsZReportAndFinishesShift()
        {
            CashList shift = OpenShift(1, out KassaSettings settings);
            CashController controller = new CashController(settings);

            Assert.True(controller.CloseSession(settings));
            // The register prints the Z report first, and then the server closes the shift and
            // sets its finish date.
            CashList closed = MelviNia.CloseCash(shift.Id, token);

            Assert.Contains("Z-ОТЧЕТ, смена 1", Journal(settings));
            // The register now counts the next shift as 2.
            Assert.Equal(2, controller.GetSessionNo(settings));
            Assert.NotNull(closed.Finish_date);
            Assert.Null(MelviNia.GetOpenCash("1", token).Data.Opened_shift);
        }
    }
}
