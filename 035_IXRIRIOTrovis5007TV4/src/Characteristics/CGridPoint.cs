namespace IXRIRIO.Trovis5007_TV4.Characteristics {
    /// <summary>
    /// Class for grid points, representing the characteristic curve.
    /// </summary>
    public class CGridPoint {
        /// <summary>
        /// Gets/sets the gradient value. {double}
        /// </summary>
        public double gradient {
            // Volume change per unit level; it is filled only by the characteristic's init.
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the level value. {double}
        /// </summary>
        public double level {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the volume value. {double}
        /// </summary>
        public double volume {
            get;
            set;
        }
    }
}
