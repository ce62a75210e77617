/*
 * Code-behind for a WPF user control whose only state is a bindable Data dependency property
 * holding an OcThresholdParametersVM.
 */
using System.Windows;
using System.Windows.Controls;
using SensorData;
using Sensor_Service_Software.Oc.ViewModel;

namespace Sensor_Service_Software.Oc.UserControls
{
    /// <summary>
    /// Interaction logic for OcThresholdParametersUC.xaml
    /// </summary>
    public partial class OcThresholdParametersUC : UserControl
    {
        public OcThresholdParametersUC()
        {
            InitializeComponent();
        }

        public OcThresholdParametersVM Data
        {
            get { return (OcThresholdParametersVM)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        /// <summary>
        /// Registered under the name "Data" with a null default and no change callback. The CLR
        /// wrapper above only forwards to GetValue and SetValue, and bindings write the dependency
        /// property directly, so any logic on change belongs in the metadata, not in the wrapper.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataProperty =
            System.Windows.DependencyProperty.Register("Data", typeof(OcThresholdParametersVM), typeof(OcThresholdParametersUC), new System.Windows.PropertyMetadata(null));
}
}
