/*
 * Adapts one monitoring parameter item to a list-view row whose cells hold lists of values. Pre,
 * active and expected values are stored as raw string lists and shown as comma-separated processed
 * text. getProcessedStringFromRawList and getRawListFromProcessedString convert each element
 * through the tree node's parameter definition, keeping ".." ranges and a "<" or ">" marker. The
 * single-value members of IAutoTestAddOnListViewEntry all throw NotSupportedException, so views
 * must use the list properties instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
    {
    class CMonitoringListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry
        {
        /// <summary>
        /// The same object as baseParameter, kept with its concrete type for the value lists and
        /// the timeout.
        /// </summary>
        private CMonitoringParameterItem m_monitoringParameter;

        #region processedActiveValues Property
        /// <summary>
        /// The getter converts the stored raw list to text on every read. The setter parses the
        /// text into a new raw list that replaces the old one. The expected and pre values work the
        /// same way.
        /// </summary>
        public string processedActiveValues
            {
            get
                {
                return this.getProcessedStringFromRawList(this.m_monitoringParameter.activeValues);
                }
            set
                {
                this.m_monitoringParameter.activeValues = this.getRawListFromProcessedString(value);
                }
            }
        #endregion //processedActiveValues Property

        #region processedExpectedValues Property
        public string processedExpectedValues
            {
            get
                {
                return this.getProcessedStringFromRawList(this.m_monitoringParameter.expectedValues);
                }
            set
                {
                this.m_monitoringParameter.expectedValues = this.getRawListFromProcessedString(value);
                }
            }
        #endregion //processedExpectedValues Property

        #region processedPreValues Property
        public string processedPreValues
            {
            get
                {
                return this.getProcessedStringFromRawList(this.m_monitoringParameter.preValues);
                }
            set
                {
                this.m_monitoringParameter.preValues = this.getRawListFromProcessedString(value);
                }
            }
        #endregion //processedPreValues Property

        #region rawActiveValues Property
        /// <summary>
        /// Raw access with no conversion. The processed properties read and replace these same
        /// lists.
        /// </summary>
        public IList<string> rawActiveValues
            {
            get
                {
                return this.m_monitoringParameter.activeValues;
                }
            set
                {
                this.m_monitoringParameter.activeValues = value;
                }
            }
        #endregion //rawActiveValues Property

        #region rawExpectedValues Property
        public IList<string> rawExpectedValues
            {
            get
                {
                return this.m_monitoringParameter.expectedValues;
                }
            set
                {
                this.m_monitoringParameter.expectedValues = value;
                }
            }
        #endregion //rawExpectedValues Property

        #region rawPreValues Property
        public IList<string> rawPreValues
            {
            get
                {
                return this.m_monitoringParameter.preValues;
                }
            set
                {
                this.m_monitoringParameter.preValues = value;
                }
            }
        #endregion //rawPreValues Property

        #region timeOut Property
        /// <summary>
        /// Shown as text. The setter uses int.Parse, so an empty or non-numeric entry throws
        /// FormatException and a number that is too large throws OverflowException; in both cases
        /// the stored timeout stays unchanged.
        /// </summary>
        public string timeOut
            {
            get
                {
                return this.m_monitoringParameter.timeOut.ToString();
                }
            set
                {
                this.m_monitoringParameter.timeOut = int.Parse(value);
                }
            }
        #endregion //timeOut Property

        /// <summary>
        /// The tree node supplies the parameter definition used by every conversion and by
        /// determineCellTemplateType, so it needs a treeItemParameter.
        /// </summary>
        public CMonitoringListViewEntry(IBaseTreeNode a_treeNode, CMonitoringParameterItem a_monitoringParameter)
            : base(a_monitoringParameter)
            {
            this.treeNode = a_treeNode;
            this.m_monitoringParameter = a_monitoringParameter;
            }

        #region frameworkElement Property
        public FrameworkElement frameworkElement
            {
            get;
            set;
            }
        #endregion //frameworkElement Property

        #region hasValidEntries Property
        /// <summary>
        /// Throws instead of answering. determineCellTemplateType in this class does not consult
        /// it.
        /// </summary>
        public bool hasValidEntries
            {
            get
                {
                throw new NotSupportedException();
                }
            }
        #endregion //hasValidEntries Property

        #region parameter Property
        public IAutoTestAddOnParameter parameter
            {
            get
                {
                return this.baseParameter;
                }
            }
        #endregion //parameter Property

        #region processedValue Property
        /// <summary>
        /// Throws NotSupportedException on both read and write. processedComboValue and rawValue
        /// below behave the same way.
        /// </summary>
        public string processedValue
            {
            get
                {
                throw new NotSupportedException();
                }
            set
                {
                throw new NotSupportedException();
                }
            }
        #endregion //processedValue Property

        #region processedComboValue Property
        public string processedComboValue
            {
            get
                {
                throw new NotSupportedException();
                }
            }
        #endregion //processedComboValue Property

        #region rawValue Property
        public string rawValue
            {
            get
                {
                throw new NotSupportedException();
                }
            set
                {
                throw new NotSupportedException();
                }
            }
        #endregion //rawValue Property

        #region treeNode Property
        public IBaseTreeNode treeNode
            {
            get;
            private set;
            }
        #endregion //treeNode Property

        /// <summary>
        /// Unlike the configuration entry, any combo parameter gets a combo-box cell without its
        /// linked table being checked.
        /// </summary>
        public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
            {
            if (this.treeNode.treeItemParameter is CComboParameter)
                {
                return EAutoTestAddOnEntryCellTemplateType.ComboBox;
                }
            return EAutoTestAddOnEntryCellTemplateType.TextBox;
            }

        /// <summary>
        /// Converts each raw element on its own and joins the results with commas. An element
        /// holding exactly one ".." converts both ends, so raw "1..5" becomes processed(1) + ".." +
        /// processed(5). An element with more ".." pieces goes through the single-value path as a
        /// whole.
        /// </summary>
        private string getProcessedStringFromRawList(IList<string> a_rawValues)
            {
            List<string> l_processedValues = new List<string>();
            string[] l_values;
            string l_strPrefix = string.Empty;
            string l_strTemp = string.Empty;
            // A null list throws here, because foreach cannot enumerate null.
            foreach (string l_rawValue in a_rawValues)
                {
                l_values = l_rawValue.Split(new string[] { ".." }, StringSplitOptions.None);
                if (l_values.Length == 2)
                    {
                    l_processedValues.Add((string)this.treeNode.treeItemParameter.getProcessedFromRaw(l_values[0]) + ".." + (string)this.treeNode.treeItemParameter.getProcessedFromRaw(l_values[1]));
                    }
                else
                    {
                    // The prefix resets for each element, and ">" wins if both marks appear.
                    // Replace then removes every copy of the chosen mark, so raw "<20" is
                    // converted as "20" and shown as "<" + processed(20).
                    l_strPrefix = string.Empty;
                    if (l_rawValue.Contains("<"))
                        {
                        l_strPrefix = "<";
                        }
                    if (l_rawValue.Contains(">"))
                        {
                        l_strPrefix = ">";
                        }

                    // Empty raw elements are skipped, so they disappear from the shown text.
                    if (!string.IsNullOrEmpty(l_rawValue))
                        {
                        l_strTemp = l_strPrefix != string.Empty ? l_rawValue.Replace(l_strPrefix, string.Empty) : l_rawValue;
                        l_strTemp = (string)this.treeNode.treeItemParameter.getProcessedFromRaw(l_strTemp);
                        l_processedValues.Add(l_strPrefix + l_strTemp);
                    }
                    }
                }

            return string.Join(",", l_processedValues);
            }

        /// <summary>
        /// Splits the text on commas, dropping empty pieces, then converts by parameter kind. Combo
        /// parameters are refused with ArgumentException. A string parameter starts from the pieces
        /// unchanged. Value parameters convert each piece. A parameter that is neither a string nor
        /// a value parameter gets an empty list.
        /// </summary>
        private IList<string> getRawListFromProcessedString(string a_strProcessedValues)
            {
            List<string> l_rawValues = new List<string>();
            List<string> l_processedValues = new List<string>(a_strProcessedValues.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));

            if (this.treeNode.treeItemParameter is CComboParameter)
                {
                //If this happens, something on the Front/Data Binding has failed
                throw new System.ArgumentException("ComboBox processed values can not be converted!");
            }

            if (this.treeNode.treeItemParameter is CStringParameter)
                {
                l_rawValues = l_processedValues;
                }

            string[] l_subProcessedValues;
            string l_strPrefix = string.Empty;
            string l_strTemp = string.Empty;
            try
                {
                if (this.treeNode.treeItemParameter is CValueParameter)
                    {
                    foreach (string l_oneProcessedValue in l_processedValues)
                        {
                        l_subProcessedValues = l_oneProcessedValue.Split(new string[] { ".." }, StringSplitOptions.None);
                        // A piece with exactly one ".." is treated as a range: both ends are
                        // converted separately and rejoined with "..".
                        if (l_subProcessedValues.Length == 2)
                            {
                            l_rawValues.Add(this.treeNode.treeItemParameter.getRawFromProcessed(l_subProcessedValues[0]) + ".." + this.treeNode.treeItemParameter.getRawFromProcessed(l_subProcessedValues[1]));
                            }
                        else
                            {
                            l_strPrefix = string.Empty;
                            if (l_oneProcessedValue.Contains("<"))
                                {
                                l_strPrefix = "<";
                                }
                            if (l_oneProcessedValue.Contains(">"))
                                {
                                l_strPrefix = ">";
                                }

                            l_strTemp = l_strPrefix != string.Empty ? l_oneProcessedValue.Replace(l_strPrefix, string.Empty) : l_oneProcessedValue;

                            // Colon forms are normalised before conversion. The text is split on
                            // dots and colons, and the first part is kept followed by a dot. Then
                            // three colon-separated parts follow, padded with 0 where missing, so
                            // "1:2" becomes "1.2:0:0" and "2.5:30" becomes "2.5:30:0". Parts
                            // beyond the fourth are dropped.
                            if (l_strTemp.Contains(":"))
                                {
                                l_subProcessedValues = l_strTemp.Split(new char[] { '.', ':' }, StringSplitOptions.RemoveEmptyEntries);
                                l_strTemp = l_subProcessedValues[0] + ".";
                                for (int i = 1, j = 4; i < j; ++i)
                                    {
                                    if (i < l_subProcessedValues.Length)
                                        {
                                        l_strTemp += l_subProcessedValues[i] + ":";
                                        }
                                    else
                                        {
                                        l_strTemp += "0:";
                                        }
                                    }
                                l_strTemp = l_strTemp.Remove(l_strTemp.Length - 1);
                                }

                            // Drops trailing dots, so "5." is converted as "5".
                            l_strTemp = l_strTemp.TrimEnd('.');

                            l_strTemp = this.treeNode.treeItemParameter.getRawFromProcessed(l_strTemp);

                            // The prefix removed earlier is put back in front of the converted raw
                            // value.
                            l_rawValues.Add(l_strPrefix + l_strTemp);
                            }
                        }
                    }
                }
            catch (NotSupportedException e)
                    {
                // On NotSupportedException or NotImplementedException, the user sees a message.
                // The whole original text is then appended as one element after any pieces already
                // converted. Other exceptions propagate.
                MessageBox.Show("Can not get raw value from processed " + a_strProcessedValues + "! The processed value will be saved Instead. Exception: " + e.Message);
                l_rawValues.Add(a_strProcessedValues);
                }
            catch (NotImplementedException e)
            {
                MessageBox.Show("Can not get raw value from processed " + a_strProcessedValues + "! The processed value will be saved Instead. Exception: " + e.Message);
                l_rawValues.Add(a_strProcessedValues);
                }

            return l_rawValues;
            }
        }
    }
