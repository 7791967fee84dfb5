/*
 * Markup extension that resolves the named type and asks the current locator for the instance
 * registered under the optional key.
 */
using System;
using System.Diagnostics;
using System.Windows;

using IXRIRIO.Common.Locators;

namespace IXRIRIO.Common.Controls.Locators
{
	public class CInstanceLocatorExtension : CLocatorExtension
	{
		public string key { get; set; }

		public CInstanceLocatorExtension(string a_typeName)
			: base(a_typeName)
		{
		}

		[DebuggerStepThrough]
		protected override object getLocatableObject(Type a_type)
		{
			return CLocator.current.GetInstance(a_type, key);
		}
	}
}
