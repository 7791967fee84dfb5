using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
	/// <summary>
	/// The mapping file of one device type (LorraVia\MappingFiles\&lt;DEVICE_TYPE&gt;.xml): per firmware the
	/// module to use and how order data columns map to its parameters, plus the data of single activities.
	/// <code>
	/// &lt;RenvirexExportMappingFile&gt;
	///   &lt;MappingData FirmwareVersion="2.10" TrovisViewModuleKey="Trovis5000\Trovis5007" TrovisViewModuleVersion="1"&gt;
	///     &lt;ParameterMappingEntry OracleParameterId="TAGNO" TrovisViewParameterId="1" Flags="IsRequired"&gt;
	///       &lt;SapValueMapping&gt;&lt;Value Sap="DIN" TrovisView="0" /&gt;&lt;/SapValueMapping&gt;
	///     &lt;/ParameterMappingEntry&gt;
	///   &lt;/MappingData&gt;
	///   &lt;ChangeUserLevelActivityMappingData TrovisViewModuleVersion="0" TV4UserLevelValue="2" /&gt;
	///   &lt;ResetDeviceToDeliveryStateActivityMappingData TrovisViewModuleVersion="1"&gt;
	///     &lt;FirmwareDependentResetInformation TV4ParameterId="20" WaitTimeInMilliseconds="500" /&gt;
	///   &lt;/ResetDeviceToDeliveryStateActivityMappingData&gt;
	/// &lt;/RenvirexExportMappingFile&gt;
	/// </code>
	/// Activity data of module version 0 serves every version that has none of its own.
	/// </summary>
	public class RenvirexExportMappingFile
	{
		[XmlElement("MappingData")]
		public List<RenvirexExportMappingData> MappingData { get; set; } = new List<RenvirexExportMappingData>();

		[XmlElement("ChangeUserLevelActivityMappingData", typeof(ChangeUserLevelActivityMappingData))]
		[XmlElement("ResetDeviceToDeliveryStateActivityMappingData", typeof(ResetDeviceToDeliveryStateActivityMappingData))]
		public List<ActivityMappingData> ActivityMappingData { get; set; } = new List<ActivityMappingData>();

		/// <returns>The mapping of the given firmware, or null when the file has none.</returns>
		public RenvirexExportMappingData GetMappingData(string a_firmwareVersion)
		{
			return MappingData.FirstOrDefault(a_data => a_data.FirmwareVersion == a_firmwareVersion);
		}

		public T GetActivitySpecificMappingData<T>(int a_trovisViewModuleVersion) where T : ActivityMappingData
		{
			IEnumerable<T> data = ActivityMappingData.OfType<T>();
			return data.FirstOrDefault(a_data => a_data.TrovisViewModuleVersion == a_trovisViewModuleVersion)
				?? data.FirstOrDefault(a_data => a_data.TrovisViewModuleVersion == 0);
		}
	}

	public class RenvirexExportMappingData
	{
		[XmlAttribute]
		public string FirmwareVersion { get; set; }

		[XmlAttribute]
		public string TrovisViewModuleKey { get; set; }

		[XmlAttribute]
		public int TrovisViewModuleVersion { get; set; }

		[XmlElement("ParameterMappingEntry")]
		public List<ParameterMappingEntry> ParameterMappingEntries { get; set; } = new List<ParameterMappingEntry>();
	}

	/// <summary>Which parameter (by ID) of the module an order data column goes to.</summary>
	public class ParameterMappingEntry
	{
		[XmlAttribute]
		public string OracleParameterId { get; set; }

		[XmlAttribute]
		public string TrovisViewParameterId { get; set; }

		[XmlAttribute]
		public ParameterMappingEntryFlags Flags { get; set; }

		public SapValueMapping SapValueMapping { get; set; }
	}

	/// <summary>Order data values and the parameter values they stand for.</summary>
	public class SapValueMapping
	{
		[XmlElement("Value")]
		public List<SapValue> Values { get; set; } = new List<SapValue>();

		/// <returns>The parameter value of an order data value, or null for a value the table lacks.</returns>
		public string this[string a_sapValue]
		{
			get { return Values.FirstOrDefault(a_value => a_value.Sap == a_sapValue)?.TrovisView; }
		}
	}

	public class SapValue
	{
		[XmlAttribute]
		public string Sap { get; set; }

		[XmlAttribute]
		public string TrovisView { get; set; }
	}

	/// <summary>The data of one activity for one module version (0: for all versions).</summary>
	public abstract class ActivityMappingData
	{
		[XmlAttribute]
		public int TrovisViewModuleVersion { get; set; }
	}
}
