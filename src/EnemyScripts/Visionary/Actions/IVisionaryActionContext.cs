/*
 * An action context that also exposes a settable VisionaryActionExecutor.
 */
using CommonAbstractions;

namespace EnemyScripts.Visionary.Actions
{
    public interface IVisionaryActionContext : IActionContext
    {
        VisionaryActionExecutor Executor { get; set; }
    }
}
