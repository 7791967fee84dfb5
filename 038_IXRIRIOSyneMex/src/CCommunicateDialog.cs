/*
 * Runs a list of read and write commands against a communication adapter and follows their
 * asynchronous results in a small progress dialog. The constructor subscribes to the adapter's
 * read, write and error events. processCommands then issues all commands at once. Each result
 * handler checks that it answers the command at m_nCommandNr, and nextCommand then advances that
 * index, updates the label and progress bar, and closes after the last one. Results must therefore
 * arrive in issue order. An error shows a message, sets error and lets the dialog close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using System.Threading;
using IXRIRIO.CoreObjects;


namespace IXRIRIO.SyneMex
{
  /// <summary>
  /// Interaction logic for CCommunicateDialog.xaml
  /// </summary>
  public partial class CCommunicateDialog : Window, IDisposable
  {
    IApplicationInfo m_appInfo;

    /// <summary>
    /// Set after the last result or on an error; until then the Closing handler cancels any close
    /// and the windowless loop keeps polling.
    /// </summary>
    bool m_bCanClose;
    IList<CCommunicationCommand> m_Commands;
    /// <summary>
    /// Index of the command whose result is awaited; it reaches m_Commands.Count once all have
    /// answered.
    /// </summary>
    int m_nCommandNr;
    IEasyCommunicationAdapter m_Communication;
    string m_strApplicationTitle;
    IInvokeObject m_invokeObject;
    bool m_bError;

    public bool error { get { return m_bError; } }

    internal CCommunicateDialog(IEasyCommunicationAdapter a_Communication, IList<CCommunicationCommand> a_Commands, IApplicationInfo a_appInfo)
    {
      InitializeComponent();

      Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
      Icon = Application.Current.MainWindow.Icon;

      CStaticLanguage.rm.translateControl(this);
      Title = CStaticLanguage.rm.getString("CCommunicateDialog");

      m_bCanClose = false;
      m_nCommandNr = 0;
      m_Commands = a_Commands;
      m_ctrlProgressBar.Maximum = m_Commands.Count;

      m_Communication = a_Communication;
      m_strApplicationTitle = a_appInfo.applicationTitle;

      a_Communication.errorResultEvent += a_Communication_errorResultEvent;
      a_Communication.readAsyncResultEvent += a_Communication_readAsyncResultEvent;
      a_Communication.writeAsyncResultEvent += a_Communication_writeAsyncResultEvent;

      m_bError = false;

      m_invokeObject = new CWPFInvokeWrapper(this);
      a_Communication.invokeObject = m_invokeObject;


      m_appInfo = a_appInfo;
    }

    void Window_Loaded(object sender, RoutedEventArgs e)
    {
      processCommands();
      setText();
    }



    /// <summary>
    /// Runs without showing the window: the adapter gets no invoke object, and the calling thread
    /// pumps the wrapper's queued invokes every 50 ms until the last result or an error sets
    /// m_bCanClose.
    /// </summary>
    public void procesessCommandsWithoutGUI()
    {
      m_Communication.invokeObject = null;
      processCommands();

      while (!m_bCanClose)
      {
        m_invokeObject.pumpInvokes();
        Thread.Sleep(50);
      }

    }

    /// <summary>
    /// Every command is issued in list order without waiting for answers; a type other than R, W or
    /// X in either case throws ArgumentException after the earlier commands were already sent.
    /// </summary>
    void processCommands()
    {
      foreach (CCommunicationCommand cmd in m_Commands)
        switch (cmd.type)
        {
          case 'W':
          case 'w':
          case 'X':
          case 'x':
            m_Communication.writeAsync(cmd.command, cmd.data);
            break;
          case 'R':
          case 'r':
            m_Communication.readAsync(cmd.command);
            break;
          default:
            throw new ArgumentException(cmd.type.ToString() + " ist ungültig. Verwenden sie R oder W.");
        }
    }


    void a_Communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
    {
      // Results are paired with commands by position, not looked up, so an answered item that
      // differs from the current command throws InvalidOperationException.
      if (m_Commands[m_nCommandNr].command != a_ReadEventArgs.item)
        throw new InvalidOperationException();

      // Keeps the read value in the command so the caller can copy it back to its source item.
      m_Commands[m_nCommandNr].data = a_ReadEventArgs.Value;

      nextCommand();
    }


    void a_Communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
    {
      if (m_Commands[m_nCommandNr].command != a_EventArgs.item)
        throw new InvalidOperationException();

      nextCommand();
    }

    void nextCommand()
    {
      // Called before the increment so it still indexes a valid command; with 3 commands the index
      // then reaches 3, and m_Commands[3] would be out of range.
      setText();


      m_nCommandNr++;


      // Controls are touched only when isInvokeRequired is false.
      if (!m_invokeObject.isInvokeRequired)
      {
        m_ctrlProgressBar.Value = m_nCommandNr;
      }

      if (m_nCommandNr == m_Commands.Count)
      {
        m_bCanClose = true;


        if (!m_invokeObject.isInvokeRequired)
        {
          // In windowless mode the window is never shown, so only the flag ends the polling loop.
          if (this.IsVisible)
          {
            Close();
          }
        }

        return;

      }

    }

    void setText()
    {
      if (m_invokeObject.isInvokeRequired)
        return;

      // Blank or whitespace-only text falls back to the localized default wait message.
      if (m_Commands[m_nCommandNr].text.Trim() == "")
      {
        m_ctrlPleaseWaitLabel.Text = CStaticLanguage.rm.getString("m_ctrlPleaseWaitLabel");
      }
      else
      {
        m_ctrlPleaseWaitLabel.Text = m_Commands[m_nCommandNr].text;
      }

    }

    private void CCommunicateDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Blocks every close request, including the user's, until all commands answered or an error
      // occurred.
      e.Cancel = !m_bCanClose;
    }

    /// <summary>
    /// Shows the error split into short and long text, marks error for the caller and allows the
    /// dialog to close.
    /// </summary>
    void a_Communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      string short_msg;
      string long_msg;
      CEdit.splitMessageBoxText(a_EventArgs.error, out short_msg, out long_msg);
      CMessageBox.get(m_appInfo).Show(short_msg, long_msg, m_strApplicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);


      m_bError = true;

      m_bCanClose = true;

      if (!m_invokeObject.isInvokeRequired)
      {
        Close();
      }

    }


    #region IDisposable Members

    /// <summary>
    /// Only unhooks the three handlers; SendCommandList disposes the adapter itself.
    /// </summary>
    public void Dispose()
    {
      m_Communication.errorResultEvent -= a_Communication_errorResultEvent;
      m_Communication.readAsyncResultEvent -= a_Communication_readAsyncResultEvent;
      m_Communication.writeAsyncResultEvent -= a_Communication_writeAsyncResultEvent;
    }

    #endregion


  }


}
