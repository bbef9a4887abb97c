/*
 * Wraps a single CashCheck under Data; null until assigned.
 */
namespace Expert.Kassa.Types
{
    public class DataCashCheck
    {
        public CashCheck Data { get; set; }
    }
}
