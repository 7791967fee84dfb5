using System;
using System.Reflection;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Marks an assembly as a beta (nightly) build: [assembly: BetaVersion].
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class BetaVersionAttribute : Attribute
	{
		public static bool isAssemblyBeta(Assembly a_assembly)
		{
			return a_assembly != null && a_assembly.IsDefined(typeof(BetaVersionAttribute), false);
		}

		/// <summary>
		/// True when the program that started this application domain is a beta build.
		/// </summary>
		public static bool isNightlyBuildAppDomain()
		{
			return isAssemblyBeta(Assembly.GetEntryAssembly());
		}
	}
}
