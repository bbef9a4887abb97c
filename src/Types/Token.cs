/*
 * After login the dialog saves it through XMLWorker and stores its User under "currentUser".
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Пара токенов пользователя
    /// </summary>
    public class Token
    {
        public int ID { get; set; }
        public string User { get; set; }
        public string Access { get; set; }
        public string Refresh { get; set; }
    }
}
