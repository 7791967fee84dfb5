/*
 * Dialog window for a point-line graph: setting graph passes it to the legend item control from
 * the XAML, and setting rm translates the window's texts; both properties are write-only.
 */
using System.Windows;
using IXRIRIO.IGfWPF;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Interaction logic for CPointLineGraphPropertiesDlg.xaml
    /// </summary>
    public partial class CPointLineGraphPropertiesDlg : Window
    {
        /// <summary>
        /// Point-line-graph.
        /// </summary>
        public CPointLineGraph graph
        {
            set
            {
                m_ctrlPointLineGraphLegendItem.pointLineGraph = value;
            }
        }

        /// <summary>
        /// Resource manager.
        /// </summary>
        public CWPFLanguageResourceManager rm
        {
            set
            {
                value.translateControl(this);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CPointLineGraphPropertiesDlg()
        {
            InitializeComponent();
            // Takes the icon of the application's main window, so that window must already exist
            // when this dialog is constructed.
            Icon = Application.Current.MainWindow.Icon;
        }
    }
}
