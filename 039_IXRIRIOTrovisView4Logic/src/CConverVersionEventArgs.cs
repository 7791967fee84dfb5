/*
 * Arguments for a version-conversion request. The target index and the earlier modified state are
 * fixed at construction, while converted starts false and a handler sets it to report success.
 */
using System;

namespace IXRIRIO.TrovisView4Logic
{
public class CConverVersionEventArgs : EventArgs
{

	private int m_nVersionIndexTo;

	public System.Boolean converted
	{
		get;
		set;
	}

	public int versionIndexTo
	{
		get
		{
			return m_nVersionIndexTo;
		}
	}

	public CConverVersionEventArgs(int a_nVersionIndexTo, System.Boolean a_bWasDataModified)
	{
		m_nVersionIndexTo = a_nVersionIndexTo;
		wasDataModified = a_bWasDataModified;
		converted = false;
	}

	public System.Boolean wasDataModified
	{
		get;
		private set;
	}

}

}
