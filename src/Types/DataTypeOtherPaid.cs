/*
 * Wraps a list of TypeOtherPaid under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataTypeOtherPaid
    {
        public List<TypeOtherPaid> Data { get; set; }
    }
}
