/*
 * Layout control that extends the base layout manager with three wizard element types: wait
 * animations, media players and choices. A choice is built from a CChoiceTable as radio buttons or
 * a combo box, with each option's content produced by the base entry parser. A user selection
 * writes the option's entry id back to the table's currentValue and raises choiceChangedEvent.
 * Other entry types fall through to the base implementation, and
 * forceAllVisibletyConditionsToFalse overrides visibility evaluation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    public class CTWizardUserPageControl : CBaseLayoutManagerControl
    {
        public event EventHandler choiceChangedEvent;

        /// <summary>
        /// When true, updateVisiblityConditions sets every visibility condition to false instead of
        /// evaluating them.
        /// </summary>
        public bool forceAllVisibletyConditionsToFalse { get; set; }

        protected override FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            a_bVolatile = false;
            a_nAddChildrenCount = 0;

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.WaitAnimation)
            {
                // The entry value is cast directly to int and used as the animation's round time.
                return new CWaitAnimation { roundTime = (int)a_entry.Value.entryValue };
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.Choice)
            {

                if (a_entry.Value.entryValue == null)
                    throw new Exception("Missing Choice Table");

                CChoiceTable choiceTable = (CChoiceTable)a_entry.Value.entryValue;

                FrameworkElement choiceElement;

                // More than three rows become a ComboBox, otherwise radio buttons: four options
                // give a drop-down, three give three radio buttons.
                if (choiceTable.table.rowCount > 3)
                {
                    choiceElement = this.makeComboboxChoice(choiceTable, this.m_strImageDirectory);
                }
                else
                {
                    choiceElement = this.makeRadioComboxChoice(choiceTable, this.m_strImageDirectory);
                }
                // Marks the option whose id equals the table's current value.
                this.updateChoice(choiceTable, choiceElement);
                return choiceElement;
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                CMediaPlayer mediaPlayerNode = new CMediaPlayer();

                this.setValueForFrameworkElement(mediaPlayerNode, a_entry);

                // Marks the element volatile when the value resolver reports its raw path text as
                // volatile.
                a_bVolatile = m_valueResolver.isVolatile(((CLString)a_entry.Value.entryValue).rawValue);

                return mediaPlayerNode;
            }


            return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);

        }

        protected override void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {
            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.MediaPlayer)
            {
                String strPath = m_valueResolver.parseText(((CLString)a_entry.Value.entryValue).rawValue, true);
                if (!strPath.ToLower().StartsWith("http://") && !strPath.ToLower().StartsWith("https://"))
                    strPath = System.IO.Path.Combine(m_strImageDirectory, strPath);

                ((CMediaPlayer)a_frameworkElement).openFile(strPath);
            }

            // Base handling still runs after the media file is opened.
            base.setValueForFrameworkElement(a_frameworkElement, a_entry);

        }

        // CHOICE 
        private FrameworkElement makeRadioComboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            // The table is kept in the panel's Tag so the Checked handler can reach it from any
            // button's parent.
            StackPanel choiceNode = new StackPanel();
            choiceNode.Tag = a_choiceTable;

            int nAddChildrenCount;
            foreach (CLayoutTableEntry entry in a_choiceTable.layoutEntries)
            {
                // Each option must produce one element with no pending children; panels that
                // expect child entries, or decorators, throw.
                FrameworkElement innerChoiceNode = this.parseFrameworkElementEntry(entry, out nAddChildrenCount);
                if (nAddChildrenCount != 0)
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");

                if (innerChoiceNode == null)
                    throw new ArgumentException(entry.layoutEntryType + " is not valid in a CHOICE");


                RadioButton radBut = new RadioButton();
                radBut.Margin = new Thickness(0, 0, 0, 10);

                radBut.Checked += new RoutedEventHandler(ChoiceRadioButton_Checked);
                // The entry id is the value written to currentValue when this button is checked.
                radBut.Tag = entry.id;
                radBut.Content = innerChoiceNode;

                choiceNode.Children.Add(radBut);

            }

            return choiceNode;
        }

        private void updateChoice(CChoiceTable a_choiceTable, FrameworkElement a_choiceElement)
        {
            if (a_choiceElement is StackPanel)
            {
                foreach (RadioButton but in ((StackPanel)a_choiceElement).Children)
                {
                    // Checking a button here raises ChoiceRadioButton_Checked, which writes the
                    // same id back and raises choiceChangedEvent.
                    but.IsChecked = ((int)but.Tag) == a_choiceTable.currentValue;
                }
            }

            if (a_choiceElement is ComboBox)
            {
                foreach (ComboBoxItem comboBoxItem in ((ComboBox)a_choiceElement).Items)
                {
                    // Selects the item whose tag matches the current value; with no match, the
                    // selection is left unchanged.
                    if ((int)comboBoxItem.Tag == a_choiceTable.currentValue)
                    {
                        ((ComboBox)a_choiceElement).SelectedItem = comboBoxItem;
                    }
                }
            }
        }

        private void ChoiceRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radBut = (RadioButton)sender;
            CChoiceTable choiceTable = ((StackPanel)radBut.Parent).Tag as CChoiceTable;


            // Writing currentValue also stores it in the registry once CChoiceTable has a
            // persistence key.
            choiceTable.currentValue = (int)radBut.Tag;
            this.onChoiceChanged();

        }

        private FrameworkElement makeComboboxChoice(CChoiceTable a_choiceTable, string a_strDirectory)
        {
            ComboBox comboBox = new ComboBox();

            comboBox.Tag = a_choiceTable;
            comboBox.SelectionChanged += new SelectionChangedEventHandler(combobox_SelectionChanged);

            int nAddChildrenCount;
            foreach (CLayoutTableEntry entry in a_choiceTable.layoutEntries)
            {
                FrameworkElement innerChoiceNode = this.parseFrameworkElementEntry(entry, out nAddChildrenCount);
                if (nAddChildrenCount != 0)
                    throw new Exception("Panels without PanelTable or Decorator like Borders or scrollviewer are not allowed in a CHOICE.");

                if (innerChoiceNode == null)
                    throw new ArgumentException(entry.layoutEntryType + " is not valid in a CHOICE");


                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Margin = new Thickness(0, 2, 0, 2);

                comboBoxItem.Tag = entry.id;
                comboBoxItem.Content = innerChoiceNode;

                comboBox.Items.Add(comboBoxItem);

                // Pre-selects the option matching the current value while items are added, so
                // updateChoice finds it already selected.
                if (entry.id == a_choiceTable.currentValue)
                {
                    comboBox.SelectedItem = comboBoxItem;
                }

            }

            return comboBox;


        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboxBox = (ComboBox)sender;
            // The selected item's tag holds the option's entry id.
            int nCurrentValue = (int)((ComboBoxItem)comboxBox.SelectedItem).Tag;
            CChoiceTable choiceTable = (CChoiceTable)comboxBox.Tag;

            choiceTable.currentValue = nCurrentValue;

            this.onChoiceChanged();
        }
        private void onChoiceChanged()
        {
            if (this.choiceChangedEvent != null)
                this.choiceChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Either forces every visibility condition false or defers to the base evaluation.
        /// </summary>
        protected override void updateVisiblityConditions()
        {
            if (this.forceAllVisibletyConditionsToFalse)
            {
                foreach (CConditionEvaluator visibilityCondition in this.m_visibilityConditions)
                {
                    visibilityCondition.setCurrentValue(false);
                }
            }
            else
            {
                base.updateVisiblityConditions();
            }
        }
    }
}
