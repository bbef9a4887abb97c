/*
 * Nests the debt figures in an inner AccountInfo reached through Data; every amount is a decimal
 * and is zero until set.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Задолженности лицевого счета
    /// </summary>
    public class AccountInfoData
    {
        public AccountInfo Data { get; set; }

        public class AccountInfo
        {
            public decimal Balance { get; set; }
            public decimal Penalty { get; set; }
            public decimal Duty_debt { get; set; }
            public decimal Legal_debt { get; set; }
            public decimal Itog { get; set; }
        }
    }
}
