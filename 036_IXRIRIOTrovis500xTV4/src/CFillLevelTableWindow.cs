/*
 * Builds a read-only window with one table row per fill level of a medium in its container: the
 * characteristic's grid levels below the permissible height, then that height itself. For each
 * level, the container gives the volume, the filling is that volume as a share of the container's
 * full volume, and the container system gives the differential pressure. The containerHs setter
 * fills a text line above the table, so it can be set after the window is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.Trovis5007_TV4;
using IXRIRIO.Trovis5007_TV4.Characteristics;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Media;

namespace IXRIRIO.Trovis500x_TV4
{
    // ==========================================================
    // CFillLevelTableWindow
    // ==========================================================
    /// <summary>
    /// The fill-level table of a medium in its container: for each level of the characteristic up to the
    /// permissible height, and the permissible height itself, the volume, the filling and the differential pressure.
    /// </summary>
    public class CFillLevelTableWindow : Window
    {
        // ==========================================================
        // row of the table
        public class CRow
        {
            public string level { get; set; }
            public string volume { get; set; }
            public string filling { get; set; }
            public string differentialPressure { get; set; }
        }

        private readonly TextBlock m_ctrlMeasuringLineTextBlock = new TextBlock { Margin = new Thickness(4) };

        public CFillLevelTableWindow(CContainer a_container, CMedium a_medium, CContainerSystem a_containerSystem,
            CCharacteristic a_characteristic, double a_fPermissibleHeight)
        {
            Title = a_medium.code;
            Width = 480;
            Height = 480;
            // Grid levels at or above the permissible height are dropped, and the height is
            // appended once, so it always ends the table. For example, grid 0, 1, 2, 3 with a
            // height of 2.5 gives 0, 1, 2, 2.5.
            IEnumerable<double> levels = a_characteristic.gridPoints.Select(p => p.level).Where(l => l < a_fPermissibleHeight)
                .Concat(new[] { a_fPermissibleHeight });
            // ToList runs the lazy level query once, so every row is computed here in the
            // constructor.
            List<CRow> rows = levels.Select(fLevel =>
            {
                double fVolume = a_container.getVolumeForLevel(fLevel);
                // Filling is the volume in percent of the full volume. For example, 3 m³ in a 12
                // m³ container gives "25.0 %".
                return new CRow
                {
                    level = fLevel.ToString("0.000") + " m",
                    volume = fVolume.ToString("0.000") + " m³",
                    filling = (fVolume * 100 / a_container.volume).ToString("0.0") + " %",
                    differentialPressure = a_containerSystem.calculateDifferentialPressure(fLevel, a_container, a_medium).ToString("0.0") + " mbar"
                };
            }).ToList();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(m_ctrlMeasuringLineTextBlock, Dock.Top);
            panel.Children.Add(m_ctrlMeasuringLineTextBlock);
            // This is the DockPanel's last child, so the grid fills the space below the docked
            // text line.
            panel.Children.Add(new DataGrid { ItemsSource = rows, IsReadOnly = true });
            Content = panel;
        }

        /// <summary>The height of the measuring line [m], shown above the table.</summary>
        public double containerHs
        {
            // A value of 1.5 shows as "Hs = 1.500 m".
            set { m_ctrlMeasuringLineTextBlock.Text = "Hs = " + value.ToString("0.000") + " m"; }
        }
    }
}
