/*
 * Exposes the test-control tree to the UI as commands and a collection of root view models kept in
 * step with the model's root collection. The commands pass their parameter to the model for load,
 * new, save and save-as. The model's collection-changed events then rebuild or extend the
 * view-model roots synchronously. Load and new rely on that: when the model call returns, index 0
 * of the view-model roots already holds the fresh root, which is then selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;
using System.ComponentModel;
using System.IO;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel
{
    internal class CTestControlCreationViewModel : CNotifyPropertyChangedObject
    {
        public ICommand                                     DeleteTestCommand           {get; private set;}
        public ICommand                                     LoadTestControlCommand      { get; private set; }
        public ICommand                                     NewTestControlCommand       { get; private set; }
        public String                                       path
        {
            get { return m_strPath; }
            set 
            {
                if (m_strPath != value)
                {
                    m_strPath = value;
                    onPropertyChanged("path");
                }
            }
        }
        public ObservableCollection<CTestControlViewModel> rootTestControlViewModels { get { return m_rootTestControlViewModels; } }
        public ICommand                                     SaveTestControlCommand      { get; private set; }
        public ICommand                                     SaveAsTestControlCommand    { get; private set; }

        private ICollectionView                             m_rootTestControlsView;
        private ObservableCollection<CTestControlViewModel> m_rootTestControlViewModels = new ObservableCollection<CTestControlViewModel>();
        private String                                      m_strPath;
        private CTestControlCreationModel                   m_testControlCreationModel;

        /// <summary>
        /// Both handlers are attached here, and the view-model roots start empty, so roots the
        /// model already holds before this constructor runs are not mirrored until its next change.
        /// </summary>
        public CTestControlCreationViewModel(CTestControlCreationModel a_testControlCreationModel)
        {
            m_testControlCreationModel = a_testControlCreationModel;

            DeleteTestCommand        = new CDelegateCommand(onDeleteTest);
            LoadTestControlCommand   = new CDelegateCommand(onLoadTestControl);
            NewTestControlCommand    = new CDelegateCommand(onNewTestControl);
            SaveTestControlCommand   = new CDelegateCommand(onSaveTestControl, canSaveTestControl);
            SaveAsTestControlCommand = new CDelegateCommand(onSaveAsTestControl);

            m_rootTestControlViewModels.CollectionChanged += viewModel_rootTestControlViewModels_CollectionChanged;
            m_testControlCreationModel.rootTestControlModels.CollectionChanged += dataModel_rootTestControlModels_CollectionChanged;
        }

        /// <summary>
        /// Save is enabled only when the command parameter is non-null and its string form names a
        /// file that exists on disk.
        /// </summary>
        private Boolean canSaveTestControl(Object a_sender)
        {
            if (a_sender != null && File.Exists(a_sender.ToString()))
                return true;

            return false;
        }
      
        /// <summary>
        /// The parameter must be an ITestViewModelItem; it is removed from its parent's children,
        /// and an item with no parent, such as a root created below with a null parent, is left in
        /// place.
        /// </summary>
        private void onDeleteTest(Object a_sender)
        {
            if (a_sender == null)
            return;

            ITestViewModelItem l_item = (ITestViewModelItem)a_sender;
            CTestControlViewModel l_parentItem = l_item.parent;

            if (l_parentItem != null)
                l_parentItem.children.Remove((ITestViewModelItem)a_sender);
        }

        private void onLoadTestControl(Object a_sender)
        {
            if (String.IsNullOrEmpty(a_sender.ToString()))
                return;

            // The parameter is expected to be a pair whose Key must be true to go on and whose
            // Value is the file path; a path that CTestControlFile.isControlFile rejects is
            // ignored.
            KeyValuePair<Boolean, String> l_filePath = (KeyValuePair<Boolean, String>)a_sender;

            if (l_filePath.Key == false)
                return;

            if (!CTestControlFile.isControlFile(l_filePath.Value))
                return;

            m_testControlCreationModel.loadTestControl(l_filePath.Value);
            // During the load, the model's Clear raised Reset, which emptied the view-model roots,
            // and its Add appended one wrapped root, so index 0 here is the loaded root.
            m_rootTestControlViewModels[0].isSelectedTreeViewItem = true;
        }

        private void onNewTestControl(Object a_sender)
        {
            m_testControlCreationModel.newTestControl();
            // The path shown becomes the new root's name rather than a file path.
            path = m_testControlCreationModel.rootTestControlModels[0].name;
            m_rootTestControlViewModels[0].isSelectedTreeViewItem = true;
            
        }

        private void onSaveAsTestControl(Object a_sender)
        {
            KeyValuePair<Boolean, String> l_filePath = (KeyValuePair<Boolean, String>)a_sender;

            if (l_filePath.Key == false)
                return; 
 
            m_testControlCreationModel.saveTestControl(l_filePath.Value);

            // Each root is renamed after the saved file without its extension, so a file named
            // suite.xml gives the name suite.
            foreach (CTestControlViewModel l_rootTest in m_rootTestControlViewModels)
                l_rootTest.name = Path.GetFileNameWithoutExtension(l_filePath.Value);
        }
       
        private void onSaveTestControl(Object a_sender)
        {
            // Saves to the parameter's string form, which canSaveTestControl requires to be an
            // existing file.
            m_testControlCreationModel.saveTestControl(a_sender.ToString());
        }

        private void dataModel_rootTestControlModels_CollectionChanged(Object a_sender, NotifyCollectionChangedEventArgs a_collectionChangedEventArgs)
        { 
            // A Reset, as raised by Clear, rebuilds the view-model roots from the whole model
            // collection, each with a null parent.
            if (a_collectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                m_rootTestControlViewModels.Clear();
                foreach (CTestControlModel l_rootModel in m_testControlCreationModel.rootTestControlModels)
                    m_rootTestControlViewModels.Add(new CTestControlViewModel(l_rootModel, null)); 
            }
            else if (a_collectionChangedEventArgs.NewItems != null && a_collectionChangedEventArgs.NewItems.Count > 0)
            {
                foreach (Object l_newRootTestControlModel in a_collectionChangedEventArgs.NewItems)
                {
                    CTestControlViewModel l_newRootTestControlViewModel = new CTestControlViewModel(l_newRootTestControlModel as CTestControlModel, null);
                    m_rootTestControlViewModels.Add(l_newRootTestControlViewModel);
                }
            }
            
        }


        private void viewModel_rootTestControlViewModels_CollectionChanged(Object a_sender, NotifyCollectionChangedEventArgs a_collectionChangedEventArgs)
        {

        }

    }
}
