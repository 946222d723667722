/*
 * Three signs whose underlying integer values are -1, 0 and 1.
 */
namespace Welveren.MeshDemolisher
{
    public enum Sign
    {
        NEGATIVE = -1,
        ZERO = 0,
        POSITIVE = 1
    }
}
