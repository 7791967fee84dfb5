/*
 * Holds shared UI resources: the export icon, loaded on first use from a XAML resource dictionary
 * and kept in a static field, and one language manager reading LorraViaLanguages.xml.
 */
namespace IXRIRIO.View4.LorraVia.Resources
{
	using System.Windows;
	using System.Windows.Media;
	using IXRIRIO.CommonWPFControls;

	internal static class LorraViaResources
	{
		#region Static Properties

		internal static ImageSource ExportDataIcon
		{
			get
			{
				// Created on the first read only; later reads reuse the same dictionary.
				if(m_exportDataIconResourceDictionary == null)
				{
					m_exportDataIconResourceDictionary = new ResourceDictionary()
					{
						Source = new System.Uri("pack://application:,,,/LorraVia;component/Resources/ResourceDictionaries/Images/Export_Data_Icon.xaml", System.UriKind.RelativeOrAbsolute)
					};
				}
				return (ImageSource)m_exportDataIconResourceDictionary["Export_Data_Icon"];
			}
		}

		internal static CWPFLanguageResourceManager LanguageManager { get; } = new CWPFLanguageResourceManager("LorraViaLanguages.xml");

		#endregion




		#region Private Members

		private static ResourceDictionary m_exportDataIconResourceDictionary;
		#endregion
	}
}
