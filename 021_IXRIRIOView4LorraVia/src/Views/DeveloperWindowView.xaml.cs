using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Resources;
using System.Runtime.InteropServices;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for DeveloperWindowView.xaml
    /// </summary>
    [Guid("7C1923ED-DAC3-451C-9913-5AA013D44544")]
    public partial class DeveloperWindowView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeveloperWindowView"/> class.
        /// </summary>
        public DeveloperWindowView()
        {
            // Builds the controls declared in XAML. The object initializer in OpenDeveloperWindow
            // sets its properties only after this has run.
            this.InitializeComponent();
        }
    }
}
