/*
 * Creates register settings for cashbox 3 from a KKMDevice, reads them back, updates them, and
 * checks that a second create is refused with the server's message.
 */
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class SettingsTests : ServerFixture
    {
        [Fact]
        public void SettingsAreCreatedReadUpdatedAndCreatedOnlyOnce()
        {
            // SettingsKassaDialog's device
            KKMDevice device = new KKMDevice { ManagerPwd = 30, CashPwd = 30, Model = "АТОЛ 55Ф", SerialNumber = "0005550001", BaudRate = 115200, ComNumber = 5,
                WaitFRBeforeSaving = 200, WaitFRBeforeGetProp = 150, CheckSizeString = 48, OrgNameInCheck = 1, Driver_atol_gt_10 = 1, CheckMode = 0, EmailForCheck = "kassa3@example.org" };

            Assert.NotNull(MelviNia.CreateKassaSettings(device, 3, "АТОЛ", token));
            KassaSettings created = MelviNia.GetKassaSettings(3, token).Data;
            device.ComNumber = 6;
            MelviNia.UpdateKassaSettings(device, 3, "АТОЛ", token);

            // The settings were read before the update, so port 5 shows here. The integer flags
            // arrive as booleans: OrgNameInCheck 1 is true, CheckMode 0 gives Print_check false,
            // and Driver_atol_gt_10 1 is true.
            Assert.Equal(new object[] { 3, "АТОЛ", "АТОЛ 55Ф", "0005550001", 115200, 5, 200, 150, 48, true, false, true, "kassa3@example.org" },
                new object[] { created.Cashbox, created.Type_kkm, created.Model_kkm, created.Serial_number, created.Port_speed, created.Port_number, created.Delay_save_payment,
                    created.Delay_get_check, created.Check_size_string, created.Print_org_name, created.Print_check, created.Driver_atol_gt_10, created.Email_for_check });
            Assert.Equal(6, MelviNia.GetKassaSettings(3, token).Data.Port_number);
            // A create for a cashbox that already has settings returns null.
            Assert.Null(MelviNia.CreateKassaSettings(device, 3, "АТОЛ", token));
            Assert.Equal("Настройки этой кассы уже есть.", MelviNia.Error.Error_list[0]);
        }
    }
}
