/*
 * The program's application class: holds the Messenger through which its view models and views
 * tell each other of events by name. It is kept apart from WPF's Application, so that the view
 * models that use the Messenger run without a window. The window it starts comes with the start.
 */
using System;
using MvvmFoundation.Wpf;

namespace Sensor_Service_Software
{
    public partial class App
    {
        public static readonly Messenger Messenger = new Messenger();

        [STAThread]
        public static void Main()
        {
        }
    }
}
