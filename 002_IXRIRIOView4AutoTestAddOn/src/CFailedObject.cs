using System.IO;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOn
{
  /// <summary>A failure of a test: the tree node it concerns (0: the connection or port) and its text.</summary>
  public class CFailedObject
  {
    public CFailedObject(int a_nId, string a_strText)
    {
      ID = a_nId;
      Test = a_strText;
    }

    public int ID { get; }

    public string Test { get; }
  }

  /// <summary>The device screen that differed from the saved one, both kept to be saved as pictures.</summary>
  public class CFailedDisplayObject
  {
    public CWriteableBitmapWithPixelsSavedInArray m_ActualScreen;
    public CWriteableBitmapWithPixelsSavedInArray m_SavedScreen;

    public string TestFileName { get; set; }

    public string FileSaveName_Actual { get; private set; }

    public string FileSaveName_Saved { get; private set; }

    /// <summary>The pictures go to &lt;dir&gt;\&lt;test&gt;_Actual.png and _Saved.png.</summary>
    public void setFilePaths(string a_strDirectory)
    {
      FileSaveName_Actual = Path.Combine(a_strDirectory, TestFileName + "_Actual.png");
      FileSaveName_Saved = Path.Combine(a_strDirectory, TestFileName + "_Saved.png");
    }

    public void saveDisplayPicsAsFiles()
    {
      save(m_ActualScreen, FileSaveName_Actual);
      save(m_SavedScreen, FileSaveName_Saved);
    }

    private static void save(CWriteableBitmapWithPixelsSavedInArray a_screen, string a_strPath)
    {
      if (a_screen == null || a_strPath == null) return;
      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(a_screen.Screen));
      using (FileStream stream = File.Create(a_strPath))
      {
        encoder.Save(stream);
      }
    }
  }
}
