/*
 * Defines how messages and exceptions are shown to the user, independent of any UI library. The
 * result and button enums carry WPF's numbers, so they convert to WPF's types by a plain cast.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.Common.MessageService
{
	/// Values equal those of WPF's MessageBoxResult.
	public enum ProviderMessageBoxResultEx2
	{
		/// <summary>
		/// The gap from 3 to 5 follows WPF, whose MessageBoxResult has no values there.
		/// </summary>
		None = 0,
		OK = 1,
		Cancel = 2,
		Yes = 6,
		No = 7
	}

	/// Values equal those of WPF's MessageBoxButton.
	public enum ProviderMessageBoxButtons2
	{
		OK = 0,
		OKCancel = 1,
		YesNoCancel = 3,
		YesNo = 4
	}

	/// <summary>
	/// Unlike the two enums above, these are plain 0 to 4 and do not match WPF's MessageBoxImage
	/// numbers, so they must be mapped rather than cast.
	/// </summary>
	public enum ProviderMessageBoxIcon2
	{
		None,
		Stop,
		Error,
		Question,
		Warning
	}

	public enum ProviderMessageBoxDefaultButton2
	{
		/// <summary>
		/// The only member, so every caller asks for the first button as the default.
		/// </summary>
		Button1
	}

	public interface IExceptionPublisher
	{
		void Show( Exception a_exception );
		void Show( string a_strError, Exception a_exception );
	}

	/// <summary>
	/// Extends IExceptionPublisher, so one implementation shows both messages and exceptions.
	/// </summary>
	public interface IMessageBoxProvider2 : IExceptionPublisher
	{
		ProviderMessageBoxResultEx2 Show( string a_strText );
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strCaption );
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons );
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon );
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton );
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton );
		/// <summary>
		/// The widest overload takes button captions as text instead of a button set, plus a
		/// not-show-again text and translated descriptions.
		/// </summary>
		ProviderMessageBoxResultEx2 Show( string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc );
	}
}
