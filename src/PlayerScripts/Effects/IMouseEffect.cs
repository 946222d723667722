/*
 * A contract for an effect that is applied to and removed from a PlayerController, with a refresh
 * hook.
 */
namespace PlayerScripts.Effects
{
    public interface IMouseEffect
    {
        void Apply(PlayerController player);
        void Remove(PlayerController player);
        void OnRefresh();
    }
}
