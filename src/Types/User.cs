/*
 * Has no parameterless constructor; the only one sets all four values and holds the CurrentPeriod
 * object by reference rather than copying it.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Пользователь, проводивший чек
    /// </summary>
    public class User
    {
        public string Username { get; set; }
        public int Id { get; set; }
        public string Fio { get; set; }
        public CurrentPeriod Period { get; set; }

        public User(string username, int id, string fio, CurrentPeriod period)
        {
            Username = username;
            Id = id;
            Fio = fio;
            Period = period;
        }
    }
}
