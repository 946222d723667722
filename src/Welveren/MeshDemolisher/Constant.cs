/*
 * Shared epsilon tolerances, one for doubles (1e-7) and one for floats (1e-4).
 */
namespace Welveren.MeshDemolisher
{
    public static class Constant
    {
        public const double EPSILON_D = 1e-07;
        public const float EPSILON_F = 0.0001f;
    }
}
