using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.SyneMex
{
    /// <summary>One bit (or bit pattern) of a bit field and its text.</summary>
    public class CBitFieldEntry
    {
        public CBitFieldEntry(int a_nValue, string a_strText)
        {
            value = a_nValue;
            text = a_strText;
        }

        public int value { get; private set; }
        public string text { get; private set; }
    }

    /// <summary>
    /// Edits a bit field: an entry outside the masks is a check box of its own; the entries that
    /// lie in one mask exclude each other (radio buttons: the mask's bits take that entry's
    /// pattern). Bits that no entry names keep their value.
    /// </summary>
    public class CBitFieldDialog : Window
    {
        private readonly List<KeyValuePair<ToggleButton, CBitFieldEntry>> m_buttons = new List<KeyValuePair<ToggleButton, CBitFieldEntry>>();
        private readonly int m_nValue;
        private readonly int m_nEditedBits;

        public CBitFieldDialog(CBitFieldEntry[] a_entries, int[] a_masks, int a_nValue, string a_strTitle)
        {
            Title = a_strTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_nValue = a_nValue;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (CBitFieldEntry entry in a_entries)
            {
                int nMask = a_masks.FirstOrDefault(m => (m & entry.value) == entry.value && entry.value != 0);
                ToggleButton button;
                if (nMask != 0)
                {
                    button = new RadioButton { GroupName = "mask" + nMask, IsChecked = (a_nValue & nMask) == entry.value };
                    m_nEditedBits |= nMask;
                }
                else
                {
                    button = new CheckBox { IsChecked = (a_nValue & entry.value) == entry.value && entry.value != 0 };
                    m_nEditedBits |= entry.value;
                }
                button.Content = entry.text;
                button.Margin = new Thickness(0, 2, 0, 2);
                panel.Children.Add(button);
                m_buttons.Add(new KeyValuePair<ToggleButton, CBitFieldEntry>(button, entry));
            }
            panel.Children.Add(CEditTimeSpanWPFDlg.okCancel(this, () => true));
            Content = panel;
        }

        public int getValue()
        {
            int nValue = m_nValue & ~m_nEditedBits;
            foreach (KeyValuePair<ToggleButton, CBitFieldEntry> button in m_buttons)
            {
                if (button.Key.IsChecked == true)
                    nValue |= button.Value.value;
            }
            return nValue;
        }
    }
}
