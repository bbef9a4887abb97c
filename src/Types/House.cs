/*
 * A house as an integer Id and a Name, null until set.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Дом
    /// </summary>
    public class House
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
