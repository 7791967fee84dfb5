/*
 * Adapts the provider message-box interface to the WPF MessageBox. Every overload that shows a box
 * funnels into the six-argument Show, which maps the icon, joins the text and description, and
 * casts the buttons and result between the provider enums and WPF's. The exception overloads reuse
 * that path with an Error icon and the caption "Exception". The overload taking custom button
 * texts throws NotSupportedException on every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

using IXRIRIO.Common.MessageService;

namespace IXRIRIO.Common.Controls
{
	public sealed class CMessageBoxProvider : IMessageBoxProvider2
	{
		#region IMessageBoxProvider2 Members

		[DebuggerStepThrough]
		public ProviderMessageBoxResultEx2 Show(string a_strText)
		{
			// Passing null as the text puts a_strText in the description slot, so "Saved" is shown
			// as NewLine + "Saved", under an empty first line.
			return Show(null, a_strText, string.Empty, ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
		}

		[DebuggerStepThrough]
		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption)
		{
			return Show(null, a_strText, a_strCaption, ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
		}

		[DebuggerStepThrough]
		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons)
		{
			return Show(null, a_strText, a_strCaption, a_buttons, ProviderMessageBoxIcon2.None, ProviderMessageBoxDefaultButton2.Button1);
		}
		[DebuggerStepThrough]
		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon)
		{
			return Show(null, a_strText, a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton2.Button1);
		}
		[DebuggerStepThrough]
		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton)
		{
			return Show(null, a_strText, a_strCaption, a_buttons, a_icon, a_defaultButton);
		}

		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons2 a_buttons, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton)
		{
			MessageBoxImage eImage = MessageBoxImage.None;
			// Only Stop, Error, Question and Warning are mapped (Stop to Asterisk, Error to Hand);
			// any other icon value leaves the image as None.
			switch (a_icon)
			{
				case ProviderMessageBoxIcon2.Stop:
					eImage = MessageBoxImage.Asterisk;
					break;
				case ProviderMessageBoxIcon2.Error:
					eImage = MessageBoxImage.Hand;
					break;
				case ProviderMessageBoxIcon2.Question:
					eImage = MessageBoxImage.Question; 
					break;
				case ProviderMessageBoxIcon2.Warning:
					eImage = MessageBoxImage.Exclamation; 
					break;
			}

			// The button and result casts rely on the provider enums sharing numeric values with
			// MessageBoxButton and MessageBoxResult; a null text or description concatenates as
			// empty.
			return (ProviderMessageBoxResultEx2)MessageBox.Show(a_strText + Environment.NewLine + a_strDescText, a_strCaption, (MessageBoxButton)a_buttons, (MessageBoxImage)eImage);
		}

		public ProviderMessageBoxResultEx2 Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon2 a_icon, ProviderMessageBoxDefaultButton2 a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
		{
			// Callers of this overload always get this exception, so none of its arguments are
			// read.
			throw new NotSupportedException();
		}

		#endregion

		#region IExceptionPublisher Members

		[DebuggerStepThrough]
		public void Show(Exception a_exception)
		{
			// The exception message becomes the description under an empty first line; a null
			// exception throws NullReferenceException here.
			Show(a_exception.Message, "Exception", ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.Error, ProviderMessageBoxDefaultButton2.Button1);
		}

		[DebuggerStepThrough]
		public void Show(string a_strError, Exception a_exception)
		{
			// The exception message is shown with the error text as description and caption
			// "Exception".
			Show(a_exception.Message, a_strError, "Exception", ProviderMessageBoxButtons2.OK, ProviderMessageBoxIcon2.Error, ProviderMessageBoxDefaultButton2.Button1);
		}

		#endregion
	}
}
