using System;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Текущий период: начало и конец, из текста DateTime.ToString()
    /// </summary>
    public class CurrentPeriod
    {
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }

        public CurrentPeriod(string start, string finish)
        {
            Start = DateTime.Parse(start);
            Finish = DateTime.Parse(finish);
        }
    }
}
