namespace Expert.Kassa.Types
{
    /// <summary>
    /// Платеж чека в том виде, в котором он уходит на сервер
    /// </summary>
    public class CashPaidShort
    {
        public int payment_type { get; set; }
        public decimal amount { get; set; }
        public int source_id { get; set; }
        public int source_type { get; set; }
    }
}
