/*
 * Plain window geometry and state with defaults: top 70, left 580, 700 wide, 990 high, normal
 * state.
 */
using System.Windows;

namespace Sensor_Service_Software.Model
{
  public class WindowSettingsModel
  {
    public double Top { get; set; } = 70;
    public double Left { get; set; } = 580;
    public double Height { get; set; } = 990;
    public double Width { get; set; } = 700;
    public WindowState State { get; set; } = WindowState.Normal;
  }
}
