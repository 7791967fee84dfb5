/*
 * Orientation values matched against a container's angle: 0 horizontal, 90 vertical.
 */
namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    public enum EContainerAngle
    {
        HORIZONTAL = 0,
        VERTICAL = 90
    }
}
