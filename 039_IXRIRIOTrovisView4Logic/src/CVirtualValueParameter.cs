/*
 * Supplies a value parameter whose metadata comes entirely from constructor arguments rather than
 * from a table row. The constructor stores each argument in a field, sets the default flags, then
 * calls loadDefault() and loadDefaultFlags(), and every overridden property returns its stored
 * field.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using System.Globalization;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Implementation of a CTV4ValueParameter, which has no relation to the Database.
    /// </summary>
    class CVirtualValueParameter : CTV4ValueParameter
    {
        private int m_nID;
        private string m_strEdit;
        private string m_strUnit;
        private string m_strShortName;
        private string m_strComment;
        private double m_fMinValue;
        private double m_fMaxValue;
        private double m_fDefaultValue;
        private string m_strCommunicationID;
        private string m_strName;

        public CVirtualValueParameter(int a_nID, CBaseParameterTable a_parameterTable, string a_strName, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID)
            : base(a_parameterTable)
        {
            // All fields are filled before the base calls below, so if those calls read the
            // overridden properties, they already see the constructor's values.
            m_strName = a_strName;
            m_nID = a_nID;
            m_strEdit = a_strEdit;
            m_strUnit = a_strUnit;
            m_strShortName = a_strShortName;
            m_strComment = a_strComment;
            m_fMinValue = a_fMinValue;
            m_fMaxValue = a_fMaxValue;
            m_fDefaultValue = a_fDefaultValue;
            m_strCommunicationID = a_strCommunicationID;
            // The flags mark the parameter as having info, being writeable and having
            // communication; they are set before loadDefaultFlags() runs.
            m_defaultFlags = TParameterFlags.hasInfo | TParameterFlags.writeable | TParameterFlags.hasCommunication;
            this.loadDefault();    //ParameterType Default is only applicable when Parameter is connected to an tabelRow.       
            loadDefaultFlags();
        }

        public override string communicationItem
        {
            get { return m_strCommunicationID; }
        }

        protected override string formatEditValue
        {
            get { return m_strEdit; }
        }

        public override double minValue
        {
            get { return m_fMinValue; }
        }

        public override double maxValue
        {
            get { return m_fMaxValue; }
        }

        public override string name
        {
            get { return m_strName; }
        }

        public override int id
        {
            get { return m_nID; }
        }

        public override string shortName
        {
            get { return m_strShortName; }
        }

        public override string comment
        {
            get { return m_strComment; }
        }

        public override string defaultValue
        {
            // The "r" round-trip format with invariant culture gives text that parses back to the
            // same double whatever the current culture is, e.g. 0.1 becomes "0.1" with a dot even
            // where a comma is the decimal separator.
            get { return m_fDefaultValue.ToString("r", CultureInfo.InvariantCulture); }
        }

        public override string unit //needs to be implemented due to overrid
        {
            get { return m_strUnit; }
        }
    }
}
