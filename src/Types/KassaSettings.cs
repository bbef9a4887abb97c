/*
 * Register settings of one cash box, which InitCashUtil copies field by field into KKMDevice; the
 * three booleans become 0 or 1 there, and Type_kkm instead selects the CashUtil that is
 * constructed.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Настройки ККМ кассы
    /// </summary>
    public class KassaSettings
    {
        public int Cashbox { get; set; }
        public string Type_kkm { get; set; }
        public string Model_kkm { get; set; }
        public string Serial_number { get; set; }
        public int Port_speed { get; set; }
        public int Port_number { get; set; }
        public int Delay_save_payment { get; set; }
        public int Delay_get_check { get; set; }
        public int Check_size_string { get; set; }
        public bool Print_org_name { get; set; }
        public bool Print_check { get; set; }
        public bool Driver_atol_gt_10 { get; set; }
        public string Email_for_check { get; set; }
    }
}
