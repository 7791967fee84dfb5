using System;
using System.Windows;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4
{
	/// <summary>
	/// View4.exe [/db key[:version]] [add-on switches]: chooses the module, starts CProgramm, shows the
	/// main window and drives the kernel's view events from a timer.
	/// </summary>
	public partial class App : Application
	{
		private DispatcherTimer m_fireEventsTimer;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			if (CSettingsManager.languageDefault != null)
			{
				// the language chosen last time
				CGUIResourceManager.resourceManager.setLanguage(CSettingsManager.languageDefault);
				CWPFCommonLanguages.rm.setLanguage(CSettingsManager.languageDefault);
			}
			string strModuleKey;
			int nVersionNr;
			CProgramm.parseCommandLine(e.Args, out strModuleKey, out nVersionNr);
			string strModuleFullKey = CProgramm.getModuleFullKey(strModuleKey);
			if (strModuleFullKey == null || nVersionNr < 0)
			{
				// a module without a version: the chooser offers that module's versions alone
				CChooseModuleDlg dlg = new CChooseModuleDlg { moduleKey = strModuleFullKey == null ? null : strModuleKey };
				if (dlg.ShowDialog() != true)
				{
					Shutdown();
					return;
				}
				strModuleFullKey = dlg.family + "\\" + dlg.moduleKey;
				nVersionNr = dlg.version;
			}

			CProgramm.createDatabase(strModuleFullKey, CGUIResourceManager.language, new CWPFInvokeWrapper(this));
			CProgramm.start(nVersionNr);

			MainWindow = new CMainWindow();
			ShutdownMode = ShutdownMode.OnMainWindowClose;
			MainWindow.Show();
			CProgramm.applicationControlManager.appStarted();
			m_fireEventsTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, CProgramm.applicationControlManager.fireEventsTick, Dispatcher);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			if (m_fireEventsTimer != null)
			{
				m_fireEventsTimer.Stop();
				CProgramm.exit();
			}
			base.OnExit(e);
		}
	}
}
