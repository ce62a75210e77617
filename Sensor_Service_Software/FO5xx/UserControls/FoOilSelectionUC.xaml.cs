/*
 * Shows the oil selection view and asks its view model to fetch the oil parameters from the device
 * each time it is loaded while enabled. The view model arrives through the Data dependency
 * property, which the Loaded handler reads directly, so Data must be assigned first.
 */
namespace Sensor_Service_Software.FO5xx.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for FoOilSelectionUC.xaml
    /// </summary>
    public partial class FoOilSelectionUC : UserControl
    {
        /// <summary>
        /// Null by default, so nothing is available until a parent binds a view model.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Sensor_Service_Software.FO5xx.ViewModel.FoOilSelectionVM), typeof(FoOilSelectionUC), new PropertyMetadata(null));

        public FoOilSelectionUC()
        {
            InitializeComponent();
        }
        public Sensor_Service_Software.FO5xx.ViewModel.FoOilSelectionVM Data
        {
            get { return (Sensor_Service_Software.FO5xx.ViewModel.FoOilSelectionVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        /// <summary>
        /// Hooked to Loaded in the markup. Loaded can fire again after the control is removed and
        /// re-added, and the fetch then repeats.
        /// </summary>
        private void FoOilSelection_Loaded(object sender, RoutedEventArgs e)
        {
            // No device request is made while the control is disabled.
            if (IsEnabled)
            {
                // Sends the control itself as the command parameter.
                this.Data.GetOilParameterCommand.Execute(this);
            }
        }
    }
}
