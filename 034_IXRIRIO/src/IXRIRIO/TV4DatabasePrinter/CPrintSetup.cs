using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TV4DatabasePrinter
{
  /// <summary>
  /// The print dialog: printer, orientation, the parts to print (customer data, contents,
  /// comments, graphics) and the page range. Print builds the pages anew and sends them; while
  /// they are built the progress bar shows how far the layout (mode 3) and the combining (mode 4)
  /// have come, and Cancel stops the build.
  /// </summary>
  public class CPrintSetup : Window
  {
    private CPrintDataObject m_PrintDaten;
    private ComboBox m_ctrlPrinterComboBox = new ComboBox();
    private CheckBox m_ctrlLandscapeCheckBox = new CheckBox();
    private CheckBox m_ctrlKundendatenCheckBox = new CheckBox();
    private CheckBox m_ctrlInhaltsverzeichnisCheckBox = new CheckBox();
    private CheckBox m_ctrlKommentareCheckBox = new CheckBox();
    private CheckBox m_ctrlGrafikenCheckBox = new CheckBox();
    private TextBox m_ctrlFromPageTextBox = new TextBox() { Width = 50 };
    private TextBox m_ctrlToPageTextBox = new TextBox() { Width = 50 };
    private TextBlock m_ctrlStatusTextBlock = new TextBlock();
    private Button m_ctrlPrintButton = new Button() { MinWidth = 80, Margin = new Thickness(4), IsDefault = true };
    private Button m_ctrlCancelButton = new Button() { MinWidth = 80, Margin = new Thickness(4), IsCancel = true };
    private int m_nProgressMode;
    private bool m_bBuilding;

    public ProgressBar m_ctrlProgressBar = new ProgressBar() { Height = 16, Minimum = 0, Maximum = 100, Visibility = Visibility.Hidden };

    public CPrintSetup(CPrintDataObject a_PrintDaten)
    {
      m_PrintDaten = a_PrintDaten;
      m_PrintDaten.SetupDialog = this;
      Title = m_PrintDaten.Translate("TV4Print.Setup_Title");
      SizeToContent = SizeToContent.WidthAndHeight;
      ResizeMode = ResizeMode.NoResize;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;

      foreach (string name in m_PrintDaten.GetPrinterList())
      {
        m_ctrlPrinterComboBox.Items.Add(name);
      }
      m_ctrlPrinterComboBox.SelectedItem = m_PrintDaten.PrinterName;
      m_ctrlLandscapeCheckBox.IsChecked = m_PrintDaten.Landscape;
      m_ctrlKundendatenCheckBox.IsChecked = m_PrintDaten.ChkKundendaten;
      m_ctrlInhaltsverzeichnisCheckBox.IsChecked = m_PrintDaten.ChkInhaltsverzeichnis;
      m_ctrlKommentareCheckBox.IsChecked = m_PrintDaten.ChkKommentare;
      m_ctrlGrafikenCheckBox.IsChecked = m_PrintDaten.ChkGrafiken;
      m_ctrlLandscapeCheckBox.Content = m_PrintDaten.Translate("TV4Print.Setup_Landscape");
      m_ctrlKundendatenCheckBox.Content = m_PrintDaten.Translate("TV4Print.Setup_Kundendaten");
      m_ctrlInhaltsverzeichnisCheckBox.Content = m_PrintDaten.Translate("TV4Print.Setup_Inhaltsverzeichnis");
      m_ctrlKommentareCheckBox.Content = m_PrintDaten.Translate("TV4Print.Setup_Kommentare");
      m_ctrlGrafikenCheckBox.Content = m_PrintDaten.Translate("TV4Print.Setup_Grafiken");
      m_ctrlPrintButton.Content = m_PrintDaten.Translate("TV4Print.Setup_Print");
      m_ctrlCancelButton.Content = m_PrintDaten.Translate("TV4Print.Setup_Cancel");

      StackPanel pages = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
      pages.Children.Add(new TextBlock() { Text = m_PrintDaten.Translate("TV4Print.Setup_FromPage") + " ", VerticalAlignment = VerticalAlignment.Center });
      pages.Children.Add(m_ctrlFromPageTextBox);
      pages.Children.Add(new TextBlock() { Text = " " + m_PrintDaten.Translate("TV4Print.Setup_ToPage") + " ", VerticalAlignment = VerticalAlignment.Center });
      pages.Children.Add(m_ctrlToPageTextBox);
      StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(m_ctrlPrintButton);
      buttons.Children.Add(m_ctrlCancelButton);

      StackPanel panel = new StackPanel() { Margin = new Thickness(8), MinWidth = 320 };
      panel.Children.Add(new TextBlock() { Text = m_PrintDaten.Translate("TV4Print.Printer") });
      panel.Children.Add(m_ctrlPrinterComboBox);
      panel.Children.Add(m_ctrlLandscapeCheckBox);
      panel.Children.Add(m_ctrlKundendatenCheckBox);
      panel.Children.Add(m_ctrlInhaltsverzeichnisCheckBox);
      panel.Children.Add(m_ctrlKommentareCheckBox);
      panel.Children.Add(m_ctrlGrafikenCheckBox);
      panel.Children.Add(pages);
      panel.Children.Add(m_ctrlStatusTextBlock);
      panel.Children.Add(m_ctrlProgressBar);
      panel.Children.Add(buttons);
      Content = panel;

      m_ctrlPrintButton.Click += new RoutedEventHandler(m_ctrlPrintButton_Click);
      m_ctrlCancelButton.Click += new RoutedEventHandler(m_ctrlCancelButton_Click);
      Closed += delegate { m_PrintDaten.SetupDialog = null; };
    }

    /// <summary>3 while the items are laid out on pages, 4 while the pages are combined.</summary>
    public int progressMode
    {
      get { return m_nProgressMode; }
      set
      {
        m_nProgressMode = value;
        m_ctrlStatusTextBlock.Text = m_PrintDaten.Translate("TV4Print.Setup_Progress" + value);
        m_ctrlProgressBar.Value = 0;
      }
    }

    public double progressValue
    {
      get { return m_ctrlProgressBar.Value; }
      set { m_ctrlProgressBar.Value = Math.Min(100, Math.Max(0, value)); }
    }

    /// <summary>Errors while printing are reported only while the dialog prints.</summary>
    public bool PrintingEnabled { get; private set; }

    /// <summary>Set by Cancel during a build; the build then ends without printing.</summary>
    public bool Stop { get; private set; }

    private void m_ctrlPrintButton_Click(object sender, RoutedEventArgs e)
    {
      PageSettings pageSettings = (PageSettings)m_PrintDaten.PageSettings.Clone();
      if (m_ctrlPrinterComboBox.SelectedItem != null)
      {
        pageSettings.PrinterSettings.PrinterName = (string)m_ctrlPrinterComboBox.SelectedItem;
      }
      pageSettings.Landscape = m_ctrlLandscapeCheckBox.IsChecked == true;
      m_PrintDaten.PageSettings = pageSettings;
      m_PrintDaten.ChkKundendaten = m_ctrlKundendatenCheckBox.IsChecked == true;
      m_PrintDaten.ChkInhaltsverzeichnis = m_ctrlInhaltsverzeichnisCheckBox.IsChecked == true;
      m_PrintDaten.ChkKommentare = m_ctrlKommentareCheckBox.IsChecked == true;
      m_PrintDaten.ChkGrafiken = m_ctrlGrafikenCheckBox.IsChecked == true;

      Stop = false;
      m_bBuilding = true;
      m_ctrlPrintButton.IsEnabled = false;
      m_PrintDaten.ProgressBarVisible = true;
      try
      {
        m_PrintDaten.Rebuild();
        // The range of an earlier job must not exceed this one's pages (BuildPages sets it anew).
        m_PrintDaten.iPrintFromPage = 1;
        if (!m_PrintDaten.BuildPages())
        {
          return;
        }
        // The range applies to the pages just built; an empty field keeps the first or last page.
        int nFrom, nTo;
        if (int.TryParse(m_ctrlToPageTextBox.Text, out nTo) && nTo >= 1 && nTo <= m_PrintDaten.maxSeiten)
        {
          m_PrintDaten.iPrintToPage = nTo;
        }
        if (int.TryParse(m_ctrlFromPageTextBox.Text, out nFrom) && nFrom >= 1 && nFrom <= m_PrintDaten.iPrintToPage)
        {
          m_PrintDaten.iPrintFromPage = nFrom;
        }
        PrintingEnabled = true;
        if (m_PrintDaten.PrintPages())
        {
          Close();
        }
      }
      finally
      {
        PrintingEnabled = false;
        m_bBuilding = false;
        m_ctrlPrintButton.IsEnabled = true;
        m_PrintDaten.ProgressBarVisible = false;
      }
    }

    private void m_ctrlCancelButton_Click(object sender, RoutedEventArgs e)
    {
      if (m_bBuilding)
      {
        Stop = true;
        return;
      }
      Close();
    }
  }
}
