/*
 * Hosts the test-control creation view as an add-on window. The constructor builds a model, wraps
 * it in a view model that becomes the child view's DataContext, and loads a language resource
 * manager that translates this control. The host reads the IAddOnWindow properties to place the
 * window: a fixed GUID, undocked by default, any docking allowed, and 500 by 500. setDatabase
 * stores the database, reads the remote control from it and follows its language changes. Each
 * language change sets the manager's language, raises PropertyChanged for windowTitle and
 * translates the control again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.View;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;
using IXRIRIO.TV4Interfaces;
using System.ComponentModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation
{
  /// <summary>
  /// Interaction logic for CTestControlCreationWindow.xaml
  /// </summary>
  public partial class CTestControlCreationWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    #region Variables
    /// <summary>
    /// The one model for this window; the view model made in the constructor wraps this instance,
    /// so loads done here show in the view.
    /// </summary>
    private CTestControlModel m_testControlModel;

    protected CWPFLanguageResourceManager m_rm;
    #endregion

    #region Properties
    public IBaseDatabase database { get; private set; }
    #endregion

    #region Constructor
    public CTestControlCreationWindow()
    {
      InitializeComponent();

      //Init Model
      m_testControlModel = new CTestControlModel();

      //Link Model to View
      this.m_ctrlTestControlCreationView.DataContext = new CTestControlViewModel(m_testControlModel, null);

      // Must be created before windowTitle is read, because the title is looked up through this
      // manager.
      m_rm = new CWPFLanguageResourceManager("AutoTestAddOnTestControlCreationWindow.xml");
      ((CTestControlViewModel)this.m_ctrlTestControlCreationView.DataContext).SetLanguageResourceManager(m_rm);
      // Runs after the view model has the manager, so the first translation uses the same
      // resources as the view model.
      m_rm.translateControl(this);
    }
    #endregion

    #region Implementation of IAddOnWindow

    /// <summary>
    /// Parsed into a new Guid on every read of guid, so the window always reports the same
    /// identity.
    /// </summary>
    private static string GUID = "5C8D8210-2A52-4B1A-A701-8DF9AA57823C";
    public Guid guid
    {
      get
      {
        return new Guid(CTestControlCreationWindow.GUID);
      }
    }
    public TDockSituations defaultDock
    {
      get
      {
        return TDockSituations.Undocked;
      }
    }
    public TDockSituations allowedDocking
    {
      get
      {
        return TDockSituations.All;
      }
    }
    public Guid mergeWithWindow
    {
      get
      {
        // Guid.Empty asks the host not to merge this window with another one.
        return Guid.Empty;
      }
    }
    public int order
    {
      get
      {
        return 0;
      }
    }

    public FrameworkElement frameworkElement
    {
      get
      {
        return this;
      }
    }

    public string windowTitle
    {
      get
      {
        // Depends on the current language; updatedLanguage raises PropertyChanged for this
        // property so the host reads it again.
        return m_rm.getString("strTestControlCreationWindowTitle");
      }
    }

    public Size requestedSize
    {
      get
      {
        return new Size(500, 500);
      }
    }
    #endregion

    #region Events
    /// <summary>
    /// Visibility requested event
    /// </summary>
    public event EventHandler visiblityRequestedEvent;

    /// <summary>
    /// Property changed event
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    public IApplicationRemoteControl appRemoteControl { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Loads into the model first. The window asks to be shown only when a_bOpenAddOn is true and a
    /// handler is attached.
    /// </summary>
    internal void loadTestControlFromPath(string a_strFullFilePath, bool a_bOpenAddOn)
    {
      m_testControlModel.loadTestControl(a_strFullFilePath);

      if (a_bOpenAddOn)
      {
        if (visiblityRequestedEvent != null)
        {
          visiblityRequestedEvent(this, EventArgs.Empty);
        }
      }     
    }

    internal void setDatabase(IBaseDatabase a_database)
    {
      this.database = a_database;
      // A null additional value stays null after the cast; a value of another type throws
      // InvalidCastException.
      this.appRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");

      database.languageChangedEvent += Database_languageChangedEvent;
      // Applies the database's current language at once instead of waiting for the first change
      // event.
      this.setLanguage(database.language);
    }

    private void Database_languageChangedEvent(object sender, EventArgs e)
    {
      setLanguage(database.language);
    }

    protected virtual void updatedLanguage()
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(nameof(windowTitle)));
      }
      m_rm.translateControl(this);
    }

    /// <summary>
    /// The manager's language is set before updatedLanguage, so the title and the translation both
    /// read strings in the new language.
    /// </summary>
    private void setLanguage(string a_strLanguage)
    {
      m_rm.setLanguage(a_strLanguage);
      updatedLanguage();
    }
    #endregion
  }
}
