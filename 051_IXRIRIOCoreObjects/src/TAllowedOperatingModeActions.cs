using System;

namespace IXRIRIO
{
	/// <summary>What the application's operating mode forbids (none of it when NONE).</summary>
	[Flags]
	public enum TAllowedOperatingModeActions
	{
		NONE = 0,
		NO_COMMUNICATION = 0x1,
		NO_ONLINE_FUNCTION = 0x2
	}
}
