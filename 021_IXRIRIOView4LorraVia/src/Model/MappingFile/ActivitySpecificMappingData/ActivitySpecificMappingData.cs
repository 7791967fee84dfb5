using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData
{
	/// <summary>The user level the export works at.</summary>
	public class ChangeUserLevelActivityMappingData : ActivityMappingData
	{
		[XmlAttribute]
		public int TV4UserLevelValue { get; set; }
	}

	/// <summary>The parameters that put the device back to its delivery state, in order, each with the time to wait after it.</summary>
	public class ResetDeviceToDeliveryStateActivityMappingData : ActivityMappingData
	{
		[XmlElement("FirmwareDependentResetInformation")]
		public List<FirmwareDependentResetInformation> FirmwareDependentResetInfo { get; set; } = new List<FirmwareDependentResetInformation>();

		public class FirmwareDependentResetInformation
		{
			[XmlAttribute]
			public string TV4ParameterId { get; set; }

			[XmlAttribute]
			public int WaitTimeInMilliseconds { get; set; }
		}
	}
}
