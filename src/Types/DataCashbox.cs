/*
 * Wraps one Cashbox under Data; null until assigned.
 */
namespace Expert.Kassa.Types
{
    public class DataCashbox
    {
        public Cashbox Data { get; set; }
    }
}
