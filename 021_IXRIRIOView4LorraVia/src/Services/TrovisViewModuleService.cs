/*
 * Wraps the host application's database and remote control for the export process. The remote
 * control, current module version and module key are read once from the database at construction.
 * The dispatcher of the constructing thread is kept so that host calls can run on it. Two settings
 * are swapped and put back in pairs: ActivateAutomatedMessageBoxProvider saves the current
 * provider for DeactivateAutomatedMessageBoxProvider to restore, and ChangeUserLevel saves the
 * first previous level for RestoreUserLevel.
 */
namespace IXRIRIO.View4.LorraVia.Services
{
	using System;
	using System.Windows.Threading;
	using IXRIRIO.CoreObjects;
	using IXRIRIO.TV4Interfaces;
	using IXRIRIO.View4.LorraVia.Model;
	using IXRIRIO.View4.LorraVia.Resources;

	public class TrovisViewModuleService : ITrovisViewModuleService
	{
		#region Constructor and Destructor

		public TrovisViewModuleService(IBaseDatabase a_baseDatabase, bool a_isModuleChangeActive)
		{
			// Additional values are cast directly, so a value of another type throws
			// InvalidCastException here.
			m_applicationRemoteControl = (IApplicationRemoteControl)a_baseDatabase.getAdditionalValue("ApplicationRemoteControl");
			m_currentModuleVersion = a_baseDatabase.versionTable.currentVersionNr;
			CurrentModuleKey = (string)a_baseDatabase.getAdditionalValue("ModuleKey");

			Database = a_baseDatabase;

			IsModuleChangeActive = a_isModuleChangeActive;
		}
		#endregion


		#region Public Properties

		public Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;
		#endregion


		#region Public Methods

		public void ActivateAutomatedMessageBoxProvider()
		{
			// Saves whatever provider is installed at this call, then installs a new automated
			// provider under the same key.
			m_messageBoxProvider = (IMessageBoxProvider)Database.getAdditionalValue(MESSAGE_BOX_PROVIDER_KEY_WORD);
			var automatedMessageBoxProvider = new AutomatedMessageBoxProvider();
			Database.setAdditionalValue(MESSAGE_BOX_PROVIDER_KEY_WORD, automatedMessageBoxProvider);
		}

		public void ChangeUserLevel(int a_userLevelNumber)
		{
			InvokeInDispatcherThread(() =>
			{
				if (m_lastUserLevel == -1)
				{
					// just save the user level once so that the original value can be restored after exports.
					m_lastUserLevel = Database.userLevel;
				}
				Database.userLevel = a_userLevelNumber;
			});
		}

		public string CurrentModuleKey { get; }

		public IBaseDatabase Database { get; }

		public void DeactivateAutomatedMessageBoxProvider()
		{
			Database.setAdditionalValue(MESSAGE_BOX_PROVIDER_KEY_WORD, m_messageBoxProvider);
		}

		/// <summary>
		/// Runs the action synchronously either way: directly on the dispatcher thread, and through
		/// a blocking Invoke from any other thread.
		/// </summary>
		public void InvokeInDispatcherThread(Action a_invokeAction)
		{
			if (!Dispatcher.CheckAccess())
			{
				// Send is the priority Invoke(Action) uses; this overload also exists in Mono's WindowsBase.
				Dispatcher.Invoke(DispatcherPriority.Send, a_invokeAction);
			}
			else
			{
				a_invokeAction.Invoke();
			}
		}

		/// <summary>
		/// Shows the node in the host's tree and selects it.
		/// </summary>
		public void GoToTreeNode(IBaseTreeNode a_treeNode)
		{
			InvokeInDispatcherThread(() =>
			{
				m_applicationRemoteControl.ensureVisibilityOfTreeNode(a_treeNode);
				m_applicationRemoteControl.focusTreeNode(a_treeNode);
			});
		}

		public bool IsModuleChangeActive { get; internal set; }

		public bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion)
		{
			// Key and version must both match exactly; the key comparison is case-sensitive.
			if (a_trovisViewModuleKey != CurrentModuleKey || a_trovisViewModuleVersion != m_currentModuleVersion)
			{
				return false;
			}
			return true;
		}
		public bool IsVersionSupported(int a_version)
		{
			// Scans the host's version table by index.
			int nrOfAllAvailableVersions = Database.versionTable.getVersionCount();
			for (int i = 0; i < nrOfAllAvailableVersions; i++)
			{
				if (Database.versionTable.getVersionNr(i) == a_version)
				{
					return true;
				}
			}
			return false;
		}

		public void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null)
		{
			if (IsModuleChangeActive)
			{
				throw new InvalidOperationException("The automatic module change is already active! Therefore another module change is forbidden!");
			}
			// An omitted argument string is passed as a one-element array holding null.
			m_applicationRemoteControl.newFile(a_trovisViewModuleKey, a_trovisViewModuleVersion, new[] { a_commandLineArgumentsString });

			// workaround to close the application after a new module was opened
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		public void LoadDefaultDataSet()
		{
			m_applicationRemoteControl.loadDefaults();
		}

		public void RestoreUserLevel()
		{
			// Does nothing unless ChangeUserLevel ran before. The saved level is kept, so repeated
			// restores use the same value.
			if (m_lastUserLevel != -1)
			{
				ChangeUserLevel(m_lastUserLevel);
			}
		}

		public string LocalFilesPath => m_applicationRemoteControl.localFilesPath;

		public void SaveDataSet(string a_directoryPath)
		{
			string saveFilePath = a_directoryPath;
			// A path with no extension counts as a folder: it is created if needed and the host's
			// current file name is appended, so "out\run" becomes "out\run\<fileName>". A folder
			// name containing a dot is taken as a file path.
			if (string.IsNullOrWhiteSpace(System.IO.Path.GetExtension(a_directoryPath)))
			{
				if (!System.IO.Directory.Exists(a_directoryPath))
				{
					System.IO.Directory.CreateDirectory(a_directoryPath);
				}
				saveFilePath = System.IO.Path.Combine(a_directoryPath, m_applicationRemoteControl.fileName);
			}
			
			m_applicationRemoteControl.saveFileAs(saveFilePath, (IBaseDirectoryTreeNode)Database.currentTreeTable.rootNode);
		}

		/// <summary>
		/// Example: a family files folder named "abc" gives "tro_abc".
		/// </summary>
		public string TrovisFamilyFileExtension => "tro_" + new System.IO.DirectoryInfo(m_applicationRemoteControl.localFamilyFilesPath).Name;
		#endregion


		#region Private Members

		private const string MESSAGE_BOX_PROVIDER_KEY_WORD = "MessageBoxProvider";
		private IApplicationRemoteControl m_applicationRemoteControl;
		private int m_currentModuleVersion;
		private int m_lastUserLevel = -1;
		private IMessageBoxProvider m_messageBoxProvider;
		#endregion
	}
}
