/*
 * Holds the root test-control models that the creation view mirrors, and replaces or saves them as
 * a whole. Loading a file or starting a new one empties the collection and then adds a single
 * root, and saving passes one file name to every root.
 */
using System;
using System.Collections.ObjectModel;
using IXRIRIO.Common;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model
{
    internal class CTestControlCreationModel : CNotifyPropertyChangedObject
    {
        public ObservableCollection<CTestControlModel> rootTestControlModels { get { return m_rootControlModels; } }

        private ObservableCollection<CTestControlModel> m_rootControlModels = new ObservableCollection<CTestControlModel>();

        public CTestControlCreationModel()
        {}
        
        internal void loadTestControl(String a_strFullFileName)
        {
            // The file is read before the collection is cleared, so if loading throws, the current
            // roots stay in place.
            CTestControlFile l_controlFile = CTurboDataSetFileBase<CTestControlFile>.loadFromXml(a_strFullFileName);

            // Clear raises a Reset notification and the following Add raises a separate Add
            // notification, so collection listeners see two changes per load.
            rootTestControlModels.Clear();

            rootTestControlModels.Add(new CTestControlModel(l_controlFile));
        }

        internal void saveTestControl(String a_strFullFileName)
        {
            foreach (CTestControlModel l_rootTestControlModel in rootTestControlModels)
                l_rootTestControlModel.saveTestControl(a_strFullFileName);
        }

        internal void newTestControl()
        {
            rootTestControlModels.Clear();

            rootTestControlModels.Add(new CTestControlModel());
        }

    }
}
