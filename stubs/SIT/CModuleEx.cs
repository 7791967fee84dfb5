// Stand-in for the setup tool's module base (the installer host): a module of a setup package,
// with its name, that the installer installs or uninstalls and that may add its own steps after
// each. The real installer copies files and registers components; this one only keeps the
// module's installed state and runs the module's steps, so a module such as 011's CDTM runs.
namespace IXRIRIO.SIT
{
	public class CModuleEx
	{
		protected string m_strName = "";

		public string name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		public bool isInstalled { get; private set; }

		/// <summary>Installs the module, then runs its steps after install.</summary>
		public void install()
		{
			isInstalled = true;
			addInstallStepsAfterInstall();
		}

		/// <summary>Uninstalls the module, then runs its steps after uninstall.</summary>
		public void uninstall()
		{
			isInstalled = false;
			addUninstallStepsAfterUninstall();
		}

		public virtual void addInstallStepsAfterInstall()
		{
		}

		public virtual void addUninstallStepsAfterUninstall()
		{
		}
	}
}
