/*
 * Meter bus data of the main window (MainWindowViewDataModel.MBusDat, MBusValueList, SelMBusVal).
 * No part reads or writes their members yet, so they hold none.
 */
namespace SensorData
{
    public class MBusData
    {
    }

    public class BusValue
    {
    }
}
