/*
 * A payment registry row: an int Count, a decimal Sum, a DateTime Date and a Name.
 */
using System;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Реестр платежей
    /// </summary>
    public class ReestrList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public int Count { get; set; }
        public decimal Sum { get; set; }
    }
}
