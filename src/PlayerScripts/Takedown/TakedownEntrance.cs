/*
 * Stages the two characters for a takedown. EnterTakedown turns the player toward the enemy,
 * switches the ThirdPersonModeManager into its mode, parents the enemy beside the character model
 * at a fixed offset facing the model, and moves the camera pivot to the model. ExitTakedown must
 * follow to put the enemy back under its saved parent and leave the mode; that saved parent is the
 * only state shared between the two calls.
 */
using EnemyScripts.Visionary.Actions;
using PlayerScripts.Cover;
using UnityEngine;

namespace PlayerScripts.Takedown
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ThirdPersonModeManager))]
    public class TakedownEntrance : MonoBehaviour
    {
        /// <summary>
        /// Enemy's local position under the model's parent during the takedown; the default places
        /// it 1.88 units along that parent's local forward axis.
        /// </summary>
        [SerializeField]
        private Vector3 visionaryRelativePosition = new Vector3(0f, 0.0f, 1.88f);

        private ThirdPersonModeManager modeManager;
        public ThirdPersonModeManager ModeManager => modeManager;

        private void Awake()
        {
            modeManager = GetComponent<ThirdPersonModeManager>();
        }

        public void EnterTakedown(Transform playerTransform, GameObject visionary)
        {
            Vector3 direction = (visionary.transform.position - transform.position);
            direction.y = 0;
            playerTransform.rotation = Quaternion.LookRotation(direction);

            modeManager.EnterMode(playerTransform, playerTransform, applyOffset: false);
            var model = modeManager.InstantiatedCharacterModel;

            model.transform.rotation = Quaternion.LookRotation(direction);

            visionaryPreviousParent = visionary.transform.parent;

            visionary.transform.SetParent(model.transform.parent);
            visionary.transform.localPosition = visionaryRelativePosition;

            Vector3 directionVisionary = (model.transform.position - visionary.transform.position);
            directionVisionary.y = 0;
            visionary.transform.rotation = Quaternion.LookRotation(directionVisionary);

            modeManager.SetCameraPivot(model.transform);
        }

        private Transform visionaryPreviousParent;

        public void ExitTakedown(Transform playerTransform, GameObject visionary)
        {
            visionary.transform.SetParent(visionaryPreviousParent);
            visionaryPreviousParent = null;

            modeManager.ExitMode(playerTransform);
        }
    }
}
