/*
 * Shows the oil parameter view and, each time it is loaded while enabled, has its view model read
 * the oil parameters from the device. The view model comes through the Data dependency property
 * and must be set before loading, because the Loaded handler uses it without a null check.
 */
namespace Sensor_Service_Software.FO5xx.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for FoOilParameterUC.xaml
    /// </summary>
    public partial class FoOilParameterUC : UserControl
    {
        /// <summary>
        /// Defaults to null, so a parent binding has to supply the view model.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Sensor_Service_Software.FO5xx.ViewModel.FoOilParameterVM), typeof(FoOilParameterUC), new PropertyMetadata(null));
        public FoOilParameterUC()
        {
            InitializeComponent();
        }
        public Sensor_Service_Software.FO5xx.ViewModel.FoOilParameterVM Data
        {
            get { return (Sensor_Service_Software.FO5xx.ViewModel.FoOilParameterVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        /// <summary>
        /// Wired to Loaded in the markup. WPF can raise Loaded again when the control re-enters the
        /// visual tree, so the device read may run more than once.
        /// </summary>
        private void FoOilParameters_Loaded(object sender, RoutedEventArgs e)
        {
            // A disabled control skips the device read entirely.
            if (IsEnabled)
            {
                // Passes the control itself as the command parameter.
                this.Data.GetOilParameterCommand.Execute(this);
            }
        }
    }
}
