/*
 * Wraps the general-settings XAML in a control whose bindable Data property lets the hosting
 * window pass in its settings view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.UserControls
{
    /// <summary>
    /// Interaction logic for GeneralSettingsUC.xaml
    /// </summary>
    public partial class GeneralSettingsUC : UserControl
    {
        public GeneralSettingsUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so Data stays null until the host sets it, and changes
        /// trigger no callback.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ViewModel.GeneralSettingsVM), typeof(GeneralSettingsUC));
        public ViewModel.GeneralSettingsVM Data
        {
            get { return (ViewModel.GeneralSettingsVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
