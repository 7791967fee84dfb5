/*
 * Base markup extension: resolves a type name to a Type, then lets a subclass fetch the matching
 * object from the current locator.
 */
using System;
using System.Reflection;

using IXRIRIO.Common.Locators;

namespace IXRIRIO.Common.Controls.Locators
{
	public abstract class CLocatorExtension : System.Windows.Markup.MarkupExtension
	{
		private string m_typeName;

		public string assembly { get; set; }

		protected CLocatorExtension(string a_typeName)
		{
			m_typeName = a_typeName;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (CLocator.current == null)
			{
				return null;
			}

			Type type = null;

			if (!string.IsNullOrEmpty(assembly))
			{
				// This path ignores case and throws on a missing type; the Type.GetType path
				// returns null instead, and the subclass then receives that null.
				type = Assembly.Load(assembly).GetType(m_typeName, true, true);
			}
			else
			{
				type = Type.GetType(m_typeName);
			}

			return getLocatableObject(type);
		}

		protected abstract object getLocatableObject(Type a_type);
	}
}
