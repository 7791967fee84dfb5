/*
 * One medium row whose four values are all kept as text.
 */
namespace IXRIRIO.Trovis500x_TV4
{
	public class CMediumDataRow
	{
		public string mediumKey { get; set; }

		public string mediumPressure { get; set; }

		public string mediumLiquidDensity { get; set; }

		public string mediumTag { get; set; }
	}
}
