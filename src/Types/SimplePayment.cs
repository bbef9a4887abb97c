namespace Expert.Kassa.Types
{
    /// <summary>
    /// Платеж чека, не дошедшего до сервера (таблица SimplePayments локальной БД)
    /// </summary>
    public class SimplePayment
    {
        public int Id { get; set; }
        public int Payments_id { get; set; }
        public int Payment_type { get; set; }
        public decimal Amount { get; set; }
        public int Source { get; set; }
    }
}
