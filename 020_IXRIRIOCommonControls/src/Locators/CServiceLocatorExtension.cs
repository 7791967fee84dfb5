/*
 * Markup extension that resolves the named type and returns the service the current locator
 * provides for it through IServiceProvider.
 */
using System;
using System.Diagnostics;

using IXRIRIO.Common.Locators;

namespace IXRIRIO.Common.Controls.Locators
{
	public class CServiceLocatorExtension : CLocatorExtension
	{
		public CServiceLocatorExtension(string a_typeName)
			: base(a_typeName)
		{
		}

		[DebuggerStepThrough]
		protected override object getLocatableObject(Type a_type)
		{
			// The cast throws if the current locator does not implement IServiceProvider.
			return ((IServiceProvider)CLocator.current).GetService(a_type);
		}
	}
}
