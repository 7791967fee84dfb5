/*
 * WPF dialog that reports the page table type matching whichever radio button the user checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.TWizard.DataModel;

using IXRIRIO.BaseResourceManager;



namespace IXRIRIO.TWizard.Editor
{
	/// <summary>
	/// Interaction logic for CChoosePageClassDialog.xaml
	/// </summary>
	public partial class CChoosePageClassDialog : Window
	{
        public CChoosePageClassDialog()
		{
			// InitializeComponent connects the radio button fields from the XAML, so it must run
			// before pageTableType is read.
			this.InitializeComponent();
		}

        public Type pageTableType
        {
            get
            {
                // IsChecked is a nullable bool, so comparing with true treats null as unchecked;
                // the first checked button in this order wins, and CUserPageTable is returned when
                // none of the four is checked.
                if (m_ctrlOnlinePageRadioButton.IsChecked == true)
                    return typeof(COnlinePageTable);
                else if (m_ctrlUserLevelPageRadioButton.IsChecked == true)
                    return typeof(CUserLevelPageTable);
                else if (m_ctrlResetLayoutPageRadioButton.IsChecked == true)
                    return typeof(CResetLayoutPageTable);
                else if (m_ctrlDirPageRadioButton.IsChecked == true)
                    return typeof(CDirPageTable);
                else
                    return typeof(CUserPageTable);
            }
        }
	}
}
