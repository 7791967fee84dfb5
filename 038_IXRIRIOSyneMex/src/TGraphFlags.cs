using System;

namespace IXRIRIO.SyneMex
{
    /// <summary>How the characteristic editor shows its graph (names as the module files give them).</summary>
    [Flags]
    public enum TGraphViewFlags
    {
        None = 0,
        ShowArrows = 0x1,
        showBackground = 0x2,
        squareSize = 0x4
    }

    /// <summary>What the characteristic editor shows and allows (names as the module files give them).</summary>
    [Flags]
    public enum TGraphPresentationFlags
    {
        None = 0,
        ShowGridX = 0x1,
        ShowGridY = 0x2,
        increasing = 0x4,
        decreasing = 0x8,
        DataIsRelativ = 0x10,
        fixFirstXAxeValue = 0x20,
        fixLastXAxeValue = 0x40
    }
}
