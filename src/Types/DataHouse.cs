/*
 * Wraps a list of House objects under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataHouse
    {
        public List<House> Data { get; set; }
    }
}
