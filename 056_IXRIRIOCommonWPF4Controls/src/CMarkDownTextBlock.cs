/*
 * Renders a small markdown subset into the TextBlock's inlines each time markDownText changes, and
 * the control's users learn of link clicks through hyperlinkClicked.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXRIRIO.CommonWPF4Controls
{
    /// <summary>
    /// A text block for help texts in a small markdown: [text](url) is a link, **text** is bold, and
    /// line breaks are kept. A click on a link raises hyperlinkClicked with its url.
    /// </summary>
    public class CMarkDownTextBlock : TextBlock
    {
        public class CHyperlinkClickedEventArgs : EventArgs
        {
            public string url { get; private set; }

            public CHyperlinkClickedEventArgs(string a_strUrl)
            {
                url = a_strUrl;
            }
        }

        public event EventHandler<CHyperlinkClickedEventArgs> hyperlinkClicked;

        public static readonly DependencyProperty markDownTextProperty = DependencyProperty.Register("markDownText", typeof(string), typeof(CMarkDownTextBlock),
            new PropertyMetadata(null, (d, e) => ((CMarkDownTextBlock)d).parse((string)e.NewValue)));

        public string markDownText
        {
            get { return (string)GetValue(markDownTextProperty); }
            set { SetValue(markDownTextProperty, value); }
        }

        public CMarkDownTextBlock()
        {
            TextWrapping = TextWrapping.Wrap;
            MaxWidth = 400;
            Padding = new Thickness(6);
            Background = SystemColors.InfoBrush;
        }

        private void parse(string a_strText)
        {
            Inlines.Clear();
            // The capture group keeps the delimiters in the split result, so "a **b** c" yields "a
            // ", "**b**" and " c", and a "\r\n" break stays its own part; null is treated as empty
            // text.
            foreach (string strPart in Regex.Split(a_strText ?? "", @"(\[[^\]]*\]\([^)]*\)|\*\*[^*]*\*\*|\r?\n)"))
            {
                Match link = Regex.Match(strPart, @"^\[([^\]]*)\]\(([^)]*)\)$");
                if (link.Success)
                {
                    string strUrl = link.Groups[2].Value;
                    Hyperlink hyperlink = new Hyperlink(new Run(link.Groups[1].Value));
                    // Each handler captures its own strUrl, so every link reports its own url.
                    hyperlink.Click += (s, e) => hyperlinkClicked?.Invoke(this, new CHyperlinkClickedEventArgs(strUrl));
                    Inlines.Add(hyperlink);
                }
                else if (strPart.StartsWith("**") && strPart.EndsWith("**") && strPart.Length >= 4)
                {
                    Inlines.Add(new Bold(new Run(strPart.Substring(2, strPart.Length - 4))));
                }
                else if (strPart.EndsWith("\n"))
                {
                    Inlines.Add(new LineBreak());
                }
                else if (strPart.Length > 0)
                {
                    Inlines.Add(new Run(strPart));
                }
            }
        }
    }
}
