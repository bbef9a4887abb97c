/*
 * A street as an integer Id and a Name, null until set.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Улица
    /// </summary>
    public class Street
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
