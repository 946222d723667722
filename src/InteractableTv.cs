/*
 * A TV that plays cassettes. TryInsertCassette hides the cassette inside the TV, switches the
 * screen to the working material and plays the recording. Update polls the audio source every
 * frame; once playback has stopped, it ejects the cassette in front of the TV and restores the
 * screen. Only one cassette plays at a time.
 */
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class InteractableTv : InteractableComponent
{
    [Header("Screen")]
    [SerializeField] private MeshRenderer screenRenderer;
    [SerializeField] private Material notWorkingMaterial;
    [SerializeField] private Material workingMaterial;
    [SerializeField] private int screenMaterialIndex = 1;

    [Header("Ejection")]
    [SerializeField] private float ejectDistance = 1.0f;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;

    private PickupComponent currentCassette;
    
    public override InteractableType type => InteractableType.Tv;

    public override void InteractableDisappeared()
    {
        base.InteractableDisappeared();

        // Keeps only the first two screen materials whenever the TV leaves view.
        screenRenderer.materials = screenRenderer.materials.Take(2).ToArray();
    }
    
    public bool isPlaying { get; private set; }

    public bool TryInsertCassette(PickupComponent cassette, CassetteInfo cassetteInfo)
    {
        // Refusing while a cassette plays keeps a second cassette from replacing the current one.
        if (isPlaying) return false;

        currentCassette = cassette;

        cassette.transform.SetParent(this.transform);
        cassette.gameObject.SetActive(false);

        SetScreenMaterial(true);
        audioSource.clip = cassetteInfo.RecordingClip;
        audioSource.Play();
        isPlaying = true;
        
        return true;
    }

    private void Update()
    {
        // Polling replaces any end-of-clip callback: the first frame the source is no longer
        // playing triggers ejection.
        if (isPlaying && !audioSource.isPlaying)
        {
            EjectCassette();
        }
    }

    private void EjectCassette()
    {
        if (currentCassette == null) return;

        isPlaying = false;
        
        SetScreenMaterial(false);
        
        currentCassette.transform.SetParent(null);
        // The cassette is placed ejectDistance along the TV's forward axis (1 unit by default)
        // with an upright rotation. InteractableInInventory(false) then sets its rendering layer
        // bit back.
        currentCassette.transform.position = transform.position + (transform.forward * ejectDistance);
        currentCassette.transform.rotation = Quaternion.identity;
        currentCassette.gameObject.SetActive(true);
        currentCassette.InteractableInInventory(false);
        
        currentCassette = null;
    }

    private void SetScreenMaterial(bool working)
    {
        // Renderer.materials returns a copy, so the edited array must be assigned back for the
        // swap to take effect. screenMaterialIndex must fall inside that array.
        var materials = screenRenderer.materials;
        materials[screenMaterialIndex] = working ? workingMaterial : notWorkingMaterial;
        screenRenderer.materials = materials;
    }
}
