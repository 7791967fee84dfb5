/*
 * Declares combinable bit options for editing an XY line: which axis bounds may change, zooming X
 * to content, and filling with the last point.
 */
using System;
using System.Xaml;
using System.Windows;
using System.Windows.Controls;


using IXRIRIO.BaseResourceManager;



namespace IXRIRIO.SyneMex
{
	#region Delegates

	#region Edit XY Line

	/// <summary>
	/// Each member owns one bit, so options combine with OR, for example EditMinX | EditMaxY gives
	/// 9.
	/// </summary>
	[Flags]
	public enum TEditXYLineFlags
	{
		None = 0,
		EditMinX = 1 << 0, // = 1
		EditMaxX = 1 << 1, // = 2
		EditMinY = 1 << 2, // = 4
		EditMaxY = 1 << 3, // = 8

		ZoomXToContent = 1 << 4, // = 16

		FillWithLastPoint = 1 << 5, // = 32
	}

	#endregion Edit XY Line

	#endregion Delegates
}
