/*
 * A payment with a decimal amount, an integer Method and an Org text. It nests its account (id,
 * code, email), its payment type (int id and name) and its service, whose Id is a string rather
 * than a number like the other ids.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Платеж реестра или чека
    /// </summary>
    public class PaimentsReestr
    {
        public long Id { get; set; }
        public decimal Amount { get; set; }
        public PaymentAccount Account { get; set; }
        public PaymentType Payment_type { get; set; }
        public PaymentService Service { get; set; }
        public string Org { get; set; }
        public int Method { get; set; }

        public class PaymentAccount
        {
            public long Id { get; set; }
            public string Code { get; set; }
            public string Email { get; set; }
        }

        public class PaymentType
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class PaymentService
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }
    }
}
