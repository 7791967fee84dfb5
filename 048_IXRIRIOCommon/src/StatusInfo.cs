using System;
using System.Collections.Generic;

namespace IXRIRIO.Common
{
	public enum StatusSeverity
	{
		Error,
		Warning,
		Information
	}

	/// A message about an object, e.g. an error of a data record item, with the object as its source.
	public class StatusInfo
	{
		public StatusInfo( string a_strText, StatusSeverity a_severity, Guid _guid, object _sender )
		{
			Text = a_strText;
			Severity = a_severity;
			Guid = _guid;
			Source = _sender;
		}

		public string Text { get; }
		public StatusSeverity Severity { get; }
		public Guid Guid { get; }
		public object Source { get; }
	}

	public interface INotifyStatusInfo
	{
		IEnumerable<StatusInfo> GetStatusInfo();
	}
}
