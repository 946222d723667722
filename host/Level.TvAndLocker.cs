using EasyDoorSystem;
using GameManagement.Interactable.Locker;
using PlayerScripts.Cover;
using PlayerScripts.UI.Interactions;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The TV corner (x -6..-3, z 3..6): a TV on a table with a tape beside it, a code locker with
    /// the door it opens, the close-up locker prefab with its four dials, and the player's parts
    /// that use them (subtitles, the locker and TV controllers' fields, the unified prompts).
    /// </summary>
    public static partial class Level
    {
        /// <summary>The locker's code.</summary>
        public const int LockerCode = 1191;

        /// <summary>The local Z angle at which a dial rests on stand 0.</summary>
        public const float DialRestAngle = 345f;

        static partial void BuildTvAndLocker()
        {
            var s = Current;

            // The TV stands on a table, its screen (the front) facing -Z, toward the start.
            Box("TvTable", new Vector3(-3.6f, 0.4f, 4.4f), new Vector3(1.2f, 0.8f, 1.6f));
            var tvObject = Box("TV", new Vector3(-3.6f, 1.15f, 4.9f), new Vector3(0.8f, 0.7f, 0.4f));
            tvObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            s.TvScreen = tvObject.GetComponent<MeshRenderer>();
            s.TvScreen.materials = new[] { Assets.TvBodyMaterial, Assets.TvScreenOffMaterial };
            tvObject.AddComponent<Outline>();
            var tvAudio = tvObject.AddComponent<AudioSource>();
            s.Tv = tvObject.AddComponent<InteractableTv>();
            Set(s.Tv, "screenRenderer", s.TvScreen);
            Set(s.Tv, "notWorkingMaterial", Assets.TvScreenOffMaterial);
            Set(s.Tv, "workingMaterial", Assets.TvScreenOnMaterial);
            Set(s.Tv, "audioSource", tvAudio);

            // A tape of its own lies on the table beside the TV.
            s.TvTape = Pickup("TvTape", Assets.TvTapeInfo, new Vector3(-3.15f, 0.95f, 4.5f));

            // The code locker, facing -Z, and the door it opens beside it (turning on its left hinge).
            var locker = Box("Locker", new Vector3(-5.4f, 1f, 5.1f), new Vector3(0.8f, 2f, 0.6f));
            locker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            s.LockerObject = locker;
            locker.AddComponent<Outline>();
            var lockerAudio = locker.AddComponent<AudioSource>();
            s.InteractableLocker = locker.AddComponent<InteractableLocker>();
            s.InteractableLocker.lockValue = LockerCode;
            Set(s.InteractableLocker, "audioSource", lockerAudio);
            s.LockerEvents = locker.GetComponent<LockerEventProvider>();
            var receiver = locker.AddComponent<LockerEventReceiver>();
            s.LockerEvents.LockerOpened.AddPersistentListener(receiver, nameof(LockerEventReceiver.HandleLockerOpened));

            var hinge = new GameObject("LockerRoomDoor");
            hinge.transform.position = new Vector3(-4.95f, 0f, 5.6f);
            Box("DoorPanel", new Vector3(-4.5f, 1f, 5.6f), new Vector3(0.9f, 2f, 0.08f), hinge.transform);
            s.Door = hinge.AddComponent<EasyDoor>();
            Set(receiver, "door", s.Door);

            s.LockerCloseUpPrefab = BuildLockerCloseUp();

            // The player's side: subtitles in its UI, the controllers' fields, the prompts.
            var hud = s.Prompts.transform.parent;
            s.SubtitleText = UIText("SubtitleText", hud, new Vector3(0f, -380f, 0f), new Vector2(1400f, 80f));
            s.Subtitles = s.Player.AddComponent<TvSubtitleController>();
            Set(s.Subtitles, "subtitleText", s.SubtitleText);

            Set(s.TvInteraction, "subtitleController", s.Subtitles);
            Set(s.TvInteraction.GetComponent<TvCassetteInventoryHandler>(), "inventory", s.Inventory);
            s.Locker.lockerPrefabCopy = s.LockerCloseUpPrefab;
            s.Locker.simpleRotateSound = Assets.DialTurnClip;
            s.Locker.goodRotateSound = Assets.DialGoodClip;

            s.UnifiedPrompts = s.Player.AddComponent<UnifiedInteractionPrompts>();
        }

        /// <summary>
        /// Wires the unified prompts to the cover, takedown, UI, sphere and slot controllers; called
        /// once the whole level is built, since the cover controller comes after this part.
        /// </summary>
        static partial void WirePrompts()
        {
            var s = Current;
            Set(s.UnifiedPrompts, "playerCoverController", s.Player.GetComponentInChildren<PlayerCoverController>());
            Set(s.UnifiedPrompts, "takedownController", s.Takedown);
            Set(s.UnifiedPrompts, "uiInteractable", s.Prompts);
            Set(s.UnifiedPrompts, "sphereColliderChecker", s.Checker);
            Set(s.UnifiedPrompts, "activeSlotController", s.ActiveSlots);
        }

        /// <summary>
        /// The close-up of the lock: four number wheels on one axis (the copy's local Z, which the
        /// controller turns to the camera's left), half a metre in front of the camera, each with
        /// its collider and a switched-off Outline, resting on stand 0. RotatingElem3 (thousands)
        /// is leftmost; on screen the wheels sit at x 735, 885, 1035, 1185 (RotatingElem3..0),
        /// y 540.
        /// </summary>
        private static GameObject BuildLockerCloseUp()
        {
            var root = new GameObject("LockerCloseUp");
            var body = Box("LockBody", new Vector3(0.56f, 0.04f, 0.04f), new Vector3(0.04f, 0.12f, 0.36f), root.transform);
            body.GetComponent<Collider>().enabled = false;
            for (var n = 0; n < 4; n++)
            {
                // The copy sits 0.04 right of and 0.04 below the camera; local Z maps to the left.
                var cameraX = 0.12f - 0.08f * n;
                var dial = Box($"RotatingElem{n}", new Vector3(0.5f, 0.04f, 0.04f - cameraX), new Vector3(0.07f, 0.07f, 0.05f), root.transform);
                dial.transform.localRotation = Quaternion.Euler(0f, 0f, DialRestAngle);
                dial.AddComponent<Outline>().enabled = false;
            }
            Prefab(root.transform);
            return root;
        }
    }
}
