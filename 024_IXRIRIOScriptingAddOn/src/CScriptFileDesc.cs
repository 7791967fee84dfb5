/*
 * Holds one script path for binding; name is the file name without extension, so "C:\s\run.py"
 * gives "run". Setting a different filename raises change notices for both properties, since name
 * is derived from it.
 */
using System.ComponentModel;

namespace IXRIRIO.ScriptingAddOn
{
  public class CScriptFileDesc : INotifyPropertyChanged
  {
    public string filename
    {
      get
      {
        return m_strFileName;
      }
      set
      {
        if (value != m_strFileName)
        {
          m_strFileName = value;
          if (PropertyChanged != null)
          {
            PropertyChanged(this, new PropertyChangedEventArgs("filename"));
            PropertyChanged(this, new PropertyChangedEventArgs("name"));
          }
        }
      }
    }

    public string name
    {
      get
      {
        return System.IO.Path.GetFileNameWithoutExtension(m_strFileName);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private string m_strFileName;

  }
}
