/*
 * Pairs a long Id with five text fields that stay null until set.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Лицевой счет
    /// </summary>
    public class Accounts
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Org_name { get; set; }
        public string Address { get; set; }
        public string Service_type { get; set; }
        public string Payer { get; set; }
    }
}
