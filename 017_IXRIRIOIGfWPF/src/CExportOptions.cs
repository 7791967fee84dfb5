/*
 * Holds the settings of a data export and raises PropertyChanged whenever a setter actually
 * changes a value, so bound views can follow. Some setters keep settings consistent by assigning
 * other properties: CSV_COMMA is kept away from a comma decimal separator, XML_MANY_TABLES is kept
 * with EACH_X_COLUMN, and a change in graph count resets the X column layout. These assignments go
 * through the public setters, so each one raises its own notification and may trigger further
 * rules. Each chain stops once a setter finds its value unchanged.
 */
using System.ComponentModel;

namespace IXRIRIO.IGfWPF
{
    public class CExportOptions : INotifyPropertyChanged
    {
        #region member
        /// <summary>
        /// EACH_X_COLUMN is also the layout that the hasMoreThanOneGraph and fileFormat rules fall
        /// back to.
        /// </summary>
        private TExportXColumns m_XColumns = TExportXColumns.EACH_X_COLUMN;

        private bool m_bHasTimeXAxe = false;
        private bool m_bHasMoreThanOneGraph = false;
        private bool m_bHasInvisiblePoints = false;
        private TExportFileFormat m_fileFormat;
        private TExportDecimalSeparator m_exportDecimalSeparator;
        private TExportInvisiblePoints m_invisiblePoints;
        private TExportTimeAxeFormat m_timeAxeFormat = TExportTimeAxeFormat.SECONDS;
        #endregion

        #region properties
        public bool hasTimeXAxe
        {
            get
            {
                return m_bHasTimeXAxe;
            }
            set
            {
                // The equality guard stops redundant notifications. The same guard in the other
                // setters is what ends chains of cross-property assignments.
                if (m_bHasTimeXAxe == value)
                    return;
                m_bHasTimeXAxe = value;
                onPropertyChanged("hasTimeXAxe");
            }
        }

        public bool hasMoreThanOneGraph
        {
            get
            {
                return m_bHasMoreThanOneGraph;
            }
            set
            {
                if (m_bHasMoreThanOneGraph == value)
                    return;
                m_bHasMoreThanOneGraph = value;
                onPropertyChanged("hasMoreThanOneGraph");
                // Runs only when the flag really flips, in either direction, so any ONE_X_COLUMN
                // choice is dropped whenever the graph count changes.
                XColumns = TExportXColumns.EACH_X_COLUMN;
            }
        }
        public bool hasInvisiblePoints
        {
            get
            {
                return m_bHasInvisiblePoints;
            }
            set
            {
                if (m_bHasInvisiblePoints == value)
                    return;
                m_bHasInvisiblePoints = value;
                onPropertyChanged("hasInvisiblePoints");
            }
        }
        public TExportFileFormat fileFormat
        {
            get
            {
                return m_fileFormat;
            }
            set
            {
                if (m_fileFormat == value)
                    return;
                m_fileFormat = value;
                onPropertyChanged("fileFormat");
                // The event above is raised first, so fileFormat listeners may see XColumns or
                // decimalSeparator before this rule adjusts them.
                if (fileFormat == TExportFileFormat.XML_MANY_TABLES)
                {
                    XColumns = TExportXColumns.EACH_X_COLUMN;
                }
                // Forcing POINT cannot bounce back: the decimalSeparator rule only reacts to
                // COMMA, so the chain ends after one step.
                if (fileFormat == TExportFileFormat.CSV_COMMA)
                {
                    decimalSeparator = TExportDecimalSeparator.POINT;
                }

            }
        }

        public TExportDecimalSeparator decimalSeparator
        {

            get
            {
                return m_exportDecimalSeparator;
            }
            set
            {
                if (m_exportDecimalSeparator == value)
                    return;
                m_exportDecimalSeparator = value;
                onPropertyChanged("decimalSeparator");
                // Example: with CSV_COMMA selected, choosing COMMA moves the format to
                // CSV_SEMICOLON. That format triggers no rule, so decimalSeparator stays COMMA.
                if (decimalSeparator == TExportDecimalSeparator.COMMA && fileFormat == TExportFileFormat.CSV_COMMA)
                {
                    fileFormat = TExportFileFormat.CSV_SEMICOLON;
                }

            }
        }
        public TExportXColumns XColumns
        {
            get
            {
                return m_XColumns;
            }
            set
            {
                if (m_XColumns == value)
                    return;
                m_XColumns = value;
                onPropertyChanged("XColumns");
                // ONE_X_COLUMN cannot stay with XML_MANY_TABLES. Switching to
                // XML_ONE_TABLE avoids the fileFormat rule that would reset the layout.
                if (XColumns == TExportXColumns.ONE_X_COLUMN && fileFormat == TExportFileFormat.XML_MANY_TABLES)
                {
                    fileFormat = TExportFileFormat.XML_ONE_TABLE;
                }

            }
        }
        private void onPropertyChanged(string a_strPropertyName)
        {
            // Copying the delegate to a local means a handler removed by another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler l_handler = PropertyChanged;
            if (l_handler != null)
                l_handler(this, new PropertyChangedEventArgs(a_strPropertyName));
        }
        
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// invisiblePoints and timeAxeFormat take part in no cross-property rule; they only store
        /// their value and notify.
        /// </summary>
        public TExportInvisiblePoints invisiblePoints
        {
            get
            {
                return m_invisiblePoints;
            }
            set
            {
                if (m_invisiblePoints == value)
                    return;
                m_invisiblePoints = value;
                onPropertyChanged("invisiblePoints");
            }
        }

        public TExportTimeAxeFormat timeAxeFormat
        {
            get
            {
                return m_timeAxeFormat;
            }
            set
            {
                if (m_timeAxeFormat == value)
                    return;
                m_timeAxeFormat = value;
                onPropertyChanged("timeAxeFormat");
            }
        }
        #endregion







        /// <summary>
        /// The copy is built through the public setters, so each assignment fires the new object's
        /// events and rules, which makes the order of assignments matter.
        /// </summary>
        internal CExportOptions clone()
        {
            CExportOptions l_exportOptions = new CExportOptions();
            l_exportOptions.decimalSeparator = decimalSeparator;
            l_exportOptions.fileFormat = fileFormat;
            l_exportOptions.hasInvisiblePoints = hasInvisiblePoints;
            l_exportOptions.hasMoreThanOneGraph = hasMoreThanOneGraph;
            l_exportOptions.hasTimeXAxe = hasTimeXAxe;
            l_exportOptions.invisiblePoints = invisiblePoints;
            l_exportOptions.timeAxeFormat = timeAxeFormat;
            // XColumns is assigned last because setting hasMoreThanOneGraph or fileFormat above
            // may reset it to EACH_X_COLUMN. Assigning it here applies the source's layout after
            // those resets.
            l_exportOptions.XColumns = XColumns;
            return l_exportOptions;
        }
    }
}
