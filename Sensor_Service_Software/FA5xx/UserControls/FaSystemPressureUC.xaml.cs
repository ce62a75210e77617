/*
 * Hosts the system pressure panel and receives its view model through the bindable Data dependency
 * property.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// Interaction logic for FaSystemPressureUC.xaml
    /// </summary>
    public partial class FaSystemPressureUC : UserControl
    {
        public FaSystemPressureUC()
        {
            // Loads the control's XAML markup.
            InitializeComponent();
        }

        public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(FaSystemPressureVM), typeof(FaSystemPressureUC));

        public FaSystemPressureVM Data
        {
            set { SetValue(DataProperty, value); }
            // Returns null until a value is set or bound, because the property was registered
            // without a default.
            get { return (FaSystemPressureVM)GetValue(DataProperty); }
        }
    }
}
