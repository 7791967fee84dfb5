// Stand-in for WPF's PresentationCore under Mono, for the test run only (see PresentationFramework/Shells.cs).
namespace System.Windows.Media
{
	public class ImageSource { }
	public class DrawingContext { }
}
