using System;
using System.Collections.Generic;
using System.Reflection;
using AiSoundDetect;
using PlayerScripts.Cover;
using PlayerScripts.Takedown;
using PlayerScripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the one scene: what the scene, its prefabs and its assets would hold, wired as the
    /// inspector would wire it. Art is a blank placeholder.
    /// </summary>
    public static partial class Level
    {
        /// <summary>The scene's name, under which it is registered and reloaded.</summary>
        public const string SceneName = "Level";

        /// <summary>Where the player starts.</summary>
        public static readonly Vector3 PlayerStart = new Vector3(0f, 1f, 0f);

        /// <summary>The spot under the low ceiling.</summary>
        public static readonly Vector3 LowCeilingSpot = new Vector3(-6f, 0f, 0f);

        /// <summary>The parts of the scene that the tests and the other builders look up.</summary>
        public static Scene Current { get; private set; }

        /// <summary>Builds the scene; the engine calls it on each load.</summary>
        public static void Build()
        {
            Current = new Scene();
            UnityEngine.AI.NavMesh.ClearAreas();
            BuildWorld();
            BuildPlayer();
            BuildItems();
            BuildUsables();
            BuildTvAndLocker();
            BuildCreature();
            BuildRat();
            BuildCover();
            BuildFlashlight();
            // Last: the unified prompts (Level.TvAndLocker.cs) read parts that other builders add.
            WirePrompts();
        }

        // Each part of the level is built in its own file.
        static partial void BuildItems();
        static partial void BuildUsables();
        static partial void BuildTvAndLocker();
        static partial void BuildCreature();
        static partial void BuildRat();
        static partial void BuildCover();
        static partial void BuildFlashlight();
        static partial void WirePrompts();

        private static void BuildWorld()
        {
            DeclareAgentTypes();
            Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
            // The floor is walkable except its corner beyond x -9, z -9, where the rat's own bounded
            // area lies (Level.Rat.cs): all of z -9..30, and x -9..30 of z -30..-9.
            UnityEngine.AI.NavMesh.AddWalkableArea(new Bounds(new Vector3(0f, -0.5f, 10.5f), new Vector3(60f, 1f, 39f)), "Humanoid");
            UnityEngine.AI.NavMesh.AddWalkableArea(new Bounds(new Vector3(10.5f, -0.5f, -19.5f), new Vector3(39f, 1f, 21f)), "Humanoid");
            // A ceiling 1.4 above the floor: a crouched player (1.1) fits under it, a standing one
            // (2.0) does not, and the stand-up check (up to 1.55) meets it.
            Box("LowCeiling", LowCeilingSpot + new Vector3(0f, 1.4f + 0.25f, 0f), new Vector3(2f, 0.5f, 2f));
        }

        /// <summary>
        /// Declares the navigation agent types with their ids and sizes, as the project's settings
        /// do: Humanoid for the creature and the rat, New Agent for the cover's walkable area.
        /// </summary>
        private static void DeclareAgentTypes()
        {
            UnityEngine.AI.NavMesh.DefineAgentType("Humanoid", new UnityEngine.AI.NavMeshBuildSettings { agentTypeID = 0, agentRadius = 0.5f, agentHeight = 2f, agentSlope = 45f, agentClimb = 0.75f });
            UnityEngine.AI.NavMesh.DefineAgentType("New Agent", new UnityEngine.AI.NavMeshBuildSettings { agentTypeID = -1372625422, agentRadius = 0.5f, agentHeight = 2f, agentSlope = 45f, agentClimb = 0.75f });
        }

        private static void BuildPlayer()
        {
            var s = Current;
            var player = new GameObject("Player") { tag = "Player" };
            player.transform.position = PlayerStart;
            s.Player = player;

            var controller = player.AddComponent<CharacterController>();
            controller.height = 2f;
            controller.radius = 0.4f;
            player.AddComponent<AudioSource>();
            var audio = player.AddComponent<AudioSourceExtended>();
            player.AddComponent<PlayerInput>();
            s.SitDown = player.AddComponent<PlayerSitDownController>();
            s.PlayerController = player.AddComponent<PlayerController>();
            s.PlayerController.footstepSound = Assets.Footstep;
            Set(s.PlayerController, "audioSourceExtended", audio);
            // The creature's catch and the screamer (its canvas is made with the UI).
            s.Screamer = player.AddComponent<ScreamerController>();
            Set(s.Screamer, "scaryImage", Assets.ScreamerSprite);
            Set(s.Screamer, "scarySound", Assets.ScreamerClip);
            Set(s.Screamer, "audioSourceExtended", audio);
            s.FoundByEnemy = player.AddComponent<FoundByEnemyController>();
            Set(s.FoundByEnemy, "screamerController", s.Screamer);

            // Head and camera: the head moves with the crouch, the camera tilts.
            var cameraGroup = Child("CameraGroup", player.transform, new Vector3(0f, 0.706f, 0f));
            var cameraObject = Child("Main Camera", cameraGroup.transform, Vector3.zero);
            cameraObject.tag = "MainCamera";
            s.Camera = cameraObject.AddComponent<Camera>();
            s.PlayerController.cameraTransform = cameraObject.transform;
            s.SitDown.headTransform = cameraGroup.transform;
            // Crouched, the head drops with the capsule (1.1 high) so the camera stays inside it.
            s.SitDown.headCrawlingY = 0.256f;

            // The interaction sphere and the controllers beside it.
            var interaction = Child("Interaction", cameraObject.transform, Vector3.zero);
            var sphere = interaction.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 2f;
            s.Checker = interaction.AddComponent<SphereColliderChecker>();
            s.Checker.mainCamera = s.Camera;
            s.ItemUse = interaction.AddComponent<ItemUseController>();
            s.ItemUse.playerCamera = s.Camera;
            s.DragController = interaction.GetComponent<ObjectDragController>();
            s.DragController.playerCamera = s.Camera;
            s.DragController.pickupRadius = s.Checker;
            s.ActiveSlots = interaction.GetComponent<ActiveSlotController>();
            s.PickUp = interaction.AddComponent<ObjectPickUpController>();
            s.PickUp.pickupRadius = s.Checker;
            s.TvInteraction = interaction.AddComponent<TvInteractionController>();
            s.Locker = interaction.AddComponent<LockerInteractionController>();

            // The takedown child sits at the capsule's bottom.
            var takedown = Child("Takedown", player.transform, new Vector3(0f, -1f, 0f));
            s.ModeManager = takedown.AddComponent<ThirdPersonModeManager>();
            Set(s.ModeManager, "cameraGroupingObject", cameraGroup.transform);
            takedown.AddComponent<TakedownEntrance>();
            s.Takedown = takedown.AddComponent<TakedownController>();
            Set(s.Takedown, "PickupRadius", s.Checker);
            s.SitDown.takedownController = s.Takedown;

            BuildPlayerUI(player);
        }

        private static void BuildPlayerUI(GameObject player)
        {
            var s = Current;

            // The inventory canvas comes first under the player: Inventory takes the first canvas.
            var inventoryCanvasObject = Child("InventoryCanvas", player.transform, Vector3.zero);
            var inventoryCanvas = inventoryCanvasObject.AddComponent<Canvas>();
            s.InventoryCanvas = inventoryCanvas;
            s.UIInventory = inventoryCanvasObject.AddComponent<PlayerUIInventory>();
            s.UIInventory.inventoryCanvas = inventoryCanvas;
            s.Slots = new List<PlayerUISlot>();
            var firstRow = new List<PlayerUIActivableSlot>();
            for (var row = 0; row < 3; row++)
            {
                for (var column = 0; column < 3; column++)
                {
                    var inventoryPosition = new Vector3(-120f + 120f * column, 160f - 120f * row, 0f);
                    var slotImage = UIImage($"Slot{row}{column}", inventoryCanvasObject.transform, inventoryPosition, new Vector2(100f, 100f), Assets.SlotSprite);
                    var slotObject = slotImage.gameObject;
                    slotObject.AddComponent<GifImporter.GifPlayer>();
                    var effect = slotObject.AddComponent<Coffee.UIEffects.UIEffect>();
                    effect.enabled = false;
                    var slot = slotObject.AddComponent<PlayerUISlot>();
                    slot.hoverShadowColor = Color.white;
                    slot.combineShadowColor = Color.green;
                    s.Slots.Add(slot);
                    if (row == 0)
                    {
                        var firstRowSlot = slotObject.AddComponent<PlayerUIFirstRowSlot>();
                        firstRowSlot.positionInInventory = inventoryPosition;
                        firstRowSlot.positionOnScreen = new Vector3(-120f + 120f * column, -440f, 0f);
                        s.UIInventory.OnStateChanged.AddPersistentListener(firstRowSlot, nameof(PlayerUIFirstRowSlot.HandleStateChange));
                        var activable = slotObject.AddComponent<PlayerUIActivableSlot>();
                        activable.isSlotActive = column == 0;
                        firstRow.Add(activable);
                    }
                }
            }
            s.ActiveSlots.firstRowSlots = firstRow;
            s.ActiveSlots.uiInventory = s.UIInventory;
            s.UIInventory.currentHoveredItemLabel = UIText("HoveredItemLabel", inventoryCanvasObject.transform, new Vector3(0f, 300f, 0f), new Vector2(600f, 50f));
            s.UIInventory.supportMessage = UIText("SupportMessage", inventoryCanvasObject.transform, new Vector3(0f, -300f, 0f), new Vector2(600f, 100f));

            // The screen's prompts and icons.
            var hudObject = Child("HudCanvas", player.transform, Vector3.zero);
            hudObject.AddComponent<Canvas>();
            var prompts = Child("Prompts", hudObject.transform, Vector3.zero);
            s.Prompts = prompts.AddComponent<PlayerUIInteractableObjects>();
            s.Prompts.textMesh = UIText("PromptText", prompts.transform, new Vector3(0f, -200f, 0f), new Vector2(600f, 50f));
            s.Prompts.interactButton = UIImage("InteractButton", prompts.transform, new Vector3(-340f, -200f, 0f), new Vector2(50f, 50f), Assets.InteractSprite);
            s.Prompts.canBePlacedButton = UIImage("CanBePlacedButton", prompts.transform, new Vector3(340f, -200f, 0f), new Vector2(50f, 50f), Assets.CanBePlacedSprite);
            s.Prompts.redCrossNotAllowed = UIImage("RedCross", prompts.transform, new Vector3(-400f, -200f, 0f), new Vector2(50f, 50f), Assets.RedCrossSprite);
            s.Prompts.redCrossNotAllowed.enabled = false;
            s.Prompts.canBePlacedSprite = Assets.CanBePlacedSprite;
            s.Prompts.notCanBePlacedSprite = Assets.CannotBePlacedSprite;
            s.UIInventory.playerUIInteractable = s.Prompts;

            var sitDownIconImage = UIImage("SitDownIcon", hudObject.transform, new Vector3(880f, -460f, 0f), new Vector2(80f, 80f), Assets.StandingSprite);
            var sitDownIcon = sitDownIconImage.gameObject.AddComponent<SitDownIcon>();
            sitDownIcon.Icon = sitDownIconImage;
            sitDownIcon.StandingSprite = Assets.StandingSprite;
            sitDownIcon.CrouchingSprite = Assets.CrouchingSprite;
            s.SitDown.OnStateChanged.AddPersistentListener(sitDownIcon, nameof(SitDownIcon.HandleStateChange));

            s.PlayerController.uiInventory = s.UIInventory;
            s.SitDown.uiInventory = s.UIInventory;
            s.ItemUse.uiInventory = s.UIInventory;

            // What the interaction sphere and its controllers report reaches the prompts.
            s.Checker.onInteractableInView.AddPersistentListener(s.Prompts, nameof(PlayerUIInteractableObjects.OnInteractableInView));
            s.Checker.onInteractableExit.AddPersistentListener(s.Prompts, nameof(PlayerUIInteractableObjects.OnInteractableExit));
            s.PickUp.onPickupInViewFound.AddPersistentListener(s.Prompts, nameof(PlayerUIInteractableObjects.OnPickupInView));
            s.DragController.onIsAttachedChanged.AddPersistentListener(s.Prompts, nameof(PlayerUIInteractableObjects.OnIsAttachedChanged));
            s.DragController.onCanBePlacedChanged.AddPersistentListener(s.Prompts, nameof(PlayerUIInteractableObjects.OnCanBePlacedChanged));
            s.UIInventory.OnStateChanged.AddPersistentListener(s.Checker, nameof(SphereColliderChecker.HandleStateChange));

            // The screamer's canvas, last so that it draws over the rest.
            s.ScreamerCanvas = Child("ScreamerCanvas", player.transform, Vector3.zero).AddComponent<Canvas>();
            Set(s.Screamer, "screamerCanvas", s.ScreamerCanvas);
        }

        // ------------------------------------------------------------ building helpers

        /// <summary>
        /// An item lying in the world: a small cube with its Outline, collider, Rigidbody and
        /// PickupComponent holding the asset.
        /// </summary>
        public static PickupComponent Pickup(string name, PickupInfo info, Vector3 position, Transform parent = null)
        {
            var go = Box(name, position, new Vector3(0.3f, 0.3f, 0.3f), parent);
            go.AddComponent<Outline>();
            go.AddComponent<Rigidbody>();
            var pickup = go.AddComponent<PickupComponent>();
            pickup.pickupInfo = info;
            return pickup;
        }

        /// <summary>Marks the object as a prefab asset: it gets no messages and only its copies live.</summary>
        public static T Prefab<T>(T root) where T : Component
        {
            Engine.MarkPrefab(root.gameObject);
            return root;
        }

        /// <summary>A prefab made as an asset is loaded, outside any scene build: its components get no messages, its copies do.</summary>
        public static T PrefabAsset<T>(Func<T> build) where T : Component
        {
            Engine.BeginBuild();
            try
            {
                return Prefab(build());
            }
            finally
            {
                Engine.EndBuild();
            }
        }

        /// <summary>An empty object under the parent at the local position.</summary>
        public static GameObject Child(string name, Transform parent, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A solid box: a cube mesh with its box collider, scaled to the size.</summary>
        public static GameObject Box(string name, Vector3 center, Vector3 size, Transform parent = null)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = name;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.position = center;
            go.transform.localScale = size;
            return go;
        }

        /// <summary>A UI image at the local position with the size.</summary>
        public static Image UIImage(string name, Transform parent, Vector3 localPosition, Vector2 size, Sprite sprite)
        {
            var go = Child(name, parent, localPosition);
            var image = go.AddComponent<Image>();
            image.sprite = sprite;
            ((RectTransform)go.transform).sizeDelta = size;
            go.transform.localPosition = localPosition;
            return image;
        }

        /// <summary>A UI text at the local position with the size.</summary>
        public static TextMeshProUGUI UIText(string name, Transform parent, Vector3 localPosition, Vector2 size)
        {
            var go = Child(name, parent, localPosition);
            var text = go.AddComponent<TextMeshProUGUI>();
            text.text = "";
            ((RectTransform)go.transform).sizeDelta = size;
            go.transform.localPosition = localPosition;
            return text;
        }

        /// <summary>Sets a field or property by name, whatever its visibility, as the inspector does.</summary>
        public static void Set(object target, string member, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = type.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
                var property = type.GetProperty(member, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException($"{target.GetType().Name} has no member {member}");
        }
    }
}
