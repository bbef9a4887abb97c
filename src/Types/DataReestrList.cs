/*
 * Wraps a list of ReestrList registries under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataReestrList
    {
        public List<ReestrList> Data { get; set; }
    }
}
