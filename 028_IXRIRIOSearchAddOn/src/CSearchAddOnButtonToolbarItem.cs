/*
 * Builds the search button for the search toolbar: an 18-pixel image loaded from a XAML resource
 * dictionary packed with the add-on. The text-box item enables the button and handles its clicks
 * through toolBarItem. After setDatabase, each language change reloads translations, retranslates
 * the button and raises PropertyChanged for toolBarTitle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.SearchAddOn
{
	public class CSearchAddOnButtonToolbarItem : IAddOnToolBarItem, INotifyPropertyChanged
	{
		FrameworkElement m_frameworkElement = null;
        IBaseDatabase m_database = null;
        CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");
		#region IAddOnToolBarItem Members

		public string toolBarName
		{
			get
			{
				return "m_ctrlSearchToolBar";
			}
		}

		public string toolBarTitle
		{
			get
			{
                return m_rm.getString("strToolBarTitle");
			}
		}

		public string nextName
		{
			get
			{
				return null;
			}
		}

		public int nextOffset
		{
			get
			{
				return 0;
			}
		}

		public int order
		{
			get
			{
				// 101 places this item right after the text box item, which reports 100.
				return 101;
			}
		}

		public FrameworkElement toolBarItem
		{
			get
			{
                return m_frameworkElement;
			}
		}

		#endregion

        #region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public CSearchAddOnButtonToolbarItem()
        {
            Button searchButton = new Button();
            searchButton.Name = "m_ctrlSearchButton";

            searchButton.Resources = new ResourceDictionary();
            // The dictionary must be loaded before FindResource below, which throws when the
            // "searchImage" key cannot be found.
            searchButton.Resources.Source = new Uri(@"pack://application:,,,/SearchAddOn;Component/images/Search.xaml");

            Image buttonImage = new Image();
            buttonImage.Source = searchButton.FindResource("searchImage") as ImageSource;

            buttonImage.Height = 18;
            buttonImage.Width = 18;
            buttonImage.VerticalAlignment = VerticalAlignment.Center;

            searchButton.Content = buttonImage;
            m_frameworkElement = searchButton;
        }

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            // Calling the handler once directly translates the button and title for the current
            // language at once, not only on the next change.
            m_database_languageChangedEvent(null, EventArgs.Empty);
        }

        void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_frameworkElement);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("toolBarTitle"));
            }
        }
	}
}
