using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
  /// <summary>
  /// One printed sheet. All positions and sizes are in the units of the print data object's paper
  /// size and margins (hundredths of an inch); the content canvas is scaled to WPF's 1/96 inch.
  /// The text area lies inside the printer margins, below the header (TopTextMargin) and above
  /// the footer (BottomTextMargin). currPosX/currPosY are measured from the text area's top left
  /// corner; the writers place text at the current position, newLine moves down and back to the
  /// left edge.
  /// </summary>
  public class CPrFixedPage
  {
    private const double WPF_PER_UNIT = 96.0 / 100.0;
    private const double DEFAULT_FONT_SIZE = 12.0;
    private const double HEADER_HEIGHT = 40.0;
    private const double FOOTER_HEIGHT = 2 * 18.0;

    private static string s_strLine1 = "";
    private static string s_strLine2 = "";

    private CPrintDataObject m_PrintDaten;
    private FixedPage m_fixedPage;
    private Canvas m_canvas;
    private double m_fontSize = DEFAULT_FONT_SIZE;
    private FontWeight m_fontWeight = FontWeights.Normal;
    private Typeface m_typeface = new Typeface("Arial");
    private List<double> m_tabs = new List<double>() { 0 };

    public CPrFixedPage(CPrintDataObject a_PrintDaten)
    {
      m_PrintDaten = a_PrintDaten;
      m_fixedPage = new FixedPage();
      m_fixedPage.Width = a_PrintDaten.PaperWidth * WPF_PER_UNIT;
      m_fixedPage.Height = a_PrintDaten.PaperHeight * WPF_PER_UNIT;
      m_canvas = new Canvas();
      m_canvas.RenderTransform = new ScaleTransform(WPF_PER_UNIT, WPF_PER_UNIT);
      m_fixedPage.Children.Add(m_canvas);
      TopTextMargin = HEADER_HEIGHT;
      BottomTextMargin = FOOTER_HEIGHT;
      Init();
    }

    /// <summary>Header lines shown on every page made after they are set (device and file).</summary>
    public static void SetLine1(string a_strText) { s_strLine1 = a_strText ?? ""; }
    public static void SetLine2(string a_strText) { s_strLine2 = a_strText ?? ""; }

    public FixedPage fixedPage { get { return m_fixedPage; } }
    public double TopTextMargin { get; set; }
    /// <summary>Space kept free under the text area (footer, and the legend on body pages).</summary>
    public double BottomTextMargin { get; set; }
    public double currPosX { get; set; }
    public double currPosY { get; set; }

    private double left { get { return m_PrintDaten.MarginLeft; } }
    private double top { get { return m_PrintDaten.MarginTop + TopTextMargin; } }
    public double usableWidth { get { return m_PrintDaten.UsableWidth; } }
    public double usableHeight { get { return Math.Max(0, m_PrintDaten.UsableHeight - TopTextMargin - BottomTextMargin); } }
    public double RestX { get { return usableWidth - currPosX; } }
    public double RestY { get { return usableHeight - currPosY; } }

    /// <summary>Back to the top left of the text area; the page's content stays.</summary>
    public void Init()
    {
      currPosX = 0;
      currPosY = 0;
    }

    public void TextDefault()
    {
      m_fontSize = DEFAULT_FONT_SIZE;
      m_fontWeight = FontWeights.Normal;
      m_tabs = new List<double>() { 0 };
    }

    /// <summary>Contents pages indent each heading level by 30.</summary>
    public void SetContentTabs()
    {
      m_tabs = new List<double>();
      for (int i = 0; i < 10; i++) m_tabs.Add(30 * i);
    }

    public void Tab_Goto(int a_nTab)
    {
      if (a_nTab < 0) a_nTab = 0;
      currPosX = a_nTab < m_tabs.Count ? m_tabs[a_nTab] : m_tabs[m_tabs.Count - 1];
    }

    public void CR() { currPosX = 0; }

    public void newLine() { newLine(TextSize("Ag").Height + 4); }

    public void newLine(double a_dHeight)
    {
      currPosX = 0;
      currPosY += a_dHeight;
    }

    public bool IsFirstLine() { return currPosY <= 0; }

    public Size TextSize(string a_strText)
    {
      FormattedText ft = formatted(a_strText ?? "", m_fontSize, m_fontWeight, Brushes.Black);
      return new Size(ft.WidthIncludingTrailingWhitespace, ft.Height);
    }

    private FormattedText formatted(string a_strText, double a_dSize, FontWeight a_weight, Brush a_brush)
    {
      Typeface tf = new Typeface(m_typeface.FontFamily, FontStyles.Normal, a_weight, FontStretches.Normal);
      return new FormattedText(a_strText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, a_dSize, a_brush);
    }

    private TextBlock place(string a_strText, double a_x, double a_y, double a_dSize, FontWeight a_weight, Color a_color)
    {
      TextBlock tb = new TextBlock();
      tb.Text = a_strText ?? "";
      tb.FontFamily = m_typeface.FontFamily;
      tb.FontSize = a_dSize;
      tb.FontWeight = a_weight;
      tb.Foreground = new SolidColorBrush(a_color);
      return (TextBlock)add(tb, a_x, a_y);
    }

    private UIElement add(UIElement a_element, double a_x, double a_y)
    {
      Canvas.SetLeft(a_element, left + a_x);
      Canvas.SetTop(a_element, top + a_y);
      m_canvas.Children.Add(a_element);
      return a_element;
    }

    // --- text at the current position; WriteText and its variants move currPosX past the text

    public void WriteText(string a_strText)
    {
      WriteTextWithAttr(a_strText, m_fontWeight, Colors.Black);
    }

    public void WriteTextWithAttr(string a_strText, FontWeight a_weight)
    {
      WriteTextWithAttr(a_strText, a_weight, Colors.Black);
    }

    public void WriteTextWithAttr(string a_strText, FontWeight a_weight, Color a_color)
    {
      place(a_strText, currPosX, currPosY, m_fontSize, a_weight, a_color);
      currPosX += formatted(a_strText ?? "", m_fontSize, a_weight, Brushes.Black).WidthIncludingTrailingWhitespace;
    }

    public void WriteTextUnderlined(string a_strText)
    {
      TextBlock tb = place(a_strText, currPosX, currPosY, m_fontSize, FontWeights.Bold, Colors.Black);
      tb.TextDecorations = TextDecorations.Underline;
      currPosX += formatted(a_strText ?? "", m_fontSize, FontWeights.Bold, Brushes.Black).WidthIncludingTrailingWhitespace;
    }

    /// <summary>Text wrapped to the rest of the line's width; moves down by its height.</summary>
    public void WriteTextML(string a_strText)
    {
      TextBlock tb = place(a_strText, currPosX, currPosY, m_fontSize, m_fontWeight, Colors.Black);
      tb.TextWrapping = TextWrapping.Wrap;
      tb.Width = RestX;
      currPosY += multiLineHeight(a_strText);
    }

    /// <summary>True when the text, wrapped to the rest of the line's width, does not fit into the rest of the page.</summary>
    public bool CheckTextBlock(string a_strText)
    {
      return multiLineHeight(a_strText) > RestY;
    }

    private double multiLineHeight(string a_strText)
    {
      FormattedText ft = formatted(a_strText ?? "", m_fontSize, m_fontWeight, Brushes.Black);
      ft.MaxTextWidth = Math.Max(1, RestX);
      return ft.Height;
    }

    /// <summary>Text from the current position up to a_dTab, trimmed to fit, then a dotted line to the tab.</summary>
    public void WriteTextWithLine(string a_strText, double a_dTab, TextTrimming a_trimming)
    {
      double width = Math.Max(0, a_dTab - currPosX - 4);
      TextBlock tb = place(a_strText, currPosX, currPosY, m_fontSize, m_fontWeight, Colors.Black);
      tb.TextTrimming = a_trimming;
      tb.Width = width;
      Size size = TextSize(a_strText);
      double lineStart = currPosX + Math.Min(size.Width, width) + 4;
      if (lineStart < a_dTab)
      {
        Line line = new Line() { X1 = 0, Y1 = 0, X2 = a_dTab - lineStart, Y2 = 0, Stroke = Brushes.Black, StrokeThickness = 1 };
        line.StrokeDashArray = new DoubleCollection() { 1, 3 };
        add(line, lineStart, currPosY + size.Height - 3);
      }
      currPosX = a_dTab;
    }

    /// <summary>A framed row of the usable width and a_dHeight with the text inside (a separator).</summary>
    public void WriteTextWithBorder(string a_strText, double a_dHeight)
    {
      Border border = new Border() { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Width = usableWidth, Height = a_dHeight };
      TextBlock tb = new TextBlock() { Text = a_strText ?? "", FontFamily = m_typeface.FontFamily, FontSize = m_fontSize, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 0, 2, 0) };
      border.Child = tb;
      add(border, 0, currPosY);
    }

    // --- raw writers: relative to the current position, which stays

    public void WriteTextRaw(string a_strText, double a_dx, double a_dy)
    {
      place(a_strText, currPosX + a_dx, currPosY + a_dy, m_fontSize, m_fontWeight, Colors.Black);
    }

    public void WriteTextRawTrim(string a_strText, double a_dx, double a_dy, double a_dWidth)
    {
      TextBlock tb = place(a_strText, currPosX + a_dx, currPosY + a_dy, m_fontSize, m_fontWeight, Colors.Black);
      tb.TextTrimming = TextTrimming.CharacterEllipsis;
      tb.Width = Math.Max(0, a_dWidth);
    }

    /// <summary>Right-aligned in a field a_dWidth wide that starts at the current position.</summary>
    public void WriteValueRaw(string a_strText, double a_dWidth)
    {
      WriteValueRaw(a_strText, a_dWidth, 0, 0);
    }

    public void WriteValueRaw(string a_strText, double a_dWidth, double a_dx, double a_dy)
    {
      TextBlock tb = place(a_strText, currPosX + a_dx, currPosY + a_dy, m_fontSize, m_fontWeight, Colors.Black);
      tb.Width = Math.Max(0, a_dWidth);
      tb.TextAlignment = TextAlignment.Right;
    }

    public void WriteValueRawTrim(string a_strText, double a_dWidth, double a_dx, double a_dy)
    {
      TextBlock tb = place(a_strText, currPosX + a_dx, currPosY + a_dy, m_fontSize, m_fontWeight, Colors.Black);
      tb.Width = Math.Max(0, a_dWidth);
      tb.TextAlignment = TextAlignment.Right;
      tb.TextTrimming = TextTrimming.CharacterEllipsis;
    }

    public void WriteLineV(double a_x, double a_y, double a_dLength, double a_dThickness)
    {
      add(new Line() { X1 = 0, Y1 = 0, X2 = 0, Y2 = a_dLength, Stroke = Brushes.Black, StrokeThickness = a_dThickness }, a_x, a_y);
    }

    public void WriteLineH(double a_x, double a_y, double a_dLength, double a_dThickness)
    {
      add(new Line() { X1 = 0, Y1 = 0, X2 = a_dLength, Y2 = 0, Stroke = Brushes.Black, StrokeThickness = a_dThickness }, a_x, a_y);
    }

    // --- titles

    /// <summary>The large centred title of a page (the contents heading).</summary>
    public void Title1(string a_strText)
    {
      centered(a_strText, 24);
    }

    /// <summary>The centred device name on the cover.</summary>
    public void Title2(string a_strText)
    {
      centered(a_strText, 20);
    }

    private void centered(string a_strText, double a_dSize)
    {
      double width = formatted(a_strText ?? "", a_dSize, FontWeights.Bold, Brushes.Black).WidthIncludingTrailingWhitespace;
      place(a_strText, Math.Max(0, (usableWidth - width) / 2), currPosY, a_dSize, FontWeights.Bold, Colors.Black);
    }

    public void TitleLeftUnderlined(string a_strText)
    {
      TextBlock tb = place(a_strText, currPosX, currPosY, 16, FontWeights.Bold, Colors.Black);
      tb.TextDecorations = TextDecorations.Underline;
    }

    /// <summary>A separator line across the text area at the current height.</summary>
    public void Trennzeile()
    {
      WriteLineH(0, currPosY, usableWidth, 1);
    }

    // --- elements

    public void AddImage(Image a_image, double a_dx, double a_dy)
    {
      add(a_image, currPosX + a_dx, currPosY + a_dy);
    }

    public void ShowUIElement(FrameworkElement a_element, double a_dWidth, double a_dHeight)
    {
      a_element.Width = a_dWidth;
      a_element.Height = a_dHeight;
      add(a_element, currPosX, currPosY);
    }

    /// <summary>The element inside a frame of the given size.</summary>
    public void ShowUIElementWithRect(FrameworkElement a_element, double a_dWidth, double a_dHeight)
    {
      Border border = new Border() { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Width = a_dWidth, Height = a_dHeight };
      border.Child = a_element;
      add(border, currPosX, currPosY);
    }

    /// <summary>The size the element wants within the rest of the page.</summary>
    public Size CheckUIElement(FrameworkElement a_element)
    {
      a_element.Measure(new Size(RestX, Math.Max(0, RestY)));
      return a_element.DesiredSize;
    }

    // --- header, legend and footer, outside the text area

    public void ShowHeader()
    {
      double y = m_PrintDaten.MarginTop;
      TextBlock line1 = new TextBlock() { Text = s_strLine1, FontFamily = m_typeface.FontFamily, FontSize = 10 };
      TextBlock line2 = new TextBlock() { Text = s_strLine2, FontFamily = m_typeface.FontFamily, FontSize = 10 };
      Canvas.SetLeft(line1, left); Canvas.SetTop(line1, y);
      Canvas.SetLeft(line2, left); Canvas.SetTop(line2, y + 14);
      m_canvas.Children.Add(line1);
      m_canvas.Children.Add(line2);
      Line line = new Line() { X1 = 0, Y1 = 0, X2 = usableWidth, Y2 = 0, Stroke = Brushes.Black, StrokeThickness = 1 };
      Canvas.SetLeft(line, left); Canvas.SetTop(line, y + HEADER_HEIGHT - 8);
      m_canvas.Children.Add(line);
    }

    /// <summary>The legend, just above the footer.</summary>
    public void ShowCaption(FrameworkElement a_caption)
    {
      double height = double.IsNaN(a_caption.Height) ? 0 : a_caption.Height;
      Canvas.SetLeft(a_caption, left);
      Canvas.SetTop(a_caption, m_PrintDaten.MarginTop + m_PrintDaten.UsableHeight - FOOTER_HEIGHT - height);
      m_canvas.Children.Add(a_caption);
    }

    /// <summary>The footer: a_strText ends with the word "page", followed by "x / n"; the user level at the right.</summary>
    public void FootPagination(string a_strText, int a_nPage, int a_nTotal, string a_strUserLevel)
    {
      double y = m_PrintDaten.MarginTop + m_PrintDaten.UsableHeight - FOOTER_HEIGHT + 8;
      Line line = new Line() { X1 = 0, Y1 = 0, X2 = usableWidth, Y2 = 0, Stroke = Brushes.Black, StrokeThickness = 1 };
      Canvas.SetLeft(line, left); Canvas.SetTop(line, y - 4);
      m_canvas.Children.Add(line);
      TextBlock text = new TextBlock() { Text = a_strText + a_nPage + " / " + a_nTotal, FontFamily = m_typeface.FontFamily, FontSize = 10 };
      Canvas.SetLeft(text, left); Canvas.SetTop(text, y);
      m_canvas.Children.Add(text);
      TextBlock level = new TextBlock() { Text = a_strUserLevel ?? "", FontFamily = m_typeface.FontFamily, FontSize = 10, Width = usableWidth, TextAlignment = TextAlignment.Right };
      Canvas.SetLeft(level, left); Canvas.SetTop(level, y);
      m_canvas.Children.Add(level);
    }

    public void RemoveItems()
    {
      m_canvas.Children.Clear();
    }
  }
}
