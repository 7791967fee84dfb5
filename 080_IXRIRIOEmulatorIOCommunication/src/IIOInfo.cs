namespace IXRIRIO.EmulatorIOCommunication
{
	/// <summary>One IO of an emulator: an input the host writes or an output it reads, with its range and display.</summary>
	public interface IIOInfo
	{
		string name { get; }
		string unit { get; }
		bool isInput { get; }
		double min { get; }
		double max { get; }
		int decimalPlaces { get; }
		double Value { get; set; }
	}
}
