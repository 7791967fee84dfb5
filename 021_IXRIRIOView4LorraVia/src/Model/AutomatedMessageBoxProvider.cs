/*
 * Replaces the host's message box provider so that no dialog is shown. TrovisViewModuleService
 * installs it under the database's MessageBoxProvider value and later puts the saved provider
 * back. Each text overload fills in one default (empty caption, OK buttons, Hand icon, first
 * default button) and passes on to the next. The chain ends in the six-argument overload, which
 * shows nothing and answers OK, so any caller asking a question goes on as if the user had
 * confirmed.
 */
namespace IXRIRIO.View4.LorraVia.Model
{
	using System;
	using System.Collections.Generic;
	using IXRIRIO.CoreObjects;
	using IXRIRIO.TV4Interfaces;

	internal class AutomatedMessageBoxProvider : IMessageBoxProvider
	{
		public void setLanguage(string a_strLanguage)
		{
			// intentionally left empty...
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ProviderMessageBoxResultEx Show(string a_strText)
		{
			return Show(a_strText, "");
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
		{
			return Show(a_strText, a_strCaption, ProviderMessageBoxButtons.OK);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
		{
			return Show(a_strText, a_strCaption, a_buttons, ProviderMessageBoxIcon.Hand);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
		{
			return Show(a_strText, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			// Inserts an empty description text between the message and the caption; this is the
			// only step in the chain that adds a parameter in the middle rather than at the end.
			return Show(a_strText, "", a_strCaption, a_buttons, a_icon, a_defaultButton);
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			// Returns OK whatever buttons, icon or default button were asked for.
			return ProviderMessageBoxResultEx.OK;
		}

		public void Show(Exception a_exception)
		{
			throw new NotImplementedException();
		}

		public void Show(string a_strError, Exception a_exception)
		{
			throw new NotImplementedException();
		}

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
		{
			throw new NotImplementedException();
		}
	}
}
