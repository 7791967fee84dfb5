using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The texts of View4's own windows (View4Languages.xml beside View4.exe); its language is the
	/// program's language, which the module chooser sets.
	/// </summary>
	public static class CGUIResourceManager
	{
		public static CWPFLanguageResourceManager resourceManager { get; } = new CWPFLanguageResourceManager("View4Languages.xml");

		public static string language
		{
			get { return resourceManager.getLanguage(); }
		}
	}
}
