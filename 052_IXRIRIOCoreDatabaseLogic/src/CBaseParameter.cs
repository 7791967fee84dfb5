using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// The parameters of one version. Each parameter reads its description from its row of
	/// rows (the module's _PARAMETER table): ID, NAME, SHORTNAME, COMMENT, UNIT, EDIT, MIN, MAX,
	/// DEFAULT, ITEM (communication item), COMBO ("value=text;..."), FLAGS, DEPENDENT (ids of
	/// parameters that follow this one in communication), optionally ICONS (a combo's icon per entry),
	/// DIMENSION and DIMENSIONIDINC (an array). A text cell "$12" is text 12 of the module's language file.
	/// </summary>
	public class CBaseParameterTable : IBaseParameterTable
	{
		public CBaseParameterTable(CBaseDatabase a_database, CTurboDataTable a_rows)
		{
			database = a_database;
			rows = a_rows;
		}

		public CBaseDatabase database { get; private set; }

		public CTurboDataTable rows { get; private set; }

		public IDictionary<int, IBaseParameter> parameters { get; } = new SortedDictionary<int, IBaseParameter>();

		/// <summary>Defaults the module's settings put in place of the DEFAULT cells, by parameter id.</summary>
		public IDictionary<int, string> defaultValues { get; } = new Dictionary<int, string>();

		public IEnumerable<IBaseParameter> statusParameters
		{
			get { return parameters.Values.Where(p => p.statusFlag); }
		}

		/// <summary>Binds a parameter to its row and adds it under the row's ID.</summary>
		public void addParameter(CBaseParameter a_parameter, int a_nRow)
		{
			a_parameter.m_nRow = a_nRow;
			a_parameter.m_defaultFlags = a_parameter.flagsFromRow();
			parameters.Add(a_parameter.id, a_parameter);
		}
	}

	/// <summary>What string, value and combo parameters share: identity, flags, value and its change events.</summary>
	public abstract partial class CBaseParameter : IBaseParameter
	{
		protected CBaseParameterTable m_table;
		protected CBaseDatabase m_database;
		internal int m_nRow = -1;
		protected internal TParameterFlags m_defaultFlags = TParameterFlags.none;
		private string m_strValue = "";
		private string m_strErrorMessage;
		private TParameterFlags m_flags;

		protected CBaseParameter(CBaseParameterTable a_table)
		{
			m_table = a_table;
			m_database = a_table.database;
		}

		protected string cell(string a_strColumn)
		{
			if (m_nRow < 0 || !m_table.rows.containsColumn(a_strColumn))
			{
				return "";
			}
			return m_table.rows.getItem(a_strColumn, m_nRow) ?? "";
		}

		/// <summary>A cell's text; "$12" stands for text 12 of the module's language.</summary>
		protected string text(string a_strColumn)
		{
			string str = cell(a_strColumn);
			int nID;
			if (str.StartsWith("$") && CMathHelper.tryParseInt(str.Substring(1), out nID))
			{
				return m_database.translateString(nID);
			}
			return str;
		}

		private bool flag(char a_c)
		{
			return cell("FLAGS").IndexOf(a_c) >= 0;
		}

		internal TParameterFlags flagsFromRow()
		{
			TParameterFlags flags = TParameterFlags.hasInfo;
			if (flag('W')) flags |= TParameterFlags.writeable;
			if (flag('C')) flags |= TParameterFlags.hasCommunication;
			return flags;
		}

		public virtual int id
		{
			get { int n; CMathHelper.tryParseInt(cell("ID"), out n); return n; }
		}

		public virtual string name { get { return text("NAME"); } }
		public virtual string shortName { get { return text("SHORTNAME"); } }
		public virtual string comment { get { return text("COMMENT"); } }
		public virtual string unit { get { return text("UNIT"); } }
		public virtual string defaultValue
		{
			get { string str; return m_table.defaultValues.TryGetValue(id, out str) ? str : cell("DEFAULT"); }
		}
		public virtual string communicationItem { get { return cell("ITEM"); } }

		public virtual double minValue
		{
			get { double d; return CMathHelper.tryParseDouble(cell("MIN"), out d) ? d : double.MinValue; }
		}

		public virtual double maxValue
		{
			get { double d; return CMathHelper.tryParseDouble(cell("MAX"), out d) ? d : double.MaxValue; }
		}

		public string rangeString
		{
			get { return minValue.ToString("r", CultureInfo.InvariantCulture) + ".." + maxValue.ToString("r", CultureInfo.InvariantCulture); }
		}

		public bool hasCommunicationEntries
		{
			get { return !string.IsNullOrEmpty(communicationItem); }
		}

		public virtual bool readFlag { get { return flag('R'); } }
		public virtual bool writeFlag { get { return (parameterFlags & TParameterFlags.writeable) != 0; } }
		public virtual bool visibleFlag { get { return !flag('H'); } }
		public virtual bool statusFlag { get { return flag('S'); } }
		public virtual bool executeFlag { get { return flag('E'); } }
		public virtual bool actionFlag { get { return flag('A'); } }
		/// <summary>FLAGS 'D': the parameter is edited only with the device connected (C only says it has communication).</summary>
		public virtual bool communicationFlag { get { return flag('D'); } }
		public bool keepUnchangedByLoadingDefaultFlag { get { return flag('K'); } }
		private TTreeItemFlags? m_treeItemFlags;

		/// <summary>The flags a routine set, else those of the parameter's communication entries.</summary>
		public virtual TTreeItemFlags treeItemFlags
		{
			get { return m_treeItemFlags ?? (hasCommunicationEntries ? TTreeItemFlags.has_communicationItem : TTreeItemFlags.none); }
			set { m_treeItemFlags = value; }
		}

		/// <summary>True while the value is not a valid value of this parameter.</summary>
		public virtual bool invalidFlag
		{
			get { return !isValid(m_strValue); }
		}

		protected abstract bool isValid(string a_strValue);

		public bool modifiedFlag { get; set; }

		public IBaseDatabase database
		{
			get { return m_database; }
		}

		public event TParameterValueChangedDelegate parameterValueChangedEvent;
		public event Action<IBaseParameter, CancelEventArgs> beforeParameterValueChangedEvent;
		public event TParameterFlagsChangedDelegate parameterFlagsChangedEvent;

		/// <summary>The raw value. A change marks the parameter modified and tells the listeners; a listener may veto it.</summary>
		public virtual string Value
		{
			get { return m_strValue; }
			set
			{
				string strValue = value ?? "";
				if (strValue == m_strValue)
				{
					onParameterValueNotChanged();
					return;
				}
				CancelEventArgs args = new CancelEventArgs();
				beforeParameterValueChangedEvent?.Invoke(this, args);
				if (args.Cancel)
				{
					return;
				}
				m_strValue = strValue;
				modifiedFlag = true;
				onParameterValueChanged();
				parameterValueChangedEvent?.Invoke(this, EventArgs.Empty);
			}
		}

		public int intValue
		{
			get { double d; return CMathHelper.tryParseDouble(m_strValue, out d) ? (int)d : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public double doubleValue
		{
			get { double d; return CMathHelper.tryParseDouble(m_strValue, out d) ? d : double.NaN; }
			set { Value = value.ToString("r", CultureInfo.InvariantCulture); }
		}

		public string errorMessage
		{
			get { return m_strErrorMessage; }
			set
			{
				if (m_strErrorMessage == value)
				{
					return;
				}
				m_strErrorMessage = value;
				TParameterFlags flags = string.IsNullOrEmpty(value) ? m_flags & ~TParameterFlags.errorExists : m_flags | TParameterFlags.errorExists;
				onErrorMessageChanged();
				parameterFlags = flags;
			}
		}

		public TParameterFlags parameterFlags
		{
			get { return m_flags; }
			set
			{
				if (m_flags != value)
				{
					TParameterFlags old = m_flags;
					m_flags = value;
					onParameterFlagsChanged(old);
					parameterFlagsChangedEvent?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>The value as the user sees it.</summary>
		public string getProcessed()
		{
			return getProcessedFromRaw(m_strValue);
		}

		public virtual string getProcessedFromRaw(string a_strRaw)
		{
			return a_strRaw;
		}

		/// <summary>Sets the value from what the user sees.</summary>
		public void setProcessed(string a_strValue)
		{
			Value = getRawFromProcessed(a_strValue);
		}

		protected virtual string getRawFromProcessed(string a_strProcessed)
		{
			return a_strProcessed;
		}

		string IBaseParameter.getRawFromProcessed(string a_strProcessed)
		{
			return getRawFromProcessed(a_strProcessed);
		}

		/// <summary>Sets the default value (unless kept, or a_bForceDefault) and clears the modified flag.</summary>
		public virtual bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
		{
			if (keepUnchangedByLoadingDefaultFlag && !a_bForceDefault)
			{
				return false;
			}
			Value = defaultValue;
			modifiedFlag = false;
			return !a_bCheckValid || !invalidFlag;
		}

		public bool loadDefault()
		{
			return loadDefault(true, false);
		}

		public void loadDefaultFlags()
		{
			parameterFlags = m_defaultFlags | (parameterFlags & TParameterFlags.errorExists);
		}

		/// <summary>The value of a column for views and exports ("Value", "Name", "Unit", ...).</summary>
		public virtual string getValue(string a_strColumn)
		{
			switch (a_strColumn)
			{
				case "Value": return getProcessed();
				case "Name": return name;
				case "ShortName": return shortName;
				case "Comment": return comment;
				case "Unit": return unit;
				case "Default": return getProcessedFromRaw(defaultValue);
				case "Range": return rangeString;
				default: return cell(a_strColumn);
			}
		}

		public IList<IBaseParameter> getDirectCommunicationDependetParameters()
		{
			List<IBaseParameter> list = new List<IBaseParameter>();
			foreach (string strID in cell("DEPENDENT").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int nID;
				IBaseParameter parameter;
				if (CMathHelper.tryParseInt(strID, out nID) && m_table.parameters.TryGetValue(nID, out parameter))
				{
					list.Add(parameter);
				}
			}
			return list;
		}

		public virtual IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }

		/// <summary>The interactive edit; the host supplies it, the base changes nothing.</summary>
		public virtual IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
		{
			return (CSimpleActionResult)true;
		}

		protected virtual void onParameterFlagsChanged(TParameterFlags a_oldFlags) { }
		protected virtual void onParameterValueChanged() { }
		protected virtual void onParameterValueNotChanged() { }
		protected virtual void onErrorMessageChanged() { }
		protected virtual void onIconIndexChanged() { }
	}

	/// <summary>A text parameter; a concrete module class derives from it.</summary>
	public abstract class CStringParameter : CBaseParameter, IBaseStringParameter
	{
		protected CStringParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		/// <summary>The MAX cell; without one, the length of the default text.</summary>
		public virtual int maxStringByteLength
		{
			get { int n; return CMathHelper.tryParseInt(cell("MAX"), out n) ? n : (defaultValue ?? "").Length; }
		}

		/// <summary>Any text is valid (isValid); only control characters are not typed into one.</summary>
		public virtual bool isCharInRange(char a_c)
		{
			return !char.IsControl(a_c);
		}

		protected override bool isValid(string a_strValue)
		{
			return true;
		}

		/// <summary>The encoding the device keeps the text in: EDIT "UTF8" or "UNICODE", else ASCII.</summary>
		public StringType stringType
		{
			get
			{
				switch (cell("EDIT").ToUpperInvariant())
				{
					case "UTF8": return StringType.STRING_TYPE_UTF8;
					case "UNICODE": return StringType.STRING_TYPE_UNICODE;
					default: return StringType.STRING_TYPE_ASCII;
				}
			}
		}
	}

	/// <summary>A number between minValue and maxValue, shown in the EDIT format (e.g. "0.0").</summary>
	public class CValueParameter : CBaseParameter, IBaseValueParameter
	{
		/// <summary>One unit of the EDIT format's last decimal ("0.0" or "%0.1lf" gives 0.1), else 1.</summary>
		public virtual double stepWidth
		{
			get { return Math.Pow(10, -getDecimalPlaces()); }
		}

		public CValueParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		string IBaseValueParameter.formatConversion
		{
			get { return formatEditValue; }
		}

		/// <summary>The decimals of the edit format ("0.0" gives 1).</summary>
		public int getDecimalPlaces()
		{
			string strFormat = CAnsiCFormatter.getNETFormatString(formatEditValue);
			int nPoint = strFormat.IndexOf('.');
			return nPoint < 0 ? 0 : strFormat.Length - nPoint - 1;
		}

		protected virtual string formatEditValue
		{
			get { return cell("EDIT"); }
		}

		public object formatConversion
		{
			get { return formatEditValue; }
		}

		protected override bool isValid(string a_strValue)
		{
			double d;
			return CMathHelper.tryParseDouble(a_strValue, out d) && d >= minValue && d <= maxValue;
		}

		/// <summary>"min .. max" in the shown format; empty for a parameter without range.</summary>
		public string getProcessedRangeString()
		{
			if (cell("MIN") == "" && cell("MAX") == "")
			{
				return "";
			}
			return getProcessedFromRaw(minValue.ToString("r", CultureInfo.InvariantCulture)) + " .. " + getProcessedFromRaw(maxValue.ToString("r", CultureInfo.InvariantCulture));
		}

		public override string getProcessedFromRaw(string a_strRaw)
		{
			double d;
			if (!CMathHelper.tryParseDouble(a_strRaw, out d))
			{
				return a_strRaw;
			}
			string strFormat = CAnsiCFormatter.getNETFormatString(formatEditValue);
			return string.IsNullOrEmpty(strFormat) ? d.ToString(CultureInfo.InvariantCulture) : d.ToString(strFormat, CultureInfo.InvariantCulture);
		}

		protected override string getRawFromProcessed(string a_strProcessed)
		{
			double d;
			return CMathHelper.tryParseDouble(a_strProcessed, out d) ? d.ToString("r", CultureInfo.InvariantCulture) : a_strProcessed;
		}
	}

	/// <summary>A choice among the COMBO entries ("0=$20;1=$21"); the value is the entry's number.</summary>
	public class CComboParameter : CBaseParameter, IBaseComboParameter
	{
		public CComboParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		public bool isToggle
		{
			get { return cell("FLAGS").IndexOf('T') >= 0; }
		}

		/// <summary>The entries as a table of the columns VALUE and NAME.</summary>
		public IBaseUserTable getLinkedTable()
		{
			return new CComboLinkedTable(entries, entryIcons);
		}

		/// <summary>The ICONS cell ("-1;0;1"): each entry's icon index in the module's icon list, or null if empty.</summary>
		public int[] entryIcons
		{
			get
			{
				string strIcons = cell("ICONS");
				if (strIcons == "")
				{
					return null;
				}
				int nIcon;
				return strIcons.Split(';').Select(s => CMathHelper.tryParseInt(s.Trim(), out nIcon) ? nIcon : -1).ToArray();
			}
		}

		public string getValueColumn()
		{
			return CComboLinkedTable.VALUE_COLUMN;
		}

		public string getNameColumn()
		{
			return CComboLinkedTable.NAME_COLUMN;
		}

		/// <summary>The entries as value and text, in table order.</summary>
		public IList<KeyValuePair<string, string>> entries
		{
			get
			{
				List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
				foreach (string strEntry in cell("COMBO").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = strEntry.Split(new[] { '=' }, 2);
					string strText = parts.Length > 1 ? parts[1] : parts[0];
					int nID;
					if (strText.StartsWith("$") && CMathHelper.tryParseInt(strText.Substring(1), out nID))
					{
						strText = m_database.translateString(nID);
					}
					list.Add(new KeyValuePair<string, string>(parts[0].Trim(), strText));
				}
				return list;
			}
		}

		protected override bool isValid(string a_strValue)
		{
			return entries.Any(e => e.Key == a_strValue);
		}

		public override string getProcessedFromRaw(string a_strRaw)
		{
			foreach (KeyValuePair<string, string> entry in entries)
			{
				if (entry.Key == a_strRaw)
				{
					return entry.Value;
				}
			}
			return a_strRaw;
		}

		protected override string getRawFromProcessed(string a_strProcessed)
		{
			foreach (KeyValuePair<string, string> entry in entries)
			{
				if (entry.Value == a_strProcessed)
				{
					return entry.Key;
				}
			}
			return a_strProcessed;
		}
	}
}
