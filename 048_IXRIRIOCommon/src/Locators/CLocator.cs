using System;
using System.Collections.Generic;

namespace IXRIRIO.Common.Locators
{
	/// <summary>
	/// Hands out one shared instance per type and key, created on first request. The program sets
	/// current; while it is null (as in a designer) the locator markup yields nothing.
	/// </summary>
	public class CLocator : IServiceProvider
	{
		private Dictionary<Tuple<Type, string>, object> m_instances = new Dictionary<Tuple<Type, string>, object>();

		public static CLocator current { get; set; }

		public object GetInstance( Type a_type, string a_strKey )
		{
			Tuple<Type, string> id = Tuple.Create( a_type, a_strKey ?? "" );
			lock( m_instances )
			{
				object instance;
				if( !m_instances.TryGetValue( id, out instance ) )
				{
					instance = Activator.CreateInstance( a_type );
					m_instances.Add( id, instance );
				}
				return instance;
			}
		}

		public object GetService( Type a_serviceType )
		{
			return GetInstance( a_serviceType, null );
		}
	}
}
