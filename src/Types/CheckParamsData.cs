/*
 * Nests the check's decimal amount and its array of PaimentsReestr payments under Data, and the
 * check's shift, known only by a long id, under Shift.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Сумма и платежи чека, смена чека
    /// </summary>
    public class CheckParamsData
    {
        public CheckParams Data { get; set; }
        public CheckShift Shift { get; set; }

        public class CheckParams
        {
            public decimal Amount { get; set; }
            public PaimentsReestr[] Payments { get; set; }
        }

        public class CheckShift
        {
            public long Id { get; set; }
        }
    }
}
