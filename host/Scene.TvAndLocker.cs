using EasyDoorSystem;
using GameManagement.Interactable.Locker;
using PlayerScripts.UI.Interactions;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>The TV, the locker with its door, and the prompts that speak for them.</summary>
    public partial class Scene
    {
        /// <summary>The TV.</summary>
        public InteractableTv Tv;

        /// <summary>The TV's renderer: slot 1 is the screen.</summary>
        public MeshRenderer TvScreen;

        /// <summary>The tape lying by the TV.</summary>
        public PickupComponent TvTape;

        /// <summary>The subtitles of what the TV plays, on the player.</summary>
        public TvSubtitleController Subtitles;

        /// <summary>The subtitle text in the player's UI.</summary>
        public TextMeshProUGUI SubtitleText;

        /// <summary>The code locker (its InteractableLocker is removed once it opens).</summary>
        public GameObject LockerObject;

        /// <summary>The locker's InteractableLocker, as built.</summary>
        public InteractableLocker InteractableLocker;

        /// <summary>The locker's event provider.</summary>
        public LockerEventProvider LockerEvents;

        /// <summary>The door beside the locker.</summary>
        public EasyDoor Door;

        /// <summary>The close-up locker prefab that the locker controller copies.</summary>
        public GameObject LockerCloseUpPrefab;

        /// <summary>The per-frame prompt chooser on the player.</summary>
        public UnifiedInteractionPrompts UnifiedPrompts;
    }
}
