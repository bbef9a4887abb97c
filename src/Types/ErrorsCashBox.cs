namespace Expert.Kassa.Types
{
    /// <summary>
    /// Ошибки создания смены и настроек кассы
    /// </summary>
    public class ErrorsCashBox
    {
        public CashBoxErrorList Error_list { get; set; }

        public class CashBoxErrorList
        {
            public string[] Cashbox { get; set; }
        }
    }
}
