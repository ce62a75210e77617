/*
 * Base view model that stores the KmModbus sensor for the derived KM pages.
 */
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software.KM.ViewModel
{
  public class KmBaseVM : ObservableObject
  {
    protected KmModbus _sensor;

    public KmBaseVM(KmModbus sensor)
    {
      _sensor = sensor;
    }
  }
}
