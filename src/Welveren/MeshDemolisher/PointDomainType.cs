/*
 * Point domain shapes; MESH is numbered 100, apart from the three primitive shapes numbered 0 to
 * 2.
 */
namespace Welveren.MeshDemolisher
{
    public enum PointDomainType
    {
        SPHERE = 0,
        CUBE = 1,
        CYLINDER = 2,
        MESH = 100
    }
}
