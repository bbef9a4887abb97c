/*
 * Wraps a list of Cashbox objects under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataCashboxes
    {
        public List<Cashbox> Data { get; set; }
    }
}
