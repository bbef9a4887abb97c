/*
 * Wraps a list of CashCheck objects under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataCashChecks
    {
        public List<CashCheck> Data { get; set; }
    }
}
