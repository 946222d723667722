/*
 * Turns the detector's visibility events into an alert action. Seeing the player notifies the
 * player's FoundByEnemyController and arms a flag. While the flag is armed, Update offers an alert
 * context to the action executor each frame until a push is accepted. Losing sight disarms the
 * flag, so a refused push is retried only while the player stays in view.
 */
using UnityEngine;
using EnemyScripts.Visionary.Actions;
using EnemyScripts.Visionary.Actions.Contexts;

[DisallowMultipleComponent]
[RequireComponent(typeof(VisionaryActionExecutor))]
public class VisionaryAlertController : MonoBehaviour
{
    private VisionaryPlayerDetection playerDetection;
    private VisionaryActionExecutor actionExecutor;
    private bool isTryingToPushAlert = false;

    private GameObject DetectedPlayer => playerDetection.DetectedPlayer;

    void Start()
    {
        playerDetection = GetComponentInChildren<VisionaryPlayerDetection>();
        actionExecutor = GetComponent<VisionaryActionExecutor>();

        // If either component is missing, the listeners are never added, so the flag stays false
        // and Update returns at its first check.
        if (playerDetection == null)
        {
            Debug.LogError("VisionaryAlertController: VisionaryPlayerDetection not found in children on " + gameObject.name);
            return;
        }
        if (actionExecutor == null)
        {
            Debug.LogError("VisionaryAlertController: BaseActionExecutor not found on " + gameObject.name);
            return;
        }

        playerDetection.onPlayerVisible.AddListener(OnPlayerVisible);
        playerDetection.onPlayerOutOfView.AddListener(OnPlayerOutOfView);
    }
    
    void OnDestroy()
    {
        if (playerDetection != null)
        {
            playerDetection.onPlayerVisible.RemoveListener(OnPlayerVisible); 
            playerDetection.onPlayerOutOfView.RemoveListener(OnPlayerOutOfView); 
        }
    }


    private void OnPlayerVisible(GameObject player) { 
        player.GetComponent<FoundByEnemyController>()?.InvokeFoundEvent(gameObject);
        isTryingToPushAlert = true;
    }

    private void OnPlayerOutOfView()
    {
        isTryingToPushAlert = false;
    }

    void Update()
    {
        if (!isTryingToPushAlert || DetectedPlayer == null || playerDetection == null || actionExecutor == null)
        {
            return;
        }

        var context = new VisionaryAlertActionContext
        {
            Player = DetectedPlayer,
            VisionaryPlayerDetection = this.playerDetection
        };
        // A false result leaves the flag set, so the alert is attempted again next frame with a
        // fresh context built from the current detected player.
        if(actionExecutor.Push(context)) {
            isTryingToPushAlert = false;
        }
    }
}
