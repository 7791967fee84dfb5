/*
 * Pairs a numeric format version with its display name.
 */
namespace IXRIRIO.TrovisView4Logic
{
    public class CVersionInfo
    {
        public string translatedVersionName { get; set; }
        public int version { get; set; }
    }
}
