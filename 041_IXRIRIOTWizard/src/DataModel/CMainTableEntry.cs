/*
 * Abstract base for table entries with a type name and a subclass-defined value, raising
 * PropertyChanged only when the type name actually changes.
 */
using System;
using System.ComponentModel;

namespace IXRIRIO.TWizard.DataModel
{
  public abstract class CMainTableEntry : INotifyPropertyChanged
  {
    private String m_strTypeName;
    public abstract object entryValue { get; set; }
    public String typeName
    {
      get
      {
        return m_strTypeName;
      }
      set
      {
        // Assigning the same name again raises no event.
        if(m_strTypeName != value)
        {
          m_strTypeName = value;
          onPropertyChanged("typeName");
        }
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    protected void onPropertyChanged(String a_strProperty)
    {
      // The event is null when nobody has subscribed, so invoking it unchecked would throw.
      if(PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
      }
    }
    #endregion
  }
}
