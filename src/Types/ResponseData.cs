/*
 * Wraps a list of DistributedService shares under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class ResponseData
    {
        public List<DistributedService> Data { get; set; }
    }
}
