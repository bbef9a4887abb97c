/*
 * A shift with its cash box, number and dates; Finish_date is nullable, Start_date is not.
 */
using System;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Смена кассы
    /// </summary>
    public class CashList
    {
        public int Id { get; set; }
        public Cashbox Cashbox { get; set; }
        public int Shift { get; set; }
        public DateTime Start_date { get; set; }
        public DateTime? Finish_date { get; set; }
    }
}
