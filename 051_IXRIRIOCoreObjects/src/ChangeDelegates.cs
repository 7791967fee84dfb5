using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>A parameter's value changed.</summary>
	public delegate void TParameterValueChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>A parameter's flags changed.</summary>
	public delegate void TParameterFlagsChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

	/// <summary>One of a tree node's rights (read, write, locked, visible, invalid) changed.</summary>
	public delegate void TTreeFlagsChangedDelegate(IBaseTreeNode a_sender, EventArgs a_args);
}
