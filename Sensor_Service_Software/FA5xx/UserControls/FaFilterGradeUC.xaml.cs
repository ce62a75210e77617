/*
 * Carries a filter grade view model in a Data dependency property and builds the control from its
 * markup in the constructor.
 */
using Sensor_Service_Software.FA5xx.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Sensor_Service_Software.FA5xx.UserControls
{
    /// <summary>
    /// A user control that shows the filter grade view model.
    /// </summary>
    public partial class FaFilterGradeUC : UserControl
    {
        /// <summary>
        /// Identifies the Data dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(FaFilterGradeVM), typeof(FaFilterGradeUC));

        /// <summary>
        /// Gets or sets the data that is bound to the control.
        /// </summary>
        public FaFilterGradeVM Data
        {
            get { return (FaFilterGradeVM)GetValue(DataProperty); }
            // Stores the value in the dependency property system rather than in a field, so
            // setting it raises the property change that bindings to Data react to.
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaFilterGradeUC"/> class.
        /// </summary>
        public FaFilterGradeUC()
        {
            InitializeComponent();
        }
    }
}
