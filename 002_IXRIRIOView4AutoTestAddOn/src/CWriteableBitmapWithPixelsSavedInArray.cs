using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOn
{
  /// <summary>A device screen as a bitmap (Bgr32), with its pixel bytes kept for comparisons.</summary>
  public class CWriteableBitmapWithPixelsSavedInArray
  {
    public CWriteableBitmapWithPixelsSavedInArray(WriteableBitmap a_screen, byte[] a_screenPixels, byte[,] a_screenPixels2Dim)
    {
      Screen = a_screen;
      ScreenPixels = a_screenPixels;
      ScreenPixels2Dim = a_screenPixels2Dim;
    }

    public WriteableBitmap Screen { get; }

    public byte[] ScreenPixels { get; }

    public byte[,] ScreenPixels2Dim { get; }

    /// <summary>
    /// Colours the compared pixels red in the bitmap (not in ScreenPixels): each area "a..b" names
    /// pixels a to b as the display check counts them.
    /// </summary>
    public void highlightAreasToCheck(List<string> a_areas)
    {
      if (a_areas == null || Screen.PixelWidth * Screen.PixelHeight * 4 != ScreenPixels.Length) return;
      byte[] pixels = (byte[])ScreenPixels.Clone();
      foreach (string strArea in a_areas)
      {
        string[] bounds = strArea.Split(new[] { ".." }, System.StringSplitOptions.None);
        if (bounds.Length != 2 || !int.TryParse(bounds[0], out int nStart) || !int.TryParse(bounds[1], out int nEnd)) continue;
        for (int i = nStart; i <= nEnd && i * 4 + 3 < pixels.Length; i++)
        {
          pixels[i * 4 + 2] = 255;
        }
      }
      int nStride = Screen.PixelWidth * 4;
      Screen.WritePixels(new Int32Rect(0, 0, Screen.PixelWidth, Screen.PixelHeight), pixels, nStride, 0);
    }
  }
}
