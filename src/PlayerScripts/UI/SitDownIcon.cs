/*
 * Swaps the stance icon on each crawling state machine transition: the crouching sprite when the
 * transition ends in Crawling, the standing sprite for every other destination, including
 * SittingDown and StandingUp.
 */
using CommonAbstractions;
using Stateless;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerScripts.UI
{
    public class SitDownIcon : MonoBehaviour, IStateChangeHandler<CrawlingState, CrawlingTrigger>
    {
        [SerializeField]
        public Image Icon;
        [SerializeField]
        public Sprite StandingSprite;
        [SerializeField]
        public Sprite CrouchingSprite;
        public void HandleStateChange(StateMachine<CrawlingState, CrawlingTrigger>.Transition transition)
        {
            if (transition.Destination == CrawlingState.Crawling)
            {
                Icon.sprite = CrouchingSprite;
            }
            else
            {
                Icon.sprite = StandingSprite;
            }
        }
    }
}
