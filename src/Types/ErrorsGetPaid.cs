namespace Expert.Kassa.Types
{
    /// <summary>
    /// Ошибки получения платежей чека
    /// </summary>
    public class ErrorsGetPaid
    {
        public GetPaidError[] Error_list { get; set; }

        public class GetPaidError
        {
            public string Error { get; set; }
        }
    }
}
