using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	public delegate void RequestPasswordDelegate(object a_sender, CPasswordRequestEventArgs a_args);

	/// <summary>
	/// The handler sets password; null cancels the login.
	/// </summary>
	public class CPasswordRequestEventArgs : EventArgs
	{
		public string password { get; set; }
	}
}
