/*
 * Lets the player put a held cassette into a TV. Each frame it asks SphereColliderChecker for the
 * interactable in view and stores its InteractableTv, if it has one, as currentTv. On an Interact
 * press at an idle TV, it takes the cassette from the hand through TvCassetteInventoryHandler and
 * asks the TV to accept it. On success it starts subtitles lasting the recording clip's length.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(SphereColliderChecker))]
[RequireComponent(typeof(TvCassetteInventoryHandler))]
public class TvInteractionController : MonoBehaviour
{
    SphereColliderChecker sphereColliderChecker;
    TvCassetteInventoryHandler inventoryHandler;
    
    [SerializeField] TvSubtitleController subtitleController;
    
    InteractableTv currentTv;

    private void Awake()
    {
        sphereColliderChecker = GetComponent<SphereColliderChecker>();
        inventoryHandler = GetComponent<TvCassetteInventoryHandler>();
    }

    private void Update()
    {
        currentTv = GetTvInView();
        if (currentTv != null && !currentTv.isPlaying && Input.GetButtonDown("Interact"))
        {
            TryInsertCassette();
        }
    }

    private InteractableTv GetTvInView()
    {
        GameObject interactable = sphereColliderChecker.GetCurrentInteractableInViewOrNull();
        if (interactable == null)
            return null;
        return interactable.GetComponent<InteractableTv>();
    }

    private void TryInsertCassette()
    {
        // Repeats the caller's checks so the method keeps its own preconditions.
        if (currentTv == null || currentTv.isPlaying)
            return;

        var (cassetteItem, cassetteInfo) = inventoryHandler.RemoveCassetteFromHand();
        if (cassetteItem == null || cassetteInfo == null)
            return;

        // Subtitles start only when the TV accepts the cassette.
        if (!currentTv.TryInsertCassette(cassetteItem, cassetteInfo))
            return;

        subtitleController.StartSubtitles(cassetteInfo.SubtitleText, cassetteInfo.RecordingClip.length, currentTv);
    }
}
