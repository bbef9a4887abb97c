/*
 * Wraps a list of CashList shifts under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataCashsList
    {
        public List<CashList> Data { get; set; }
    }
}
