/*
 * Wraps a list of Street objects under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataStreet
    {
        public List<Street> Data { get; set; }
    }
}
