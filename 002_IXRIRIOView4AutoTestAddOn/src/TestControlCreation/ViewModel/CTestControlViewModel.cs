/*
 * Wraps one CTestControlModel as a bindable tree node and builds child view models recursively:
 * nested test controls become CTestControlViewModel and tests become CTestViewModel. The
 * view-model child list and the model's child list are kept mirrored by two collection-changed
 * handlers that share one reentrancy flag, so a change pushed in one direction does not bounce
 * back. Add, insert and replace commands go through the model's insertChildren, and the model's
 * change event then creates the matching view models. Delete and move commands change the
 * view-model list, and those changes are copied into the model. IEditableObject backs up the name
 * on BeginEdit, restores it on CancelEdit and rebuilds the file path from it on EndEdit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel
{
    internal class CTestControlViewModel : CNotifyPropertyChangedObject, ITestViewModelItem, IEditableObject
    {
        #region Fields
        /// <summary>
        /// Items currently selected among this node's children. The move, insert-before and
        /// insert-after commands work relative to this list.
        /// </summary>
        private ObservableCollection<ITestViewModelItem> m_selectedItems = new ObservableCollection<ITestViewModelItem>();

        /// <summary>
        /// Set while either sync handler is copying changes between the two child lists. It makes
        /// the handler for the opposite direction return at once instead of applying the same
        /// change a second time.
        /// </summary>
        private bool m_bIsCollectionChanging;
        private bool m_bIsInEditMode;
        private bool m_bIsSelected;
        private bool m_bIsSelectedTreeViewItem;

        private ObservableCollection<ITestViewModelItem> m_children;
        private CollectionViewSource m_collectionViewSource;

        private CTestControlViewModel m_parent;

        /// <summary>
        /// Name saved by BeginEdit so that CancelEdit can put it back.
        /// </summary>
        private string m_strNameBackUp;
        private CTestControlModel m_testControlModel;

        /// <summary>
        /// Second view over the same m_children, filtered to test controls only. childrenView shows
        /// all children unfiltered.
        /// </summary>
        private CollectionViewSource m_treeChildrenViewSource;
        private CWPFLanguageResourceManager m_rm;
        #endregion Fields

        #region Properties

        #region Command
        public ICommand AddNewTestCommand { get; private set; }
        public ICommand AddTestCommand { get; private set; }
        public ICommand AddTestDownCommand { get; private set; }
        public ICommand AddTestUpCommand { get; private set; }

        public ObservableCollection<ITestViewModelItem> children
            {
            get
                {
                return m_children;
                }
            }
        public ICollectionView childrenView
            {
            get
                {
                if (m_collectionViewSource == null)
                    {
                    // Created lazily on first read and reused afterwards, so every binding shares
                    // the same view and its current position.
                    m_collectionViewSource = new CollectionViewSource { Source = m_children };
                    }

                return m_collectionViewSource.View;
                }
            }
        public ICommand DeleteTestCommand { get; private set; }
        public ICommand DeleteTestControlCommand { get; private set; }
        public int executionCount
            {
            get
                {
                // Reads and writes pass straight through to the model. The setter raises a
                // notification only when the value really changes.
                return m_testControlModel.executionCount;
                }
            set
                {
                if (m_testControlModel.executionCount != value)
                    {
                    m_testControlModel.executionCount = value;
                    raisePropertyChangedEvent("executionCount");
                    }
                }
            }
        public ICommand GotFocusCommand { get; private set; }
        public bool isInEditMode
            {
            get
                {
                return m_bIsInEditMode;
                }
            set
                {
                if (m_bIsInEditMode != value)
                    {
                    m_bIsInEditMode = value;
                    raisePropertyChangedEvent("isInEditMode");
                    }
                }
            }
        public ICommand LoadTestControlCommand { get; private set; }
        public ICommand MoveTestDownCommand { get; private set; }
        public ICommand MoveTestUpCommand { get; private set; }
        public ICommand NewTestControlCommand { get; private set; }
        public string name
            {
            get
                {
                return m_testControlModel.name;
                }
            set
                {
                if (m_testControlModel.name != value)
                    {
                    m_testControlModel.name = value;
                    raisePropertyChangedEvent("name");
                    }
                }
            }
        public ICommand ReplaceTestCommand { get; private set; }
        public string path
            {
            get
                {
                return m_testControlModel.path;
                }
            set
                {
                if (m_testControlModel.path != value)
                    {
                    m_testControlModel.path = value;
                    raisePropertyChangedEvent("path");
                    }
                }
            }
        public ICommand SaveTestControlCommand { get; private set; }
        public ICommand SaveAsTestControlCommand { get; private set; }
        public ObservableCollection<ITestViewModelItem> selectedItems
            {
            get
                {
                return m_selectedItems;
                }
            }
        public ICollectionView treeChildrenView
            {
            get
                {
                if (m_treeChildrenViewSource == null)
                    {
                    m_treeChildrenViewSource = new CollectionViewSource { Source = m_children };
                    // Keeps plain tests out of the tree view. Only nested test controls appear as
                    // tree nodes.
                    m_treeChildrenViewSource.View.Filter = (item) => { return item is CTestControlViewModel; };
                    }

                return m_treeChildrenViewSource.View;
                }
            }
        #endregion Command

        #endregion Propertie
        #region Constructors
        public CTestControlViewModel(CTestControlModel a_testControlModel, CTestControlViewModel a_parent) : base()
        {
            m_testControlModel = a_testControlModel;
            m_parent = a_parent;
            m_children = new ObservableCollection<ITestViewModelItem>();

            // Builds a view model for each existing model child, in the model's order. Any child
            // type other than the two known ones raises NotSupportedException.
            foreach (ITestModelItem iter_item in a_testControlModel.children)
            {
                if (iter_item is CTestControlModel)
                {
                    m_children.Add(new CTestControlViewModel(iter_item as CTestControlModel, this));
                }
                else if (iter_item is CTestModel)
                {
                    m_children.Add(new CTestViewModel(iter_item as CTestModel, this));
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            // The sync handlers are attached only after the initial Adds above, so building the
            // list does not push every child back into the model's list a second time.
            m_children.CollectionChanged += viewModel_children_CollectionChanged;

            m_testControlModel.children.CollectionChanged += dataModel_children_CollectionChanged;
            m_testControlModel.PropertyChanged += dataModel_PropertyChanged;

            AddNewTestCommand = new CDelegateCommand(addNewTestControl);
            AddTestCommand = new CDelegateCommand(addTest);
            AddTestDownCommand = new CDelegateCommand(addDownTest);
            AddTestUpCommand = new CDelegateCommand(addUpTest);
            DeleteTestCommand = new CDelegateCommand(deleteTest);
            DeleteTestControlCommand = new CDelegateCommand(deleteTestControl);
            GotFocusCommand = new CDelegateCommand(gotFocus);
            LoadTestControlCommand = new CDelegateCommand(loadTestControl);
            // The move commands carry a can-execute check and are enabled only while at least one
            // child is selected.
            MoveTestUpCommand = new CDelegateCommand(moveTestUp, canMoveTestUp);
            MoveTestDownCommand = new CDelegateCommand(moveTestDown, canMoveTestDown);
            NewTestControlCommand = new CDelegateCommand(newTestControl);
            ReplaceTestCommand = new CDelegateCommand(replaceTest);
            // Saving is enabled only when canSaveTestControl finds an existing file for the first
            // child.
            SaveTestControlCommand = new CDelegateCommand(saveTestControl, canSaveTestControl);
            SaveAsTestControlCommand = new CDelegateCommand(saveAsTestControl);
        }
        #endregion Constructors

        #region Events
        public void BeginEdit()
        {
            // A second BeginEdit while already editing does nothing, so the backup keeps the name
            // from before the first call.
            if (!m_bIsInEditMode)
            {
                m_strNameBackUp = m_testControlModel.name;
                isInEditMode = true;
            }
        }
        public void CancelEdit()
        {
            if (m_bIsInEditMode)
            {
                // Assigning through the property writes the old name back to the model and raises
                // the name notification.
                name = m_strNameBackUp;
                isInEditMode = false;
            }
        }
        public void EndEdit()
        {
            if (m_bIsInEditMode)
            {
                m_strNameBackUp = string.Empty;

                // Keeps the current directory and replaces the file name with the edited name. For
                // example, path "C:\t\Old.xml" with name "New" becomes "C:\t\New.xml", and an
                // empty path becomes just "New.xml".
                string l_strDirPath = string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path);
                path = Path.Combine(l_strDirPath, name +".xml");
                raisePropertyChangedEvent("this");
                isInEditMode = false;
            }
        }
        #endregion Events

        #region Methods
        public ITestModelItem dataModel
            {
            get
                {
                return m_testControlModel;
                }
            }
        public bool isSelected
            {
            get
                {
                return m_bIsSelected;
                }
            set
                {
                if (m_bIsSelected != value)
                    {
                    m_bIsSelected = value;
                    raisePropertyChangedEvent("isSelected");
                    }
                }
            }
        public bool isSelectedTreeViewItem
            {
            get
                {
                return m_bIsSelectedTreeViewItem;
                }
            set
                {
                if (m_bIsSelectedTreeViewItem != value)
                    {
                    m_bIsSelectedTreeViewItem = value;
                    raisePropertyChangedEvent("isSelectedTreeViewItem");
                    }
                }
            }
        public bool isValid
            {
            get
                {
                // Validity comes from the model. The collection handlers re-raise this
                // notification whenever the children change, because the value may change with
                // them.
                return m_testControlModel.isValid;
                }
            }
        public CTestControlViewModel parent
            {
            get
                {
                return m_parent;
                }
            }
        public void SetLanguageResourceManager(CWPFLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
        }
        public string type
            {
            get
                {
                return "Test Control";
                }
            }
        #endregion Methods

        #region CommandMethods
        private bool canMoveTestDown(object a_sender)
        {
            // Only the number of selected items is checked. Moving stops by itself at the list
            // edge.
            if (selectedItems.Count < 1)
                {
                return false;
                }

            return true;
        }

        private bool canMoveTestUp(object a_sender)
        {
            if (selectedItems.Count < 1)
                {
                return false;
                }

            return true;
        }

        private bool canSaveTestControl(object a_sender)
        {
            // Requires a non-null parameter, at least one child, and that the first child, taken
            // as a test control, has a path that names a file already on disk. An empty or missing
            // path gives false.
            if (a_sender == null)
                {
                return false;
                }

            if (children.Count <= 0)
                {
                return false;
                }

            if (File.Exists(((CTestControlViewModel)children[0]).path))
                {
                return true;
                }

            return false;
        }

        private void addDownTest(object a_sender)
        {
            if (a_sender == null)
                {
                return;
                }

            // The parameter is a string array of file paths, the same shape the views store in a
            // button's Tag.
            string[] v_strArrPath = (string[])a_sender;
            // Nothing is added if any file's name matches this control or one of its ancestors;
            // see sameAsTestControl.
            if (sameAsTestControl(this, v_strArrPath))
            {
                return;
            }
            // Expects at least one selected item, because First is called on selectedItems. The
            // files go right after the first selected item: if it is at index 2, they are inserted
            // starting at index 3.
            int lastSelectedPosition = children.IndexOf(selectedItems.First());
            // The model inserts the files, and its collection-changed event then creates the
            // matching view models here.
            m_testControlModel.insertChildren(lastSelectedPosition + 1, v_strArrPath.ToList());
        }

        private void addNewTestControl(object a_sender)
        {
            CTestControlModel testControl = new CTestControlModel();

            // Makes the default name unique among the children. If the default is "N" and children
            // "N" and "N_0" already exist, the loop tries "N_0" (taken) and then "N_1", which is
            // used.
            int i = 0;
            String defaultName = testControl.name;
            while (children.Any(item => item.dataModel.name == testControl.name))
            {
                testControl.name = String.Format("{0}_{1}", defaultName, i++);
            }

            // Adding to m_children triggers viewModel_children_CollectionChanged, which inserts
            // the new model into the model's child list.
            m_children.Add(new CTestControlViewModel(testControl, this));
        }

        private void addTest(object a_sender)
        {
            if (a_sender == null)
                {
                return;
                }

            string[] v_strArrPath = (string[])a_sender;
            if (sameAsTestControl(this, v_strArrPath))
            {
                return;
            }
            // Appends the files after the last child.
            m_testControlModel.insertChildren(children.Count, v_strArrPath);
        }

        private void addUpTest(object a_sender)
        {
            if (a_sender == null)
                {
                return;
                }

            string[] v_strArrPath = (string[])a_sender;
            if (sameAsTestControl(this, v_strArrPath))
            {
                return;
            }
            // Inserting at the index of the first selected item places the new files just before
            // it.
            int lastSelectedPosition = children.IndexOf(selectedItems.First());
            m_testControlModel.insertChildren(lastSelectedPosition, v_strArrPath.ToList());
        }

        private void deleteTest(object a_sender)
        {
            if (selectedItems.Count == 0)
                {
                return;
                }

            // Iterates a copy of selectedItems. Each removal from m_children is mirrored into the
            // model by viewModel_children_CollectionChanged.
            foreach (ITestViewModelItem iter_testViewModelItem in selectedItems.ToList())
                {
                m_children.Remove(iter_testViewModelItem);
                }
        }

        private void deleteTestControl(object a_sender)
        {
            if (a_sender == null)
                {
                return;
                }

            // The item is removed from its own parent's list, which may be a different node than
            // this one.
            ITestViewModelItem l_ctrlTestViewModelItem = (ITestViewModelItem)a_sender;

            CTestControlViewModel l_ctrlTestControlViewModel = l_ctrlTestViewModelItem.parent;
            // Items whose parent has no parent, meaning direct children of the root node, are
            // never removed here.
            if (l_ctrlTestControlViewModel.parent != null)
                {
                l_ctrlTestControlViewModel.children.Remove(l_ctrlTestViewModelItem);
                }
        }

        private void gotFocus(object a_sender)
        {
            ITestViewModelItem l_ctrlSender = (ITestViewModelItem)a_sender;

            // Only a bare Ctrl keeps the current selection. Any other modifier combination, for
            // example Ctrl+Shift, or no modifier at all, clears it first.
            if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                selectedItems.Clear();
                }

            l_ctrlSender.isSelected = true;
        }


        private void moveTestDown(object a_sender)
        {
            int v_iIndex;
            // Walks selectedItems from last to first and shifts each item one step down. As soon
            // as an item is already last, the whole command stops. With children [A,B,C] and
            // selection [B,C], C is checked first at index 2 and nothing moves.
            foreach (ITestViewModelItem v_item in selectedItems.Reverse())
                {
                v_iIndex = m_children.IndexOf(v_item);
                if (v_iIndex >= m_children.Count - 1)
                    {
                    return;
                    }
                // Move raises a Move change. The view-model handler removes the model item and
                // reinserts it at NewStartingIndex, so the model order follows.
                m_children.Move(v_iIndex, v_iIndex + 1);
                }
        }

        private void moveTestUp(object a_sender)
        {
            int v_iIndex;
            // Walks selectedItems in order, shifting each item one step up, and stops the whole
            // command as soon as an item is already first.
            foreach (ITestViewModelItem v_item in selectedItems.ToList())
                {
                v_iIndex = children.IndexOf(v_item);
                if (v_iIndex <= 0)
                    {
                    return;
                    }
                m_children.Move(v_iIndex, v_iIndex - 1);
                }
        }

        private void replaceTest(object a_sender)
        {
            if (a_sender == null)
            {
                return;
            }

            // Only the first path in the array is used.
            String[] v_strArrPath = (String[])a_sender;
            String v_strPathToReplaceWith = v_strArrPath[0];

            // This node is the item being replaced, so the parent performs the replacement in its
            // own model list.
            m_parent.replaceTestItem(this, v_strPathToReplaceWith);
            childrenView.Refresh();
        }

        private void loadTestControl(object a_sender)
        {
            if (String.IsNullOrEmpty(a_sender.ToString()))
            {
                return;
            }

            // The parameter is a pair: Key tells whether the open step succeeded and Value holds
            // the chosen file path. The file is loaded only when Key is true and CTestControlFile
            // accepts the path as a control file.
            KeyValuePair<bool, String> v_ctrlOpenFileResult = (KeyValuePair<bool, String>)a_sender;

            if (!v_ctrlOpenFileResult.Key)
            {
                return;
            }

            if (!CTestControlFile.isControlFile(v_ctrlOpenFileResult.Value))
            {
                return;
            }

            m_testControlModel.loadTestControl(v_ctrlOpenFileResult.Value);
            
            // set the loaded testcontrol as selected
            this.m_children[0].isSelectedTreeViewItem = true;
        }

        private void newTestControl(object a_sender)
            {
            // After the model creates the new control, this node's path and, at the root, the
            // first child's path are both set to the first model child's name.
            m_testControlModel.newTestControl();

            //bring path and name in sync
            path = m_testControlModel.children[0].name;
            if (parent == null)
            {
                ((CTestControlViewModel)children[0]).path = m_testControlModel.children[0].name;
            }
            // The "children" notification and the tree selection of the first child both assume
            // the new control is now at index 0.
            raisePropertyChangedEvent("children");
            // set the new testcontrol as selected
            this.children[0].isSelectedTreeViewItem = true;

        }

        private void saveAsTestControl(object a_sender)
        {
            // The parameter is a pair: Key tells whether the save dialog was confirmed and Value
            // holds the chosen file path.
            KeyValuePair<bool, String> v_ctrlSaveFileResult = (KeyValuePair<bool, String>)a_sender;

            if (!v_ctrlSaveFileResult.Key)
            {
                return;
            }

            // Every child is renamed to the chosen file name without its extension, so
            // "C:\t\Suite.xml" gives the name "Suite", and then saved to that same path.
            foreach (CTestControlViewModel model in m_children)
            {
                model.name = Path.GetFileNameWithoutExtension(v_ctrlSaveFileResult.Value);
                CTestControlModel datamodel = model.dataModel as CTestControlModel;
                if (datamodel != null)
                {
                    datamodel.saveTestControl(v_ctrlSaveFileResult.Value);
                }
            }
        }

        private void saveTestControl(object a_sender)
        {
            // The parameter is taken as the target path string. Children that are not test
            // controls give null from the as-cast and are skipped.
            foreach (ITestViewModelItem model in m_children)
            {
                CTestControlModel datamodel = model.dataModel as CTestControlModel;
                if (datamodel != null)
                {
                    datamodel.saveTestControl(a_sender as String);
                }
            }
        }

        private void dataModel_children_CollectionChanged(object a_sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_collectionChangedEventArgs)
        {
            // Returns early while the opposite handler is copying a change into the model, since
            // the view-model list already holds that change.
            if (m_bIsCollectionChanging)
            {
                return;
            }

            m_bIsCollectionChanging = true;

            // On Reset the view models are rebuilt from the model's children.
            if (a_collectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                m_children.Clear();
                foreach (ITestModelItem iter_item in m_testControlModel.children)
                    {
                    m_children.Add(iter_item is CTestControlModel ? (ITestViewModelItem)new CTestControlViewModel((CTestControlModel)iter_item, this) : new CTestViewModel((CTestModel)iter_item, this));
                    }
                }
            else
                {
                if (a_collectionChangedEventArgs.OldItems != null && a_collectionChangedEventArgs.OldItems.Count > 0)
                    {
                    foreach (object v_model in a_collectionChangedEventArgs.OldItems)
                        {
                        // Removed models are matched to their view models by reference through
                        // dataModel. The First call expects a matching view model to exist.
                        m_children.Remove(m_children.First((item) => { return item.dataModel == v_model; }));
                        }
                    }

                if (a_collectionChangedEventArgs.NewItems != null && a_collectionChangedEventArgs.NewItems.Count > 0)
                    {
                    foreach (object v_model in a_collectionChangedEventArgs.NewItems)
                        {
                        if (v_model is CTestControlModel)
                            {
                            // New models get fresh view models, inserted at the index the model
                            // reported.
                            m_children.Insert(a_collectionChangedEventArgs.NewStartingIndex,
                                new CTestControlViewModel((CTestControlModel)v_model, this));
                            }
                        else if (v_model is CTestModel)
                            {
                            m_children.Insert(a_collectionChangedEventArgs.NewStartingIndex,
                                new CTestViewModel((CTestModel)v_model, this));
                            }
                        else
                            {
                            throw new NotSupportedException();
                            }
                        }
                    }
                }

            // The child list changed, so validity is re-announced here and on the parent, whose
            // validity may depend on this node.
            raisePropertyChangedEvent("isValid");
            if (parent != null)
                {
                parent.raisePropertyChangedEvent("isValid");
                }

            // The flag is cleared only after all the updates above, so events raised during them
            // are ignored by the opposite handler.
            m_bIsCollectionChanging = false;
        }

        private void dataModel_PropertyChanged(object a_sender, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            switch (a_propertyChangedEventArgs.PropertyName)
            {
                case "path":
                    // A path change on the model is forwarded unchanged to this view model's
                    // listeners.
                    raisePropertyChangedEvent(a_propertyChangedEventArgs.PropertyName);
                    break;
                case "children":
                    // A "children" change on the model is treated as a Reset of the model's list,
                    // which rebuilds the view models from the model children.
                    dataModel_children_CollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                    break;
            }
        }

        private void viewModel_children_CollectionChanged(object a_sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_collectionChangedEventArgs)
        {
            if (m_bIsCollectionChanging)
            {
                return;
            }

            m_bIsCollectionChanging = true;

            // On Reset the model list is cleared and refilled from the view models in their
            // current order, so the model follows the order shown.
            if (a_collectionChangedEventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                m_testControlModel.children.Clear();
                foreach (ITestViewModelItem v_item in children)
                    {
                    m_testControlModel.children.Add(v_item.dataModel);
                    }
                }
            else
                {
                if (a_collectionChangedEventArgs.OldItems != null && a_collectionChangedEventArgs.OldItems.Count > 0)
                    {
                    foreach (object v_model in a_collectionChangedEventArgs.OldItems)
                        {
                        // Each view-model change is copied to the model by unwrapping dataModel. A
                        // Move change carries the item in both OldItems and NewItems, so it is
                        // removed and then reinserted at NewStartingIndex.
                        m_testControlModel.children.Remove(((ITestViewModelItem)v_model).dataModel);
                        }
                    }

                if (a_collectionChangedEventArgs.NewItems != null && a_collectionChangedEventArgs.NewItems.Count > 0)
                    {
                    foreach (object v_model in a_collectionChangedEventArgs.NewItems)
                        {
                        m_testControlModel.children.Insert(a_collectionChangedEventArgs.NewStartingIndex,
                            ((ITestViewModelItem)v_model).dataModel);
                        }
                    }
                }

           
            raisePropertyChangedEvent("isValid");
            if (parent != null)
                {
                parent.raisePropertyChangedEvent("isValid");
                }

            m_bIsCollectionChanging = false;
        }

        internal void replaceTestItem(ITestViewModelItem m_test, String a_strNewFilePath)
        {
           // Finds the item's position in the model list and calls insertChildren at that index
           // with the new path and the extra true argument.
           int v_iIndex = m_testControlModel.children.IndexOf(m_test.dataModel);
            m_testControlModel.insertChildren(v_iIndex, new List<String>() { a_strNewFilePath }, true);
        }


        private bool sameAsTestControl(CTestControlViewModel a_testControl, string[] a_fileNames)
        {
            // Compares file names without directory or extension, with case-sensitive string
            // equality. If this control's path is "C:\x\Suite.xml", adding "D:\Suite.xml" returns
            // true.
            string v_strAddedTestControl = Path.GetFileNameWithoutExtension(a_testControl.path);
            foreach (string a_itFileName in a_fileNames)
            {
                string v_strFileName = Path.GetFileNameWithoutExtension(a_itFileName);
                if (v_strAddedTestControl == v_strFileName)
                {
                    return true;
                }
            }

            // Repeats the check on each ancestor up to the root, so a file is rejected if it
            // matches any control above it in the tree.
            return a_testControl.parent != null ? sameAsTestControl(a_testControl.parent, a_fileNames) : false;
        }
        #endregion CommandMethods
    }
}
