/*
 * A contract for a point with indexed axes that can convert to Point3D.
 */
namespace Welveren.MeshDemolisher
{
    public interface IPointLocation
    {
        int GetAxisCount();
        double GetAxis(int n);
        Point3D ToPoint3D();
    }
}
