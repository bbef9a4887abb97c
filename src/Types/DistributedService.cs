namespace Expert.Kassa.Types
{
    /// <summary>
    /// Часть суммы, распределенная на услугу, и ставка НДС
    /// </summary>
    public class DistributedService
    {
        public string service_name { get; set; }
        public decimal amount { get; set; }
        public decimal wat { get; set; }
    }
}
