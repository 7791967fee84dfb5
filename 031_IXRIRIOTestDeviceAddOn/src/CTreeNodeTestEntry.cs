using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// One tree node under test and the text result the tests give it ("OK", "Fehler: ...",
    /// "Komm. Fehler: ...", "Nicht getestet ...").
    /// </summary>
    public class CTreeNodeTestEntry : INotifyPropertyChanged
    {
        private string m_strTestResult = "";

        public CTreeNodeTestEntry(IBaseTreeNode a_treeNode)
        {
            treeNode = a_treeNode;
        }

        public IBaseTreeNode treeNode { get; private set; }

        public string name
        {
            get { return treeNode.treeItemParameter != null ? treeNode.treeItemParameter.name : treeNode.id.ToString(); }
        }

        public string testResult
        {
            get { return m_strTestResult; }
            set
            {
                m_strTestResult = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("testResult"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isError"));
            }
        }

        /// <summary>A failed entry: a test or communication error.</summary>
        public bool isError
        {
            get { return m_strTestResult != null && (m_strTestResult.StartsWith("Fehler") || m_strTestResult.StartsWith("Komm. Fehler")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
