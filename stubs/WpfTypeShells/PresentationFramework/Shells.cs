// Stand-in for WPF's PresentationFramework under Mono, for the test run only: Mono refuses to load a
// class with a field of a WPF type unless an assembly of that name holds the type. These are empty
// declarations of the types such fields and signatures name; nothing here draws or behaves.
namespace System.Windows
{
	public class FrameworkElement { }
	public class Window { }
	public class ResourceDictionary { }
}

namespace System.Windows.Controls
{
	public class ContentControl { }
	public class GridViewColumn { }
	public class UserControl { }
}

namespace System.Windows.Data
{
	public class CollectionViewSource { }
}

namespace System.Windows.Markup
{
	public interface IStyleConnector { }
}
