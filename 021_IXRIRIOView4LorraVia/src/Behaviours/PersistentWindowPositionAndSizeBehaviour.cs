using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;

using IXRIRIO.Common.Diagnostics;
using IXRIRIO.Common.TypeExtensions;

namespace IXRIRIO.View4.LorraVia.Behaviours
{
	/// <summary>
	/// Represents a behaviour which saves the position and size of the associated window in the configuration file and applies it to the window upon loading.
	/// This enables the dialog to have the same position and size even across multiple application startups.
	/// </summary>
	public class PersistentWindowPositionAndSizeBehaviour : Behavior<Window>
	{
		/// <summary>
		/// Stores the GUID of the associated Window.
		/// </summary>
		private Guid m_windowGuid = Guid.Empty;

		/// <summary>
		/// Reacts of the <see cref="Window.Closed"/> event of the associated <see cref="Window"/> and saves the position and size of the associated window.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event arguments.</param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// Guards saving when the window type supplied no usable GuidAttribute.
			if (m_windowGuid != Guid.Empty)
				AssociatedObject.savePositionAndSizeToAppConfig(m_windowGuid);
		}

		/// <summary>
		/// Is raised when the behaviour is attached to a <see cref="Window"/> and loads the position and size of the associated window from the configuration file.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			// The window's own type must carry a GuidAttribute; its value is the key under which
			// position and size are stored, so every persisted window needs a distinct GUID.
			object[] customAttributes = AssociatedObject.GetType().GetCustomAttributes(typeof(GuidAttribute), false);
			if (customAttributes == null || (customAttributes.Length < 1))
			{
				// Without the attribute the behaviour stays inactive: nothing is loaded and Closed
				// is never subscribed, so nothing is saved either.
				CTracer.traceError("PersistentWindowPositionAndSizeBehaviour.OnAttached", "The associated window must provide a GuidAttribute!");
				return;
			}
			else
			{
				GuidAttribute guidAttribute = (customAttributes[0] as GuidAttribute);
				m_windowGuid = new Guid(guidAttribute.Value);
				AssociatedObject.loadPositionAndSizeFromAppConfig(m_windowGuid);
			}

			// Subscribed only after a successful load, so saving on close happens only for windows
			// that could be identified.
			AssociatedObject.Closed += Window_Closed;
		}

		/// <summary>
		/// Is raised when the behaviour is detached from a <see cref="Window"/> and unsubscribes from associated events.
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();

			// Unsubscribing releases the window's reference to this behaviour.
			AssociatedObject.Closed -= Window_Closed;
		}
	}
}
