using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SbcSCS;
using IXRIRIO.SSP;
using IXRIRIO.Tests.CommServer;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>The communication tests run alone, after the others, as they share the kernel of tests/HostModel.</summary>
	[CollectionDefinition("HostCommunication", DisableParallelization = true)]
	public class CHostCommunicationCollection { }

	/// <summary>
	/// The kernel of tests/HostModel as the host runs it with communication: an invoker that hands the
	/// communication thread's calls to the kernel thread (which pumps them while it waits, as a UI
	/// thread does), the communication thread started, and an SCS2 server (CTCPServer) on 127.0.0.1
	/// with the SSP SCM and its controller stand-in on "COM77" behind it.
	/// </summary>
	internal static class CHost
	{
		internal class CInvoker : IInvokeObject
		{
			private readonly Thread m_owner = Thread.CurrentThread;
			private readonly ConcurrentQueue<Action> m_queue = new ConcurrentQueue<Action>();

			public bool isInvokeRequired { get { return Thread.CurrentThread != m_owner; } }

			public object invoke(Delegate a_method, params object[] a_args)
			{
				object result = null;
				Exception exception = null;
				if (!isInvokeRequired)
					return run(a_method, a_args);
				using (ManualResetEventSlim done = new ManualResetEventSlim())
				{
					m_queue.Enqueue(() => { try { result = run(a_method, a_args); } catch (Exception e) { exception = e; } finally { done.Set(); } });
					done.Wait();
				}
				if (exception != null)
					throw exception;
				return result;
			}

			public void beginInvoke(Delegate a_method, params object[] a_args)
			{
				m_queue.Enqueue(() => run(a_method, a_args));
			}

			public void pumpInvokes()
			{
				Action action;
				while (!isInvokeRequired && m_queue.TryDequeue(out action))
					action();
			}

			private static object run(Delegate a_method, object[] a_args)
			{
				try { return a_method.DynamicInvoke(a_args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
			}
		}

		public static CTV4ApplicationControlManager manager { get { return CKernel.manager; } }
		public static CSSPDevice device = new CSSPDevice();
		private static CTCPServer s_server;
		private static int s_nPort;
		private static bool s_bStarted;
		private static CInvoker s_invoker;
		/// <summary>How many commands have finished.</summary>
		public static int s_nDone;
		/// <summary>The error text of the last finished command (null on success).</summary>
		public static string lastError;

		public static IBaseTreeNode node(int a_nTreeID) { return CKernel.database.currentTreeTable.nodeDictionary[a_nTreeID]; }
		public static IBaseParameter parameter(int a_nID) { return CKernel.database.currentParameterTable.parameters[a_nID]; }
		public static CBaseSdcTable protocol(int a_nIndex) { return CKernel.database.currentMainTable.sdcProtocolTables[a_nIndex]; }

		public static void edit(int a_nID, string a_strValue)
		{
			CKernel.database.pushTV4Action(TTV4Action.enter);	// as the edit dialogs do
			parameter(a_nID).Value = a_strValue;
			CKernel.database.popTV4Action();
		}

		/// <summary>Runs a test body on the kernel thread with the device (version 1.50, all values set) reached through the SCS2 server.</summary>
		public static void run(Action a_action)
		{
			if (s_server == null)
			{
				s_server = ServerTests.startServer(out s_nPort);
				s_server.rwPassword = s_server.readOnlyPassword = null;
				CSSPDevice.attach("COM77", device);
			}
			device.answers = true;
			string[] values = { "28;9", "150", "0;1", "1", "1;7", "2500", "3;7", "6000", "8;7", "7000", "10;1", "2", "16;11", "998", "20;15:8", "TANK 7" };
			CKernel.run(() =>
			{
				lock (device.values)
				{
					// the device serves every item the module names, at its default unless set below
					foreach (IBaseParameter parameter in CKernel.database.currentParameterTable.parameters.Values)
						if (parameter.hasCommunicationEntries)
							device.values[parameter.communicationItem] = parameter.defaultValue;
					for (int i = 0; i < values.Length; i += 2)
						device.values[values[i]] = values[i + 1];
				}
				// one invoker for the kernel thread, so what a test left queued is run by the next
				s_invoker = s_invoker ?? new CInvoker();
				manager.invokeObject = s_invoker;
				if (!s_bStarted)
				{
					manager.communicationManager.startupCommunication();
					manager.communicationManager.communicationCommandDoneEvent += (sender, e) => { lastError = e.error; s_nDone++; };
					s_bStarted = true;
				}
				protocol(0).communicationParameters["Server"] = "127.0.0.1:" + s_nPort;
				protocol(0).communicationParameters["Connection"] = "COM77";
				// the protocol index change loads the SDC library the protocol names
				CKernel.database.currentMainTable.sdcCurrentProtocolIndex = 0;
				try
				{
					a_action();
				}
				finally
				{
					manager.setCurrentDirectory((ITV4DirectoryTreeNode)node(0));
					manager.currentSelectedTreeNodes.Clear();
					CKernel.database.currentMainTable.sdcCurrentProtocolIndex = 0;
				}
			});
		}

		/// <summary>Pumps the kernel thread's invokes until the condition holds.</summary>
		public static void waitFor(Func<bool> a_condition, [CallerLineNumber] int a_nLine = 0)
		{
			for (DateTime end = DateTime.Now.AddSeconds(20); !a_condition() && DateTime.Now < end; Thread.Sleep(10))
				manager.invokeObject.pumpInvokes();
			Assert.True(a_condition(), "waited in vain at line " + a_nLine);
		}

		/// <summary>Starts a command without a callback and waits for its done event; true if it succeeded.</summary>
		public static bool done(Action a_start)
		{
			int nDone = s_nDone;
			a_start();
			waitFor(() => s_nDone > nDone);
			return lastError == null;
		}

		/// <summary>Starts a communication with a callback and waits for it and its done event; true if it succeeded.</summary>
		public static bool call(Action<asyncCommunicationDelegate> a_start)
		{
			bool? bResult = null;
			int nDone = s_nDone;
			a_start((bSuccess, bConverted, bAbortedByUser, bAbortedByOther, tag) => bResult = bSuccess);
			waitFor(() => bResult.HasValue && s_nDone > nDone);
			return bResult.Value;
		}
	}
}
