/*
 * Declares the settable data of a medium entry: a code, nominal, safe and usable capacities,
 * differential pressure limits, an operating filling limit, a unit and two validity flags. It
 * holds no logic; implementers decide storage and checks.
 */
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Media {
    public interface IListMedium {
        string code {
            get;
            set;
        }

        double maxCapacityNominal {
            get;
            set;
        }

        double maxDifferentialPressure {
            get;
            set;
        }

        double minDifferentialPressure {
            get;
            set;
        }

        double operatingFillingLimit {
            get;
            set;
        }

        double safeCapacityNominal {
            get;
            set;
        }

        EMediumUnit unit {
            get;
            set;
        }

        double usableCapacityWork {
            get;
            set;
        }

        bool IsMaxDP100Valid {
            get;
            set;
        }

        bool IsMinDP100Valid {
            get;
            set;
        }
    }
}
