/*
 * Wraps one KassaSettings object under Data; null until assigned.
 */
namespace Expert.Kassa.Types
{
    public class DataKassaSettings
    {
        public KassaSettings Data { get; set; }
    }
}
