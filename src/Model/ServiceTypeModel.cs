/*
 * Supplies the two fixed service types through Data in this order: code "1" for ЖКУ, then code "2"
 * for Капремонт.
 */
using Expert.Kassa.Types;

namespace Expert.Kassa.Model
{
    class ServiceTypeModel
    {
        ServiceType gku = new ServiceType("1", "ЖКУ");
        ServiceType kr = new ServiceType("2", "Капремонт");

        public ServiceType[] Data { get => data; }
        ServiceType[] data = new ServiceType[2];
        public ServiceTypeModel()
        {
            data[0] = gku;
            data[1] = kr;
        }
    }
}
