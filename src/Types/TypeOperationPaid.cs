namespace Expert.Kassa.Types
{
    /// <summary>
    /// Способ оплаты: наличными или картой
    /// </summary>
    public class TypeOperationPaid
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public TypeOperationPaid(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
