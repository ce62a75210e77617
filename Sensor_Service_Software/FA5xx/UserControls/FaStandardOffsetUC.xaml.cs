/*
 * Hosts the standard offset panel; a parent hands in the view model through the Data dependency
 * property, which keeps it in the WPF property system.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// Interaction logic for FaStandardOffsetUC.xaml
    /// </summary>
    public partial class FaStandardOffsetUC : UserControl
    {
        public FaStandardOffsetUC()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(FaStandardOffsetVM), typeof(FaStandardOffsetUC));

        /// <summary>
        /// Bindings call SetValue directly and skip this wrapper, so logic added to the setter
        /// would not run for bound values.
        /// </summary>
        public FaStandardOffsetVM Data
        {
            set { SetValue(DataProperty, value); }
            get { return (FaStandardOffsetVM)GetValue(DataProperty); }
        }
    }
}
