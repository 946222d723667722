/*
 * Shared data for StunnedAction: StunDuration goes in, and RemainingStunTime and IsStunActive are
 * written back on every Update.
 */
using EnemyScripts.Visionary.Actions;

namespace EnemyScripts.Visionary.Stun
{
    [System.Serializable]
    public class StunnedActionContext : IVisionaryActionContext
    {
        public float StunDuration;
        public float RemainingStunTime;
        public bool IsStunActive;
        public VisionaryActionExecutor Executor { get; set; }
        public bool IsDone { get; set; }
    }
}
