namespace Expert.Kassa.Types
{
    /// <summary>
    /// Касса со своими настройками ККМ
    /// </summary>
    public class ListKassaSettings
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public KassaSettings Setting { get; set; }
    }
}
