using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace IXRIRIO.Common.TypeExtensions
{
	/// <summary>
	/// Keeps a window's position and size in the application's configuration file, under the window's GUID:
	/// an appSettings entry "left;top;width;height".
	/// </summary>
	public static class CWindowExtensions
	{
		public static void savePositionAndSizeToAppConfig( this Window a_window, Guid a_windowGuid )
		{
			Configuration config = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.None );
			string strKey = a_windowGuid.ToString();
			config.AppSettings.Settings.Remove( strKey );
			config.AppSettings.Settings.Add( strKey, string.Join( ";", new[] { a_window.Left, a_window.Top, a_window.Width, a_window.Height }.Select( d => d.ToString( "r", CultureInfo.InvariantCulture ) ) ) );
			config.Save( ConfigurationSaveMode.Modified );
			ConfigurationManager.RefreshSection( "appSettings" );
		}

		/// A window without a saved entry keeps its position and size.
		public static void loadPositionAndSizeFromAppConfig( this Window a_window, Guid a_windowGuid )
		{
			string strValue = ConfigurationManager.AppSettings[a_windowGuid.ToString()];
			if( strValue == null )
			{
				return;
			}
			double[] values = strValue.Split( ';' ).Select( s => double.Parse( s, CultureInfo.InvariantCulture ) ).ToArray();
			a_window.Left = values[0];
			a_window.Top = values[1];
			a_window.Width = values[2];
			a_window.Height = values[3];
		}
	}
}
