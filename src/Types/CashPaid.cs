/*
 * One payment line of a check: an enum type, integer codes, a name, a decimal sum and an integer
 * Vat.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Строка платежа в чеке
    /// </summary>
    public class CashPaid
    {
        public int IdCashPaid { get; set; }
        public CashPaidType Type { get; set; }
        public int TypePaid { get; set; }
        public string TypeName { get; set; }
        public decimal PaidSum { get; set; }
        public int Vat { get; set; }
        public int Source_type { get; set; }
        public int TypeOtherPaid { get; set; }
    }
}
