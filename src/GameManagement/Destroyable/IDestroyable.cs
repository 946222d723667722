/*
 * A contract for objects that expose destroyable info, react to bad hits and are destroyed with
 * pickup info.
 */
namespace GameManagement.Destroyable
{
    public interface IDestroyable
    {
        DestroyableInfo DestroyableInfo { get; }
        void ExecuteBadHit();
        void DestroyDestroyable(PickupInfo weapon);
    }
}
