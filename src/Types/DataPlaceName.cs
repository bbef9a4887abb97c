/*
 * Wraps a list of PlaceName objects under Data, initially null.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataPlaceName
    {
        public List<PlaceName> Data { get; set; }
    }
}
