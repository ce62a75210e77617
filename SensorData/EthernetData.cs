/*
 * Ethernet settings of a sensor. The parts create and hold it but read no member of it yet.
 */
namespace SensorData
{
    public class EthernetData
    {
    }
}
