namespace Expert.Kassa.Types
{
    /// <summary>
    /// Вид услуги: ЖКУ или капремонт
    /// </summary>
    public class ServiceType
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public ServiceType(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
