/*
 * Payment categories with explicit numeric values 1 through 4.
 */
namespace Expert.Kassa.Types
{
    public enum CashPaidType
    {
        PaidGKU = 1,
        PaidPeni = 2,
        PaidLegalCosts = 3,
        PaidOther = 4,
    }
}
