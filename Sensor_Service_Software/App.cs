/*
 * The program's application class: holds the Messenger through which its view models and views
 * tell each other of events by name, and starts the main window. It is kept apart from WPF's
 * Application, so that the view models that use the Messenger run without a window.
 */
using System;
using System.IO;
using System.Windows;
using MvvmFoundation.Wpf;
using Sensor_Service_Software.ViewModel;

namespace Sensor_Service_Software
{
    public partial class App
    {
        public static readonly Messenger Messenger = new Messenger();

        [STAThread]
        public static void Main()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sensor_Service_Software");
            var viewModel = new MainWindowVM(Path.Combine(AppContext.BaseDirectory, "Branding.json"), Path.Combine(folder, "Settings.xml"));
            new Application().Run(new MainWindow(viewModel, Path.Combine(folder, "WindowSettings.xml")));
            viewModel.SaveSettings();
        }
    }
}
