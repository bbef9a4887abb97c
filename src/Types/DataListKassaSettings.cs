/*
 * Wraps a list of ListKassaSettings under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataListKassaSettings
    {
        public List<ListKassaSettings> Data { get; set; }
    }
}
