/*
 * Host-facing entry point of the add-on, offering one dockable window and no menu, toolbar or
 * list-view column items. setDatabase does all the work: it reads the process command line, sets
 * the add-on language from the database, keeps it updated, and builds the window, which creates
 * the export view and its services at once. setDatabase must therefore run before addOnWindows is
 * read for the array to contain a window.
 */
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia
{
    public class LorraVia : ITV4AddOn
    {
        private LorraViaWindow m_window;

        /// <inheritdoc />
        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // A new one-element array is built on every read, always wrapping the same window
                // instance.
                return new IAddOnWindow[]
                {
                    this.m_window
                };
            }
        }

        /// <inheritdoc />
        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc />
        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc />
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc />
        public void setDatabase(IBaseDatabase a_baseDatabase)
        {
            // Null when no argument contains "/LorraVia"; an unknown key or a missing serial
            // number throws from here, before any window exists.
            LorraViaCommandLineArguments l_addOnCommandLineArguments =
                LorraViaCommandLineArguments.Parse(System.Environment.GetCommandLineArgs());
            LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);

            // Keeps the add-on language manager in step with the host language. Subscribed before
            // the window's own handler, so the window refreshes its texts in the new language.
            a_baseDatabase.languageChangedEvent += delegate
            {
                LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);
            };

            this.m_window = new LorraViaWindow(a_baseDatabase, l_addOnCommandLineArguments);
        }

        /// <inheritdoc />
        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }

        /// <inheritdoc />
        public void setRegistryPath(string a_strRegistryPath)
        {
        }

        /// <inheritdoc />
        public void startAddOn()
        {
        }

        /// <inheritdoc />
        public void startAddOnsCompleted()
        {
        }
    }
}
