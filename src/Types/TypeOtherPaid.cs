namespace Expert.Kassa.Types
{
    /// <summary>
    /// Вид стороннего платежа
    /// </summary>
    public class TypeOtherPaid
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
