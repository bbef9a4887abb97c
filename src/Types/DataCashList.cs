/*
 * Wraps one CashList shift under Data; null until assigned.
 */
namespace Expert.Kassa.Types
{
    public class DataCashList
    {
        public CashList Data { get; set; }
    }
}
