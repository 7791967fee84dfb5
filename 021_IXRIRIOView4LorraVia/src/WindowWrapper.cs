using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// The <see cref="WindowWrapper"/> class enables the Win32-based IXRIRIO TV4 Message Box
    /// to pop up directly relative to the <see cref="LorraViaWindow"/> instead of relative
    /// to IXRIRIO TV4 itself or in-center of the screen.
    /// <para>
    /// This is only required for newer IXRIRIO TV4 versions which use WPF-based <see cref="Window"/>
    /// instead of Win32-based <see cref="NativeWindow"/>.
    /// </para>
    /// </summary>
    /// <seealso cref="System.Windows.Forms.IWin32Window"/>
    internal class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Gets the native window.
        /// </summary>
        public nint Handle
        {
            // Set once in the constructor and never refreshed.
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowWrapper"/> class
        /// based on the given <paramref name="a_window"/>.
        /// </summary>
        /// <param name="a_window">The a window.</param>
        public WindowWrapper(Window a_window)
        {
            // Captures the handle once. If the window has no native window yet, the handle is zero
            // and stays zero.
            this.Handle = new WindowInteropHelper(a_window).Handle;
        }
    }
}
