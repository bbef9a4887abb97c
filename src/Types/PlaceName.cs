namespace Expert.Kassa.Types
{
    /// <summary>
    /// Населенный пункт
    /// </summary>
    public class PlaceName
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
