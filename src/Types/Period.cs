/*
 * A selectable month whose Sdv and Edv MainView passes on as the start and finish of
 * CurrentPeriod.
 */
using System;
using System.Globalization;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Месяц для выбора периода, даты в виде "yyyy.MM.dd"
    /// </summary>
    public class Period
    {
        public DateTime Sdv { get; set; }
        public DateTime Edv { get; set; }
        public string Name { get; set; }
        public bool CurrentPeriod { get; set; }

        public Period(string sdv, string edv, string name)
        {
            // Any other date shape throws FormatException; CurrentPeriod stays false unless a
            // caller sets it.
            Sdv = DateTime.ParseExact(sdv, "yyyy.MM.dd", CultureInfo.InvariantCulture);
            Edv = DateTime.ParseExact(edv, "yyyy.MM.dd", CultureInfo.InvariantCulture);
            Name = name;
        }
    }
}
