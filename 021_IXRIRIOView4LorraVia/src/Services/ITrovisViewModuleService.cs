using System;
using System.Windows.Threading;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Defines a service for loading and interacting with Trovis View modules.
	/// </summary>
	public interface ITrovisViewModuleService
	{
		/// <summary>
		/// Activates the <see cref="TrovisViewModuleService.AutomatedMessageBoxProvider"/> on the current
		/// TrovisView module, which unbinds the module from the TrovisView <see cref="DialogProvider"/>
		/// replaces it by the embedded version which automatically confirms
		/// all message boxes with <see cref="DialogResult.Yes"/>, <see cref="DialogResult.OK"/> etc.
		/// </summary>
		void ActivateAutomatedMessageBoxProvider();

		/// <summary>
		/// Changes the current user level.
		/// </summary>
		/// <param name="a_userLevelNumber"></param>
		void ChangeUserLevel(int a_userLevelNumber);

		/// <summary>
		/// Gets the recently loaded TrovisView module key.
		/// </summary>
		string CurrentModuleKey { get; }

		/// <summary>
		/// Gets the database of the loaded TrovisView module.
		/// </summary>
		IBaseDatabase Database { get; }

		/// <summary>
		/// Deactivates the <see cref="ITrovisViewModuleService.AutomatedMessageBoxProvider"/> on the current
		/// TrovisView module, which unbinds the module from the embedded version and
		/// resets it to the TrovisView <see cref="IDialogProvider"/>.
		/// </summary>
		void DeactivateAutomatedMessageBoxProvider();

		/// <summary>
		/// Gets the <see cref="Dispatcher"/> of the main TrovisView application.
		/// </summary>
		Dispatcher Dispatcher { get; }

		/// <summary>
		/// Changes the current TrovisView user interface state to be show the given <see cref="IBaseTreeNode"/> appropriately.
		/// </summary>
		/// <param name="a_treeNode">The tree node to show.</param>
		void GoToTreeNode(IBaseTreeNode a_treeNode);

		/// <summary>
		/// Executes the given action via dispatcher invoke in the dispatcher thread of the TrovisView main window.
		/// </summary>
		void InvokeInDispatcherThread(Action a_invokeAction);

		/// <summary>
		/// Determines whether the a changing of the current TrovisView module is active.
		/// </summary>
		bool IsModuleChangeActive { get; }

		/// <summary>
		/// Determines, whether the module corresponding to the given key and version is recently active.
		/// </summary>
		/// <param name="a_trovisViewModuleKey">
		/// The TrovisView module key. May be <see langword="null"/> or empty to check for no module.
		/// </param>
		/// <param name="a_trovisViewModuleVersion">
		/// The TrovisView module version. May be &lt;0 to check for no module.
		/// </param>
		/// <returns><see langword="true"/> if correct, otherwise <see langword="false"/>.</returns>
		bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion);

		/// <summary>
		/// Determines whether a module with the specified version is supported.
		/// </summary>
		/// <param name="a_version">
		/// The version. Defined by the specification, use std. values given in <see cref="ReferenceModuleVersions"/>.
		/// </param>
		/// <returns>
		/// <see langword="True"/> if supported, otherwise <see langword="false"/>.
		/// </returns>
		bool IsVersionSupported(int a_version);

		/// <summary>
		/// Loads the default data set of the module.
		/// </summary>
		void LoadDefaultDataSet();

		/// <summary>
		/// Loads the first or the last recently active TrovisView module into the main window.
		/// </summary>
		/// <param name="a_trovisViewModuleKey">
		/// The TrovisView module key. May be <see langword="null"/> or empty to load no module.
		/// </param>
		/// <param name="a_trovisViewModuleVersion">
		/// The TrovisView module version. May be &lt;0 to load no module.
		/// </param>
		/// <param name="a_commandLineArgumentsString">
		/// The command line arguments to pass to the module on load, as given in other start batch files.
		/// </param>
		void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null);

		/// <summary>
		/// Gets the TrovisView local files path.
		/// </summary>
		string LocalFilesPath { get; }

		/// <summary>
		/// Restores the most recent user level.
		/// </summary>
		void RestoreUserLevel();

		/// <summary>
		/// Saves the data of the loaded module to the given directory using the default data set configuration.
		/// </summary>
		/// <param name="a_directoryPath">The directory to save data to.</param>
		void SaveDataSet(string a_directoryPath);

		/// <summary>
		/// Gets the file extension of a loaded Trovis View module.
		/// </summary>
		string TrovisFamilyFileExtension { get; }
	}
}
