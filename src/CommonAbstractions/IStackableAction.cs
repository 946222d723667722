using UnityEngine;

namespace CommonAbstractions
{
    /// <summary>
    /// Действие для паттерна стека. Можно ставить его на паузу, можно снимать со стека
    /// </summary>
    public interface IStackableAction<out TActionContext> where TActionContext : IActionContext
    {
        bool IsDone { get; }
        void StartOrResumeAction(IActionContext actionContext);
        void Update();
        TActionContext PauseAction();
        /// <summary>
        /// Default does nothing, so handlers override it only when they draw gizmos.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            
        }
    }
}
