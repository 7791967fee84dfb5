using System.Windows;

namespace IXRIRIO.SCS2
{
    /// <summary>
    /// The SCS2 program: opens the server window, whose Window_Loaded starts CTCPServer.
    /// The generated Main (from App.xaml) runs this application.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SCSDlg dlg = new SCSDlg();
            MainWindow = dlg;
            dlg.Show();
        }
    }
}
