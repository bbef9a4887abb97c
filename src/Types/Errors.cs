namespace Expert.Kassa.Types
{
    /// <summary>
    /// Ошибки запроса; один пустой элемент до первого ответа сервера
    /// </summary>
    public class Errors
    {
        public string[] Error_list { get; set; } = new string[1];
    }
}
