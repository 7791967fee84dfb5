using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Resources;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System;

namespace IXRIRIO.View4.LorraVia.Views
{
    /// <summary>
    /// Interaction logic for RenvirexExportWindowView.xaml
    /// </summary>
    [Guid("B6466C44-C4E7-4080-92B5-70A78964D071")]
    public partial class RenvirexExportWindowView : Window, System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenvirexExportWindowView" /> class.
        /// </summary>
        public RenvirexExportWindowView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // A new helper on every read, so the handle follows the current native window. It
                // is zero until that native window exists.
                WindowInteropHelper helper = new WindowInteropHelper(this);
                return helper.Handle;
            }
        }
    }
}
