/*
 * Static action entry points that receive a flat list of tree items; item 0 is an execution flag,
 * and a nonzero flag makes every entry return at once without work. Most entries hand the items
 * from index 1 onward to CMediaFactory, together with a selector naming the edited parameter: an
 * EKnownParameters value, an EPermissibleParameter value or an EMediumFlags value. The two entries
 * that work on all media rebuild the domain objects from the list in a fixed order: container,
 * characteristic, container system, then MEDIA_COUNT media. They initialize these objects and then
 * write the results back into the same positions, starting again at index 1.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Schema;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Common;
using IXRIRIO.Trovis5007_TV4.Media;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Characteristics;
using IXRIRIO.Trovis5007_TV4.Enumerations;
using IXRIRIO.Trovis5007_TV4;
using System.Collections;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// CMain has no fields; each entry reads and writes only through the list it is given and
    /// CMediaFactory.
    /// </summary>
    public class CMain
    {
        /// <summary>
        /// A nonzero flag returns false, which is converted to CSimpleActionResult; otherwise it
        /// returns true after the factory call. The factory decides which items from index 1 onward
        /// are read and written. The selector here is EKnownParameters.DIAMETER_HEIGHT.
        /// </summary>
        public static CSimpleActionResult updateContainerData(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            // Position in a_parameters; the execution flag sits at 0, so factory data starts at 1.
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;
            CMediaFactory.updateContainerData(
                a_parameters,
                a_applicationInfo,
                EKnownParameters.DIAMETER_HEIGHT,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Same flag check and the same factory call with DIAMETER_HEIGHT as updateContainerData,
        /// so both entries give the same result for the same list.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByDiameter(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerData(
                a_parameters,
                a_applicationInfo,
                EKnownParameters.DIAMETER_HEIGHT,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Differs from the entries above only in the selector EKnownParameters.HEIGHT passed
        /// through to CMediaFactory.updateContainerData.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByHeight(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerData(
                a_parameters,
                a_applicationInfo,
                EKnownParameters.HEIGHT,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Calls CMediaFactory.updateContainerDataByPermissibleValue instead; the three
        /// ByPermissible entries differ only in the EPermissibleParameter selector, here
        /// FILLING_LEVEL_CHANGED.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByPermissibleFillingLevel(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerDataByPermissibleValue(
                a_parameters,
                a_applicationInfo,
                EPermissibleParameter.FILLING_LEVEL_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Permissible-value update with selector HEIGHT_CHANGED.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByPermissibleHeight(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerDataByPermissibleValue(
                a_parameters,
                a_applicationInfo,
                EPermissibleParameter.HEIGHT_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Permissible-value update with selector VOLUME_CHANGED.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByPermissibleVolume(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerDataByPermissibleValue(
                a_parameters,
                a_applicationInfo,
                EPermissibleParameter.VOLUME_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Container update with selector EKnownParameters.VOLUME.
        /// </summary>
        public static CSimpleActionResult updateContainerDataByVolume(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateContainerData(
                a_parameters,
                a_applicationInfo,
                EKnownParameters.VOLUME,
                l_iNextIndex);
            return true;
        }


        /// <summary>
        /// The medium entries call CMediaFactory.updateMediumData with an EMediumFlags value;
        /// CMedium.init tests such flags on mediumFlags to decide which values it keeps and which
        /// it recomputes. NONE sets none of them.
        /// </summary>
        public static CSimpleActionResult updateMediumData(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateMediumData(
                a_parameters,
                a_applicationInfo,
                EMediumFlags.NONE,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// With REFERENCE_END_VALUE_CHANGED and pressure data in use, CMedium.init reads
        /// referenceEndValue in the medium's unit and converts it to cubic meters.
        /// </summary>
        public static CSimpleActionResult updateMediumDataByReferenceEndValue(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateMediumData(
                a_parameters,
                a_applicationInfo,
                EMediumFlags.REFERENCE_END_VALUE_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// With MIXED_DENSITY_CHANGED, CMedium.init derives operatingFillingLimit from rhoMixed
        /// instead of deriving rhoMixed from the limit.
        /// </summary>
        public static CSimpleActionResult updateMediumDataByMixedDensity(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateMediumData(
                a_parameters,
                a_applicationInfo,
                EMediumFlags.MIXED_DENSITY_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// With GAS_COLUMN_CORRECTION_CHANGED and the correction inactive, CMedium.init zeroes
        /// rhoContainer and rhoMeasuringLine so they drop out of the pressure formulas.
        /// </summary>
        public static CSimpleActionResult updateMediumDataByeGasColumnCorrection(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            int l_iNextIndex = 0;
            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return false;
            l_iNextIndex++;

            CMediaFactory.updateMediumData(
                a_parameters,
                a_applicationInfo,
                EMediumFlags.GAS_COLUMN_CORRECTION_CHANGED,
                l_iNextIndex);
            return true;
        }

        /// <summary>
        /// Performs the whole rebuild here. A nonzero flag returns true, unlike the entries above,
        /// which return false. Every medium is created with NOMINAL_CAPACITY_TYPE_CHANGED, which
        /// makes CMedium.init recompute demandedMaxDifferentialPressure from the container before
        /// it solves the densities.
        /// </summary>
        public static CSimpleActionResult updateMediumDataByeNominalCapacityType(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            // Keeps the media in reading order so the extraction loop writes each one back to its
            // own slots.
            IList<CMedium> l_lstMedia = new List<CMedium>();
            int l_iNextIndex = 0;

            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return true;
            l_iNextIndex++;

            // Each create call reads from l_iNextIndex and advances it by ref, so the call order
            // must match the layout of the list.
            CContainer l_container =
                CMediaFactory.createContainerFromData(
                    a_parameters,
                    ref l_iNextIndex);
            CCharacteristic l_characteristic =
                CMediaFactory.createCharacteristicFromData(
                    a_parameters,
                    ref l_iNextIndex);
            CContainerSystem l_containerSystem =
                CMediaFactory.createContainerSystemFromData(
                    a_parameters,
                    ref l_iNextIndex);
            // The container needs the characteristic's grid points, so the characteristic is
            // created first and is initialized afterwards with that container.
            l_container.init(l_characteristic.gridPoints);
            l_characteristic.init(l_container,
                1000);
            // Each medium is initialized right after it is read; init uses the already initialized
            // container and container system for volumes, heights and filling limits.
            for (int i = 0; i < CTrovis5007Constants.MEDIA_COUNT; i++) {
                l_lstMedia.Add(
                    CMediaFactory.createMediumFromData(
                        a_parameters,
                        ref l_iNextIndex,
                        EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED));
                l_lstMedia[i].init(l_container, l_containerSystem);
            }
            // extract all the data from the domain objects which can be changed
            // i'll start with the index 1 (because of the execution flag)
            l_iNextIndex = 1;
            // Writing restarts at index 1 and runs in the same order as reading, so a value lands
            // in its source slot only when each extract call consumes as many items as its create
            // call.
            CMediaFactory.extractDataFromContainer(l_container, a_parameters, ref l_iNextIndex);
            CMediaFactory.extractDataFromCharacteristic(l_characteristic, a_parameters, ref l_iNextIndex);
            CMediaFactory.extractDataFromContainerSystem(l_containerSystem, a_parameters, ref l_iNextIndex);
            foreach (CMedium l_medium in l_lstMedia) {
                CMediaFactory.extractDataFromMedium(l_medium, a_parameters, ref l_iNextIndex);
            }
            return true;
        }

        /// <summary>
        /// Same rebuild as updateMediumDataByeNominalCapacityType, but media are created with
        /// EMediumFlags.NONE, so init does not recompute demandedMaxDifferentialPressure from the
        /// container.
        /// </summary>
        public static CSimpleActionResult updateAllMediaData(
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations)
        {
            IList<CMedium> l_lstMedia = new List<CMedium>();
            int l_iNextIndex = 0;

            // check the execution flag    
            if (a_parameters[l_iNextIndex].intValue != 0) return true;
            l_iNextIndex++;

            CContainer l_container =
                CMediaFactory.createContainerFromData(
                    a_parameters,
                    ref l_iNextIndex);
            CCharacteristic l_characteristic =
                CMediaFactory.createCharacteristicFromData(
                    a_parameters,
                    ref l_iNextIndex);
            CContainerSystem l_containerSystem =
                CMediaFactory.createContainerSystemFromData(
                    a_parameters,
                    ref l_iNextIndex);
            // Same dependency as above: grid points first, then the characteristic bound to the
            // container.
            l_container.init(l_characteristic.gridPoints);
            l_characteristic.init(l_container,
                1000);
            // MEDIA_COUNT media are read in sequence after the container system items.
            for (int i = 0; i < CTrovis5007Constants.MEDIA_COUNT; i++) {
                l_lstMedia.Add(
                    CMediaFactory.createMediumFromData(
                        a_parameters,
                        ref l_iNextIndex,
                        EMediumFlags.NONE));
                l_lstMedia[i].init(l_container, l_containerSystem);
            }

            // extract all the data from the domain objects which can be changed
            // i'll start with the index 1 (because of the execution flag)
            l_iNextIndex = 0;
            // Starting at 0 and incrementing gives the same start index 1 as the reading pass.
            l_iNextIndex++;

            CMediaFactory.extractDataFromContainer(l_container, a_parameters, ref l_iNextIndex);
            CMediaFactory.extractDataFromCharacteristic(l_characteristic, a_parameters, ref l_iNextIndex);
            CMediaFactory.extractDataFromContainerSystem(l_containerSystem, a_parameters, ref l_iNextIndex);
            // foreach follows insertion order, so media are written back in the order they were
            // read.
            foreach (CMedium l_medium in l_lstMedia) {
                CMediaFactory.extractDataFromMedium(l_medium, a_parameters, ref l_iNextIndex);
            }
            return true;
        }
    }
}
