using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4ModuleDatabase;

namespace IXRIRIO.Tests.HostModel
{
	/// <summary>
	/// The kernel as View4 starts it, on one thread of its own (the database allows one thread only):
	/// the shipped Trovis5007 module, a direct invoker and host callbacks that answer as a user would.
	/// </summary>
	internal static class CKernel
	{
		public const string MODULE = "Trovis5000\\Trovis5007";
		private static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();

		public static CModuleDatabase database;
		public static CTV4ApplicationControlManager manager = CTV4ApplicationControlManager.applicationControlManager;
		public static int saveRequiredAsked;

		static CKernel()
		{
			new Thread(() => { foreach (Action action in s_queue.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
		}

		private static void start()
		{
			database = new CModuleDatabase(MODULE, "eng");
			manager.invokeObject = new CDirectExecuteInvokeWrapper();
			manager.showHandledExceptionCallback = e => { throw e; };
			manager.checkReloadCallback = () => true;
			manager.checkSaveRequiredCallback = () => { saveRequiredAsked++; return true; };
			manager.inconsistentSaveDatasetCallback = () => true;
			manager.init(database);
		}

		/// <summary>A file of the source tree: the path parts below the folder of IXRIRIO.sln, found above the test's bin.</summary>
		public static string sourceFile(params string[] a_parts)
		{
			string strDir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(strDir, "IXRIRIO.sln")))
				strDir = Path.GetDirectoryName(strDir.TrimEnd(Path.DirectorySeparatorChar));
			return Path.Combine(strDir, Path.Combine(a_parts));
		}

		/// <summary>Runs a test body on the kernel's thread, with the module back at version 1 and its defaults.</summary>
		public static void run(Action a_action)
		{
			Exception exception = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				s_queue.Add(() =>
				{
					try
					{
						if (database == null)
						{
							start();
						}
						else
						{
							manager.setVersion(0);
							database.language = "eng";
							manager.loadDefaults();
						}
						a_action();
					}
					catch (Exception e) { exception = e; }
					finally { done.Set(); }
				});
				if (!done.Wait(60000)) throw new TimeoutException();
			}
			if (exception != null)
			{
				ExceptionDispatchInfo.Capture(exception).Throw();
			}
		}
	}
}
