/*
 * Wraps an array, not a list, of PaimentsReestr under Data.
 */
namespace Expert.Kassa.Types
{
    public class DataPaimentsReestr
    {
        public PaimentsReestr[] Data { get; set; }
    }
}
