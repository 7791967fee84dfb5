using System;
using System.Linq;
using IXRIRIO.Tests.HostModel;
using Xunit;

namespace IXRIRIO.Tests.DeviceModules
{
	/// <summary>The 500x module's logic that runs without its windows.</summary>
	[Collection("HostModel")]
	public class Trovis500xTests
	{
		[Fact]
		public void permissibleLevelForAVolume()
		{
			CKernel.run(() =>
			{
				// vertical flat tank D 2 m, H 4 m; a characteristic of 3 points; the volume π m³
				object[] values = { 2, 0, 0, 0, 0, 2000, 4000, 0, 0, 0, 0, 9500, 0, 3, 0, 0, 0, 0, 0, 0, Math.PI };
				string strLevel = Trovis500x_TV4.CMain.determinePermissibleContainerLevelForVolume(Trovis5007Tests.items(values), CKernel.database);
				Assert.Equal(1, double.Parse(strLevel, System.Globalization.CultureInfo.InvariantCulture), 4);

				// an invalid tank (dished ends taller than the tank) falls back to the height (slot 6) times the permissible filling (slot 11)
				values[2] = 1;
				values[6] = 500;
				values[11] = 8000;
				Assert.Equal("0.4", Trovis500x_TV4.CMain.determinePermissibleContainerLevelForVolume(Trovis5007Tests.items(values), CKernel.database));
			});
		}
	}
}
