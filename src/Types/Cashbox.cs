/*
 * A cash box with its organisation id, an optional Opened_shift and nested KassaSettings for its
 * register.
 */
namespace Expert.Kassa.Types
{
    /// <summary>
    /// Касса
    /// </summary>
    public class Cashbox
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Org { get; set; }
        public int? Opened_shift { get; set; }
        public KassaSettings Setting { get; set; }
    }
}
