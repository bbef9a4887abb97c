/*
 * Holds the register connection and printing parameters that InitCashUtil copies from
 * KassaSettings. OrgNameInCheck, CheckMode and Driver_atol_gt_10 are ints set to 1 or 0 from
 * boolean settings, and both passwords are ints.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Параметры подключения ККМ
    /// </summary>
    public class KKMDevice
    {
        public int CashPwd { get; set; }
        public int ManagerPwd { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public int BaudRate { get; set; }
        public int ComNumber { get; set; }
        public int WaitFRBeforeSaving { get; set; }
        public int WaitFRBeforeGetProp { get; set; }
        public int CheckSizeString { get; set; }
        public int OrgNameInCheck { get; set; }
        public int CheckMode { get; set; }
        public int Driver_atol_gt_10 { get; set; }
        public string EmailForCheck { get; set; }
    }
}
