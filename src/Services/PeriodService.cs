/*
 * Provides the list of billing months offered for period choice and marks which one is current.
 * Each PeriodService builds its own fresh list of Period objects in ascending month order, so a
 * flag set on one instance never shows up in another. The constructor reads
 * MainViewControler.CurentPeriod, so that shared value must be set before any PeriodService is
 * created. A later change to it is not reflected in an instance that already exists.
 */
using System.Collections.Generic;
using Expert.Kassa.Types;

namespace Expert.Kassa.Services
{
    /// <summary>
    /// The months are fixed in code, so a month outside this list can never be offered or marked as
    /// current.
    /// </summary>
    public class PeriodService
    {
       /// <summary>
       /// Returns the live list itself rather than a copy, so a caller that adds, removes or flags
       /// entries changes what this instance reports from then on.
       /// </summary>
       public List<Period> Periods { get { return periods; } }

        /// <summary>
        /// Each entry gives the first day, the last day and a year/month label with the Russian
        /// month name, written as dotted year.month.day text. The list holds 79 consecutive months,
        /// each ending on its last calendar day, so the pair spans the whole month inclusive;
        /// February ends on the 29th in leap years and on the 28th otherwise. Keep every start
        /// string in exactly this form, because the constructor finds the current month by equality
        /// with it.
        /// </summary>
        List<Period> periods = new List<Period>{ new Period("2019.06.01", "2019.06.30", "2019/Июнь"),
                                                 new Period("2019.07.01", "2019.07.31", "2019/Июль"),
                                                 new Period("2019.08.01", "2019.08.31", "2019/Август"),
                                                 new Period("2019.09.01", "2019.09.30", "2019/Сентябрь"),
                                                 new Period("2019.10.01", "2019.10.31", "2019/Октябрь"),
                                                 new Period("2019.11.01", "2019.11.30", "2019/Ноябрь"),
                                                 new Period("2019.12.01", "2019.12.31", "2019/Декабрь"),
                                                 new Period("2020.01.01", "2020.01.31", "2020/Январь"),
                                                 new Period("2020.02.01", "2020.02.29", "2020/Февраль"),
                                                 new Period("2020.03.01", "2020.03.31", "2020/Март"),
                                                 new Period("2020.04.01", "2020.04.30", "2020/Апрель"),
                                                 new Period("2020.05.01", "2020.05.31", "2020/Май"),
                                                 new Period("2020.06.01", "2020.06.30", "2020/Июнь"),
                                                 new Period("2020.07.01", "2020.07.31", "2020/Июль"),
                                                 new Period("2020.08.01", "2020.08.31", "2020/Август"),
                                                 new Period("2020.09.01", "2020.09.30", "2020/Сентябрь"),
                                                 new Period("2020.10.01", "2020.10.31", "2020/Октябрь"),
                                                 new Period("2020.11.01", "2020.11.30", "2020/Ноябрь"),
                                                 new Period("2020.12.01", "2020.12.31", "2020/Декабрь"),
                                                 new Period("2021.01.01", "2021.01.31", "2021/Январь"),
                                                 new Period("2021.02.01", "2021.02.28", "2021/Февраль"),
                                                 new Period("2021.03.01", "2021.03.31", "2021/Март"),
                                                 new Period("2021.04.01", "2021.04.30", "2021/Апрель"),
                                                 new Period("2021.05.01", "2021.05.31", "2021/Май"),
                                                 new Period("2021.06.01", "2021.06.30", "2021/Июнь"),
                                                 new Period("2021.07.01", "2021.07.31", "2021/Июль"),
                                                 new Period("2021.08.01", "2021.08.31", "2021/Август"),
                                                 new Period("2021.09.01", "2021.09.30", "2021/Сентябрь"),
                                                 new Period("2021.10.01", "2021.10.31", "2021/Октябрь"),
                                                 new Period("2021.11.01", "2021.11.30", "2021/Ноябрь"),
                                                 new Period("2021.12.01", "2021.12.31", "2021/Декабрь"),
                                                 new Period("2022.01.01", "2022.01.31", "2022/Январь"),
                                                 new Period("2022.02.01", "2022.02.28", "2022/Февраль"),
                                                 new Period("2022.03.01", "2022.03.31", "2022/Март"),
                                                 new Period("2022.04.01", "2022.04.30", "2022/Апрель"),
                                                 new Period("2022.05.01", "2022.05.31", "2022/Май"),
                                                 new Period("2022.06.01", "2022.06.30", "2022/Июнь"),
                                                 new Period("2022.07.01", "2022.07.31", "2022/Июль"),
                                                 new Period("2022.08.01", "2022.08.31", "2022/Август"),
                                                 new Period("2022.09.01", "2022.09.30", "2022/Сентябрь"),
                                                 new Period("2022.10.01", "2022.10.31", "2022/Октябрь"),
                                                 new Period("2022.11.01", "2022.11.30", "2022/Ноябрь"),
                                                 new Period("2022.12.01", "2022.12.31", "2022/Декабрь"),
                                                 new Period("2023.01.01", "2023.01.31", "2023/Январь"),
                                                 new Period("2023.02.01", "2023.02.28", "2023/Февраль"),
                                                 new Period("2023.03.01", "2023.03.31", "2023/Март"),
                                                 new Period("2023.04.01", "2023.04.30", "2023/Апрель"),
                                                 new Period("2023.05.01", "2023.05.31", "2023/Май"),
                                                 new Period("2023.06.01", "2023.06.30", "2023/Июнь"),
                                                 new Period("2023.07.01", "2023.07.31", "2023/Июль"),
                                                 new Period("2023.08.01", "2023.08.31", "2023/Август"),
                                                 new Period("2023.09.01", "2023.09.30", "2023/Сентябрь"),
                                                 new Period("2023.10.01", "2023.10.31", "2023/Октябрь"),
                                                 new Period("2023.11.01", "2023.11.30", "2023/Ноябрь"),
                                                 new Period("2023.12.01", "2023.12.31", "2023/Декабрь"),
                                                 new Period("2024.01.01", "2024.01.31", "2024/Январь"),
                                                 new Period("2024.02.01", "2024.02.29", "2024/Февраль"),
                                                 new Period("2024.03.01", "2024.03.31", "2024/Март"),
                                                 new Period("2024.04.01", "2024.04.30", "2024/Апрель"),
                                                 new Period("2024.05.01", "2024.05.31", "2024/Май"),
                                                 new Period("2024.06.01", "2024.06.30", "2024/Июнь"),
                                                 new Period("2024.07.01", "2024.07.31", "2024/Июль"),
                                                 new Period("2024.08.01", "2024.08.31", "2024/Август"),
                                                 new Period("2024.09.01", "2024.09.30", "2024/Сентябрь"),
                                                 new Period("2024.10.01", "2024.10.31", "2024/Октябрь"),
                                                 new Period("2024.11.01", "2024.11.30", "2024/Ноябрь"),
                                                 new Period("2024.12.01", "2024.12.31", "2024/Декабрь"),
                                                 new Period("2025.01.01", "2025.01.31", "2025/Январь"),
                                                 new Period("2025.02.01", "2025.02.28", "2025/Февраль"),
                                                 new Period("2025.03.01", "2025.03.31", "2025/Март"),
                                                 new Period("2025.04.01", "2025.04.30", "2025/Апрель"),
                                                 new Period("2025.05.01", "2025.05.31", "2025/Май"),
                                                 new Period("2025.06.01", "2025.06.30", "2025/Июнь"),
                                                 new Period("2025.07.01", "2025.07.31", "2025/Июль"),
                                                 new Period("2025.08.01", "2025.08.31", "2025/Август"),
                                                 new Period("2025.09.01", "2025.09.30", "2025/Сентябрь"),
                                                 new Period("2025.10.01", "2025.10.31", "2025/Октябрь"),
                                                 new Period("2025.11.01", "2025.11.30", "2025/Ноябрь"),
                                                 new Period("2025.12.01", "2025.12.31", "2025/Декабрь")  };
        /// <summary>
        /// Marks the entry whose start equals the start of the shared current period. No two
        /// entries share a start, so at most one entry is flagged. If none matches, for example
        /// when the current period lies outside the list, no flag is set here.
        /// </summary>
        public PeriodService()
        {
            // The loop walks the whole list and does not stop at the first match; with distinct
            // starts this only costs a scan of every entry.
            for(int i = 0; i < periods.Count; i++)
            {
                // Dereferences CurentPeriod, so if it is still null this throws a
                // NullReferenceException and the service is not built. The test uses ==, so Start
                // must hold the same value, in the same form, as the entry's first constructor
                // argument.
                if(periods[i].Sdv == MainViewControler.CurentPeriod.Start)
                {
                    // Only ever sets the flag to true and never clears one; every other entry
                    // keeps the state it was created with.
                    periods[i].CurrentPeriod = true;
                }
            }
        }

    }
}
