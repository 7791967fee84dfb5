/*
 * Static entry points, called from mapping functions, compute a permissible fill level, draw a
 * tank diagram for the host and run the medium plausibility dialog. Each entry point first
 * switches the shared language resource manager to the caller's language. The level and drawing
 * paths read one flat parameter list in a fixed order: the media factory builds a container, then
 * a characteristic, then (for drawing only) a container system. All of them advance one shared
 * position index. The container must be initialised with the characteristic's grid points before
 * its validity, levels or dimensions are read.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis5007_TV4;
using IXRIRIO.Trovis5007_TV4.Characteristics;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.Trovis5007_TV4.Enumerations;
using IXRIRIO.TV4Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;


namespace IXRIRIO.Trovis500x_TV4
{
    /// <summary>
    /// Interne Trovis 500x Klasse; Service für die Trovis500x
    /// </summary>
    public class CMain
    {
        #region Funktions der Fachlogik





        #region "Zone 1"

        public static string determinePermissibleContainerLevelForVolume(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // Culture setzen, da diese Methode aus Mapping Functions gecallt wird
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);

            // Shared read cursor; each factory call below advances it past the parameters it
            // consumed, so the call order must match the parameter layout.
            int nPosition = 0;
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref nPosition, EKnownParameters.HEIGHT);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref nPosition);
            // Initialisation must run before isValid or getLevelForVolume is read.
            container.init(characteristic.gridPoints);

            if (!container.isValid)
            {
                // Fallback when the container data is invalid: the result is taken directly from
                // the raw size and limit parameters at fixed indices.
                double fScaledSize = a_parameters[6].doubleValue * CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH;
                double fScaledLimit = a_parameters[11].doubleValue * CTrovis500xConstants.SCALING_FACTOR_HUNDREDTH;
                // The limit is treated as a percentage of the size, hence the division by 100;
                // invariant formatting gives a culture-independent decimal point even though the
                // language was just changed.
                return (fScaledSize * fScaledLimit / 100.0).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }

            // After both factory reads, nPosition points at the parameter that follows the
            // characteristic data, which holds the volume to convert into a level.
            return container.getLevelForVolume(a_parameters[nPosition].doubleValue).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }
        #endregion

        #region "Zone 3"
        private static Image drawContainerImage(
            CContainer a_container, 
            string a_strDiameterShortName, string a_strHeightShortName, string a_strPermissibleHeightShortName, 
            double a_fMeasuringLineHeight, string a_strMeasuringLineShortName, 
            ENominalCapacity a_nominalCapacity,
            CCharacteristic a_characteristic)
        {
            // Builds a detailed (non-overview) tank drawing owned by the main window.
            CTankDrawingCreator creator = new CTankDrawingCreator(Application.Current.MainWindow);
            creator.isOverview = false;
            // Tankdaten übergeben für Zeichnung
            creator.type = a_container.type;
            creator.bottom = a_container.bottomShape;
            creator.D = a_container.diameter;
            creator.L = a_container.height;
            creator.Hmark = a_container.permissibleHeight;
            creator.angle = a_container.angle;
            creator.fillingLimit = a_container.permissibleFillingLimit;


            // Abfrage, ob Boden überhaupt vorhanden ist
            if (a_container.parts.Any(item => item is CContainerEnd))
            {
                // All container ends contribute; with two ends of radius 100 and 120 the drawing
                // uses 110.
                creator.radius = a_container.parts.Where(part => part is CContainerEnd).Select(part => ((CContainerEnd)part).radius).Average();
            }
            else
            {
                // A container with no end parts is drawn with radius zero.
                creator.radius = 0;
            }

            

            creator.Hs = a_fMeasuringLineHeight  ;
            // True only when the system's nominal capacity is MAX.
            creator.bMCN = a_nominalCapacity == ENominalCapacity.MAX;


            creator.gridPoints = a_characteristic.gridPoints.Count;
            creator.characteristic = new List<System.Windows.Point>(a_characteristic.gridPoints.Count);
            foreach (CGridPoint point in a_characteristic.gridPoints)
            {
                // Each grid point becomes a curve point with level on X and volume on Y.
                creator.characteristic.Add(new System.Windows.Point(point.level, point.volume));
            }
            

            // Kurzformen des Längenmaßes übergeben
            creator.textDI = a_strDiameterShortName;
            // The short names are the unit labels printed next to each dimension in the drawing.
            creator.textH = a_strHeightShortName;
            creator.textHvalid = a_strPermissibleHeightShortName;
            creator.textHs = a_strMeasuringLineShortName;


            // Image zurückliefern
            var a_image = new Image()
            {
                                
                MinWidth = 600,
                MinHeight = 300,
                
                Stretch = System.Windows.Media.Stretch.Uniform,
                
                StretchDirection = System.Windows.Controls.StretchDirection.Both,

                Source = new DrawingImage(creator.createTankDrawing())
            };

            // Uniform stretch in both directions keeps the tank's proportions at any host size,
            // with a minimum of 600 by 300.
            return a_image;
        }

        /// <summary>
        /// Service für das entsprechende Medienobjekt 
        /// </summary>
        /// <param name="a_parameters">Parameter für den Service</param>
        /// <param name="a_applicationInfo">IXRIRIO-Objekt für die Kommunikation mit TROVIS-VIEW</param>
        public static void drawContainer(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo)
        {
            // Culture setzen, da diese Methode aus Mapping Functions gecallt wird
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);

            // Kurzformen für das Bezeichnung des Längenmaßes holen
            string strDiameterShortName = a_parameters[5].shortName;
            // Labels are read from fixed positions in the parameter list, independently of the
            // factory cursor used below.
            string strHeightShortName = a_parameters[8].shortName;
            string strPermissibleHeightShortName = a_parameters[9].shortName;
            string strMeasuringLineShortName = null;

            // Index 12 holds the measuring line label.
            strMeasuringLineShortName = a_parameters[1 + 8 + 2 + 1].shortName;

            // Tankzeichnung erstellen
            int nPosition = 0;
            // Unlike the level service, no height parameter key is passed here.
            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref nPosition);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref nPosition);
            // Reads the data that follows the characteristic; it supplies the nominal capacity for
            // the drawing.
            CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref nPosition);
            

            // Container erstellen
            container.init(characteristic.gridPoints);
            var isValid = container.isValid;

            // Charakteristkurve für die Flüssigkeitsmessung erstellen
            characteristic.init(container, 1000);

            // Zeichnung erstellen
            Image image = drawContainerImage(container, strDiameterShortName, strHeightShortName, 
                strPermissibleHeightShortName, container.measuringLineHeight, strMeasuringLineShortName,  
                containerSystem.nominalCapacity, characteristic);
            image.Margin = new Thickness(5);
            // The host collects the finished element through this additional value key.
            a_applicationInfo.setAdditionalValue("wpfFrameworkElement", image);
        }

        #endregion



        #region "Mechanismen Trennlinienkonzept"

        /// <summary>
        /// Plausibilitätsprüfung Medium über eigenes GUI
        /// </summary>
        /// <param name="a_parameters"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperations"></param>
        /// <returns></returns>
        public static CSimpleActionResult mediaParameterCheck(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Without a running WPF application no dialog can be shown, so the check passes
            // immediately.
            if (Application.Current == null) return true;

            // Culture setzen, da diese Methode aus Mapping Functions gecallt wird
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);
            ((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getUserLevel();
            bool dialogResult = false;

            int serviceType = a_parameters[0].intValue;
            // The first parameter selects the service type.
            switch (serviceType)
            {
                // Types 0 and 1 share the overview dialog.
                case 0:
                case 1:
                    COverviewWindowViewModel viewModel = new COverviewWindowViewModel(a_applicationInfo, a_parameters);
                    COverviewWindow overViewWindow = new COverviewWindow(a_applicationInfo)
                    {
                        DataContext = viewModel,
                        Icon = Application.Current.MainWindow.Icon,
                        Owner = Application.Current.MainWindow
                    };
                    // The view model cannot close its window itself, so its closing event is wired
                    // to Close.
                    viewModel.OnClosing += (s, e) => { overViewWindow.Close(); };
                    // ShowDialog blocks until the window closes; the dialog's result becomes the
                    // check result.
                    dialogResult = overViewWindow.ShowDialog().Value;
                    break;
                // Any other type only shows a warning, and the check fails.
                default:
                    ((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("STR_MSG_6"),
                            a_applicationInfo.applicationTitle,ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                    break;
            }
            // False unless the overview dialog returned true.
            return dialogResult;
        }
        #endregion

        #endregion

        public enum TMinMaxLimit
        {
            /// <summary>
            /// Min and max are fixed to 0 and 1.
            /// </summary>
            MIN_MAX_LIMIT_MIN = 0,
            MIN_MAX_LIMIT_MAX = 1,
        }
    }
}
