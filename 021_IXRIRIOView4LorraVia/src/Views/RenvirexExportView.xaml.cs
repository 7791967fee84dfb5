using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Resources;
using System.Runtime.InteropServices;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for RenvirexExportView.xaml
    /// </summary>
    [Guid("E220FE75-111D-4F37-B123-7C499E7B0CD8")]
    public partial class RenvirexExportView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenvirexExportView"/> class.
        /// </summary>
        public RenvirexExportView()
        {
            // Builds the controls declared in XAML. Its Guid attribute has the same value as the
            // docked window's GUID constant.
            this.InitializeComponent();
        }
    }
}
