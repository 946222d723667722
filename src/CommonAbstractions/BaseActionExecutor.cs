/*
 * Runs enemy behaviour as a stack of contexts where only the top one is live: each context is
 * paired with a fresh handler from ActionFactory, ticked every Update and popped once the handler
 * reports done. Every change of the top, whether by Push, by Pop or by a finished action, first
 * fires a state-machine trigger named after the context type. A refused trigger blocks a Push,
 * while Pop and completion discard the refused context and try the one below. An action that gets
 * pushed over is paused, and the context it returns replaces the old top so its progress survives
 * until resume.
 */
using System.Collections.Generic;
using Stateless;
using UnityEngine;

namespace CommonAbstractions
{
    /// <summary>
    /// Класс-исполнитель действий с помощью паттерна Стек, то есть События
    /// </summary>
    public abstract class BaseActionExecutor : IStateMachineControllable<string, string>
    {
        /// <summary>
        /// Start pushes this list backwards, so element 0 lands on top and runs first: [A, B, C] is
        /// pushed as C, B, A, leaving A live.
        /// </summary>
        [SerializeReference]
        [Tooltip("В первую очередь выполняться будут те кто ближе к началу массива")]
        private List<IActionContext> initialStack = new List<IActionContext>();
        private Stack<IActionContext> contextStack = new Stack<IActionContext>();
        private IStackableAction<IActionContext> currentAction;
        /// <summary>
        /// Stack.ToArray lists the top context first.
        /// </summary>
        public IActionContext[] RuntimeStack => contextStack.ToArray();

        /// <summary>
        /// Нужно вызывать чтобы всё отработало
        /// </summary>
        public void Start()
        {
            for (int i = initialStack.Count - 1; i >= 0; i--)
            {
                contextStack.Push(initialStack[i]);
            }
            
            // No trigger is fired for the first context, so the state machine keeps the state it
            // was built with.
            TryRunNext();
        }

        private void FireIfCan(string trigger)
        {
            Debug.LogError("Not allowed to manually change action executor state machine");
        }

        /// <summary>
        /// Триггернется само. Обновление Update. Обработка Stateless
        /// </summary>
        private void Update()
        {
            if (currentAction == null)
                return;
            
            if (currentAction.IsDone)
            {
                Debug.Log($"Action {currentAction.GetType().Name} is done. Popping...");
                // The finished handler is dropped along with its context; nothing is paused here.
                contextStack.Pop();
                currentAction = null;
                
                // Walks down the stack, throwing away each context whose trigger the state machine
                // refuses from the current state and starting the first one it accepts. If the
                // stack runs empty, currentAction stays null and the executor idles.
                while (contextStack.Count > 0)
                {
                    var nextStateName = PeekContext().GetType().Name;
                    if (!base.FireIfCan(nextStateName))
                    {
                        Debug.Log($"Action {nextStateName} not supported. Skipping...");
                        contextStack.Pop(); // Выкидываем то, куда нельзя попасть
                        continue; 
                    }
                    
                    TryRunNext();
                    break; 
                }
            }
            else
            {
                currentAction.Update();
            }
        }
        
        /// <summary>
        /// Окунуться под слой контроллера. Задание, что ты хочешь сделать, пишется сюда (см. Visionary examples). Триггернется само
        /// IS NOT SAFE.
        /// </summary>
        public IActionContext PeekContext()
        {
            // Stack.Peek throws on an empty stack.
            return contextStack.Peek();
        }

        /// <summary>
        /// Добавить новое действие и поменять курс.  Тригернется само. Чтобы пришелец пошел делать новое действие.
        /// </summary>
        public bool Push(IActionContext newContext)
        {
            var stateName = newContext.GetType().Name;
            // The transition is fired before anything else; if it is refused, the stack and the
            // running action stay untouched and false is returned.
            if (!base.FireIfCan(stateName))
            {
                return false;
            }
            
            if (currentAction != null)
            {
                // Pausing lets the handler write its progress into a context, which replaces the
                // old top so that the new handler built on resume can continue from it.
                var pausedContext = currentAction.PauseAction();
                if (pausedContext == null)
                {
                    Debug.LogError("ОШИБКА PAUSE ACTION вернул NULL");
                }
                
                contextStack.Pop();
                contextStack.Push(pausedContext);
            }
            else
            {
                Debug.LogWarning($"Непонятно, какое состояние текущее, но я всё равно выполню переход");
            }

            // The new context starts at once; the paused handler object itself is discarded.
            contextStack.Push(newContext);
            TryRunNext();
            
            return true;
        }

        /// <summary>
        /// Стандартная функция вытаскивания из стека. Триггернется само
        /// </summary>
        public bool Pop()
        {
            // Returns false only on an empty stack; otherwise it returns true, even when every
            // remaining context was refused and discarded.
            if (contextStack.Count == 0)
            {
                return false;
            }
            
            // The running handler is not paused, so its context is dropped as it is.
            contextStack.Pop();
            currentAction = null;
            
            while (contextStack.Count > 0)
            {
                var nextStateName = PeekContext().GetType().Name;
                if (!base.FireIfCan(nextStateName))
                {
                    Debug.Log($"Action {nextStateName} not supported after Pop. Skipping...");
                    contextStack.Pop();
                    continue;
                }
                
                TryRunNext();
                break;
            }

            return true;
        }

        private void TryRunNext()
        {
            if (contextStack.Count == 0)
            {
                Debug.Log("No more actions in stack.");
                return;
            }

            // Every run, a resume included, builds a new handler, so anything that must survive a
            // pause has to live in the context.
            var context = ModifyBeforeApplying(PeekContext());
            currentAction = ActionFactory.CreateHandler(context);
            
            // A null handler leaves the context on the stack with nothing running it.
            currentAction?.StartOrResumeAction(context);
        }

        /// <summary>
        /// Нужно лишь переопределить и можно впендюрить свои параметры до контекста, они будут записаны у колбеков
        /// </summary>
        protected virtual IActionContext ModifyBeforeApplying(IActionContext context)
        {
            // The base version passes the context through unchanged.
            return context;
        }

        public void OnDrawGizmosSelected()
        {
            currentAction?.OnDrawGizmosSelected();
        }
    }
}
