/*
 * Adapts one configuration parameter item to a list-view row and pairs it with a tree node. The
 * tree node's parameter definition converts between raw and processed values. Pass-through
 * properties read and write the item directly, while processedValue converts on the way in and out
 * using treeNode.treeItemParameter. determineCellTemplateType, which the template selectors call,
 * chooses a combo-box cell only for combo parameters whose linked table yields a name, and a text
 * box otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
    {
    class CConfigurationListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry
        {
        /// <summary>
        /// The same object as baseParameter, kept with its concrete type for the configuration-only
        /// fields.
        /// </summary>
        private CConfigurationParameterItem m_configurationParameter;

        #region checkWriteSuccess Property
        /// <summary>
        /// checkWriteSuccess, crossReferenceParameter and verifyRead pass straight through to the
        /// configuration item with no notification or validation.
        /// </summary>
        public bool checkWriteSuccess
            {
            get
                {
                return this.m_configurationParameter.checkWriteSuccess;
                }
            set
                {
                this.m_configurationParameter.checkWriteSuccess = value;
                }
            }
        #endregion //checkWriteSuccess Property

        #region crossReferenceParameter Property
        public string crossReferenceParameter
            {
            get
                {
                return this.m_configurationParameter.crossReferenceParameterID;
                }
            set
                {
                this.m_configurationParameter.crossReferenceParameterID = value;
                }
            }
        #endregion //crossReferenceParameter Property

        #region verifyRead Property
        public bool verifyRead
            {
            get
                {
                return this.m_configurationParameter.verifyRead;
                }
            set
                {
                this.m_configurationParameter.verifyRead = value;
                }
            }
        #endregion //verifyRead Property

        #region waitTimeAfterWrite Property
        /// <summary>
        /// Shown under this name but stored in the item's PostWriteDelay.
        /// </summary>
        public int waitTimeAfterWrite
            {
            get
                {
                return this.m_configurationParameter.PostWriteDelay;
                }
            set
                {
                this.m_configurationParameter.PostWriteDelay = value;
                }
            }
        #endregion //waitTimeAfterWrite Property

        /// <summary>
        /// treeNode is set here and is read-only afterwards. Most value properties dereference
        /// treeNode.treeItemParameter, so they fail if the node carries no parameter definition.
        /// </summary>
        public CConfigurationListViewEntry(IBaseTreeNode a_treeNode, CConfigurationParameterItem a_configurationParameter)
            : base(a_configurationParameter)
            {
            this.treeNode = a_treeNode;
            this.m_configurationParameter = a_configurationParameter;
            }

        #region frameworkElement Property
        /// <summary>
        /// Assigned from outside. The processedValue setter checks it and refuses to convert when
        /// it is a ComboBox.
        /// </summary>
        public FrameworkElement frameworkElement
            {
            get;
            set;
            }
        #endregion //frameworkElement Property

        #region hasValidEntries Property
        /// <summary>
        /// Returns false for any non-combo parameter. For a combo parameter with no linked table,
        /// it returns true. With a table, it returns false when the first element that
        /// getCurrentNameColumn returns for the parameter's id, value column, name column and range
        /// is null or empty.
        /// </summary>
        public bool hasValidEntries
            {
            get
                {
                if (this.treeNode.treeItemParameter is CComboParameter)
                    {
                    CComboParameter l_comboParameter = (CComboParameter)this.treeNode.treeItemParameter;
                    IBaseUserTable l_linkedTable = l_comboParameter.getLinkedTable();
                    if (l_linkedTable != null)
                        {
                        if (string.IsNullOrEmpty(l_linkedTable.getCurrentNameColumn(l_comboParameter.id, l_comboParameter.getValueColumn(), l_comboParameter.getNameColumn(), l_comboParameter.rangeString)[0]))
                            {
                            return false;
                            }
                        else
                            {
                            return true;
                            }
                        }
                    else
                        {
                        return true;
                        }
                    }
                return false;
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
        /// Combo parameters return the raw value untouched. Other parameter types convert raw to
        /// processed, and the cast requires the converter to return a string or null.
        /// </summary>
        public string processedValue
            {
            get
                {
                if (this.treeNode.treeItemParameter is CComboParameter)
                    {
                    return this.m_configurationParameter.rawValue;
                    }
                else
                    {
                    return (string)this.treeNode.treeItemParameter.getProcessedFromRaw(this.m_configurationParameter.rawValue);
                    }
                }
            set
                {
                // Rejects any write while the element is a ComboBox, raising ArgumentException
                // before the stored value is touched.
                if (this.frameworkElement is ComboBox)
                    {
                    //If this happens, something on the Front/Data Binding has failed
                    throw new System.ArgumentException("ComboBox processed values can not be converted!");
                    }
                // Combo parameters store the given text as the raw value without conversion.
                if (this.treeNode.treeItemParameter is CComboParameter)
                    {
                    //If this path is taken, ComboBox SelectionChanged has probably failed
                    this.m_configurationParameter.rawValue = value;
                    } 
                else
                    {
                    // If the converter throws NotSupportedException or NotImplementedException, a
                    // message box reports it and the processed text is stored as the raw value
                    // instead. Other exceptions propagate to the caller.
                    try
                        {
                        this.m_configurationParameter.rawValue = this.treeNode.treeItemParameter.getRawFromProcessed(value);
                        }
                    catch (NotSupportedException e)
                        {
                        MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved Instead. Exception: " + e.Message);
                        this.m_configurationParameter.rawValue = value;
                        }
                    catch (NotImplementedException e)
                        {
                        MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved Instead. Exception: " + e.Message);
                        this.m_configurationParameter.rawValue = value;
                        }
                    }
                }
            }
        #endregion //processedValue Property

        #region processedComboValue Property
        /// <summary>
        /// Always converts through the parameter definition, including for combo parameters, unlike
        /// the getter of processedValue.
        /// </summary>
        public string processedComboValue
            {
            get
                {
                return (string)this.treeNode.treeItemParameter.getProcessedFromRaw(this.m_configurationParameter.rawValue);
                }
            }
        #endregion //processedComboValue Property

        #region rawValue Property
        /// <summary>
        /// Writes go straight to the item with no conversion or check.
        /// </summary>
        public string rawValue
            {
            get
                {
                return this.m_configurationParameter.rawValue;
                }
            set
                {
                this.m_configurationParameter.rawValue = value;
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
        /// hasValidEntries is evaluated only for combo parameters. A combo parameter whose linked
        /// table has no current name therefore falls back to a text box.
        /// </summary>
        public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
            {
            if (this.treeNode.treeItemParameter is CComboParameter && this.hasValidEntries)
                {
                return EAutoTestAddOnEntryCellTemplateType.ComboBox;
                }
            return EAutoTestAddOnEntryCellTemplateType.TextBox;
            }
        }
    }
