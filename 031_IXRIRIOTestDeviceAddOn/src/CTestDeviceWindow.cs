/*
 * Builds a panel that copies the parameter nodes in the host's current tree selection into an
 * observable list of test entries, then starts one of three tests on a snapshot of that list. The
 * list view binds each entry's name and testResult, so results show up as a test writes them.
 * setDatabase has to run before any button is used, because takeSelection reads the remote control
 * and every test is given the database. run clears the old results, subscribes to the new test's
 * progress event, disables the test buttons and calls execute; a progress event with null text
 * ends the run and re-enables them. The seed box and the restart check box are used only by the
 * random-write test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// The device test panel: takes the parameters of the tree nodes selected in the host (with
    /// their children) as test entries, runs the defaults, random-write or range test on them and
    /// lists each entry's result and the test's progress.
    /// </summary>
    public class CTestDeviceWindow : UserControl, IAddOnWindow
    {
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Each test gets a ToList copy of this list, so the list handed to a running test does not
        /// change if the selection is taken again meanwhile.
        /// </summary>
        private readonly ObservableCollection<CTreeNodeTestEntry> m_entries = new ObservableCollection<CTreeNodeTestEntry>();
        private readonly TextBlock m_ctrlProgressTextBlock = new TextBlock() { Margin = new Thickness(2) };
        private readonly TextBox m_ctrlSeedTextBox = new TextBox() { Width = 60, Text = "1", Margin = new Thickness(2) };
        private readonly CheckBox m_ctrlRestartCheckBox = new CheckBox() { Content = "Neustart", IsChecked = true, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Filled by button() with every button except the selection button; these are the buttons
        /// that run() switches off.
        /// </summary>
        private readonly List<Button> m_testButtons = new List<Button>();

        public CTestDeviceWindow()
        {
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal };
            buttons.Children.Add(button("Auswahl übernehmen", takeSelection));
            buttons.Children.Add(button("Defaultwerte", () => run(new CDefaultValuesTest(m_entries.ToList(), m_database))));
            buttons.Children.Add(button("Zufallswerte", () =>
            {
                int nSeed;
                // If the text is not an integer, TryParse sets nSeed to 0, so "abc" or an empty
                // box runs the test with seed 0.
                int.TryParse(m_ctrlSeedTextBox.Text, out nSeed);
                // IsChecked is a bool?, so comparing with true turns null (indeterminate) into
                // false.
                run(new CRandomWriteTest(nSeed, m_entries.ToList(), m_database, m_ctrlRestartCheckBox.IsChecked == true));
            }));
            buttons.Children.Add(m_ctrlSeedTextBox);
            buttons.Children.Add(m_ctrlRestartCheckBox);
            buttons.Children.Add(button("Bereiche", () => run(new CRangesTest(m_entries.ToList(), m_database))));

            GridView view = new GridView();
            // The binding paths are property names of CTreeNodeTestEntry; testResult raises
            // PropertyChanged, so the cells update while a test is running.
            view.Columns.Add(new GridViewColumn() { Header = "Parameter", DisplayMemberBinding = new Binding("name"), Width = 200 });
            view.Columns.Add(new GridViewColumn() { Header = "Ergebnis", DisplayMemberBinding = new Binding("testResult"), Width = 400 });
            ListView list = new ListView() { ItemsSource = m_entries, View = view };

            // buttons and the progress text are docked first, so the list, added last, fills the
            // remaining space (LastChildFill is true by default).
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(m_ctrlProgressTextBlock, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(m_ctrlProgressTextBlock);
            panel.Children.Add(list);
            Content = panel;
        }

        private Button button(string a_strText, Action a_action)
        {
            Button button = new Button() { Content = a_strText, Margin = new Thickness(2) };
            button.Click += delegate { a_action(); };
            // The selection button is recognised by its caption. If the caption changes here but
            // not in the constructor, that button is also disabled during tests.
            if (a_strText != "Auswahl übernehmen") m_testButtons.Add(button);
            return button;
        }

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            // takeSelection reads m_applicationRemoteControl, so it stays null until this method
            // has run.
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
        }

        /// <summary>Every parameter node among the selected nodes and their descendants, once each.</summary>
        private void takeSelection()
        {
            m_entries.Clear();
            // Ids already added, shared across all selected roots, so a node that is reached
            // twice, e.g. selected together with its parent folder, becomes one entry.
            HashSet<int> ids = new HashSet<int>();
            foreach (IBaseTreeNode node in m_applicationRemoteControl.currentSelectedTreeNodes)
            {
                addNodes(node, ids);
            }
        }

        private void addNodes(IBaseTreeNode a_node, HashSet<int> a_ids)
        {
            // Nodes without a parameter are skipped but their children are still walked. Because
            // of &&, the ids of such nodes are never recorded.
            if (a_node.treeItemParameter != null && a_ids.Add(a_node.id))
            {
                m_entries.Add(new CTreeNodeTestEntry(a_node));
            }
            foreach (IBaseTreeNode child in a_node.childNodes)
            {
                addNodes(child, a_ids);
            }
        }

        /// <summary>Runs a test; its buttons stay off until it reports the end (a null progress text).</summary>
        private void run(CBaseTest a_test)
        {
            // Clears the results of the previous run so that no stale "OK" stays next to an entry
            // the new test does not reach.
            foreach (CTreeNodeTestEntry entry in m_entries) entry.testResult = "";
            a_test.progressEvent += (s, e) =>
            {
                // A null text is the end signal: it blanks the progress line and turns the test
                // buttons back on.
                m_ctrlProgressTextBlock.Text = e.progressText ?? "";
                if (e.progressText == null) m_testButtons.ForEach(b => b.IsEnabled = true);
            };
            // Buttons are disabled before execute. If the test reported its end synchronously
            // inside execute, the reverse order would leave them disabled for good.
            m_testButtons.ForEach(b => b.IsEnabled = false);
            a_test.execute();
        }

        /// <summary>
        /// Fixed values the host reads through IAddOnWindow; guid returns the same value on every
        /// call.
        /// </summary>
        public Guid guid { get { return new Guid("5B0F6E0C-3E0B-4C63-9B7E-1D1C1A7E3101"); } }
        public TDockSituations defaultDock { get { return TDockSituations.bottom; } }
        public TDockSituations allowedDocking { get { return TDockSituations.allowAny; } }
        public Guid mergeWithWindow { get { return Guid.Empty; } }
        public int order { get { return 1003; } }
        public FrameworkElement frameworkElement { get { return this; } }
        public string windowTitle { get { return "Gerätetest"; } }
        public Size requestedSize { get { return new Size(600, 300); } }
        public event EventHandler visiblityRequestedEvent;
    }
}
