/*
 * Wraps a list of Accounts under Data; null until assigned.
 */
using System.Collections.Generic;

namespace Expert.Kassa.Types
{
    public class DataAccounts
    {
        public List<Accounts> Data { get; set; }
    }
}
