using GameManagement.Destroyable;
using PlayerScripts.Effects;
using PlayerScripts.Effects.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The usables' part of the level, in x 3..6, z 1..4: a table with a crate to drag, the two
    /// weapons and the two foods, the steel vat tank with its fire; and on the player: the effects
    /// manager, the effect bars, the crosshair and the dragging speed.
    /// </summary>
    /// <remarks>
    /// Each thing stands in its own lane in front of the row z = 0 that the player walks from the
    /// start by strafing (axis Horizontal 1, 3 units a second, facing +Z), so each is reached with
    /// no turn: the crate at x 3.3, the crowbar at 3.9, the knife at 4.5, the pepper on the meat at
    /// 5.1, the tank at 5.7.
    /// </remarks>
    public static partial class Level
    {
        /// <summary>The lane of the crate (the player's x in front of it).</summary>
        public const float CrateLane = 3.3f;

        /// <summary>The lane of the crowbar.</summary>
        public const float CrowbarLane = 3.9f;

        /// <summary>The lane of the knife.</summary>
        public const float KnifeLane = 4.5f;

        /// <summary>The lane of the meat and the pepper on it.</summary>
        public const float FoodLane = 5.1f;

        /// <summary>The lane of the tank.</summary>
        public const float TankLane = 5.7f;

        /// <summary>The tank's centre: its front is 1.3 ahead of the row z = 0, within the weapons' 1.5.</summary>
        public static readonly Vector3 TankSpot = new Vector3(TankLane, 1.25f, 1.6f);

        /// <summary>The crate's centre, on the table.</summary>
        public static readonly Vector3 CrateSpot = new Vector3(CrateLane, 1.2f, 1.4f);

        /// <summary>The walking speed's factor while an object is dragged.</summary>
        public const float DraggingSpeed = 0.5f;

        /// <summary>How long the tank's chunks lie before they shrink away.</summary>
        public const float ChunksLifeTime = 3f;

        /// <summary>The layer of the tank's chunks, which the weapons' ray looks through.</summary>
        public const int ChunkLayer = 3;

        static partial void BuildUsables()
        {
            BuildUsablesOnPlayer();
            BuildEffectsUI();
            BuildUsableItems();
            BuildTank();
        }

        private static void BuildUsablesOnPlayer()
        {
            var s = Current;
            s.PlayerController.DraggingSpeedModifier = DraggingSpeed;
            // The weapons' ray meets everything but the tank's falling chunks.
            s.ItemUse.rayCastLayerMask = ~(1 << ChunkLayer);
            s.Effects = s.Player.AddComponent<EffectsManager>();
            Set(s.Effects, "playerController", s.PlayerController);

            // Give the floor's pipe (the items' weapon) its use: a swing whose impact calls OnHit.
            if (s.Pipe != null)
            {
                WeaponUse(s.Pipe, Assets.PipeSwing);
            }
        }

        private static void BuildEffectsUI()
        {
            var s = Current;
            var canvasObject = Child("UsablesCanvas", s.Player.transform, Vector3.zero);
            canvasObject.AddComponent<Canvas>();

            // The crosshair in the screen's middle, with the stun text under it.
            var crosshairObject = Child("Crosshair", canvasObject.transform, Vector3.zero);
            s.Crosshair = crosshairObject.AddComponent<PlayerUICrosshair>();
            s.Crosshair.crosshair = UIImage("CrosshairImage", crosshairObject.transform, Vector3.zero, new Vector2(32f, 32f), Assets.CrosshairSprite);
            s.Crosshair.crosshair.enabled = false;
            s.Crosshair.crosshair.raycastTarget = false;
            s.Crosshair.stunText = UIText("StunText", crosshairObject.transform, new Vector3(0f, -60f, 0f), new Vector2(400f, 40f));
            s.Crosshair.stunText.gameObject.SetActive(false);
            s.Crosshair.itemUseController = s.ItemUse;

            // The effect bars appear in the top left corner (the container lays out no rows here).
            var containerObject = Child("EffectUIContainer", canvasObject.transform, new Vector3(-800f, 480f, 0f));
            containerObject.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 0f);
            s.EffectBars = containerObject.AddComponent<EffectUIContainer>();
            Set(s.EffectBars, "progressBarPrefab", Assets.EffectBarPrefab.gameObject);
        }

        /// <summary>
        /// The bar's prefab: a 200x30 bar whose background and fill stretch over it, with the
        /// effect's name on it.
        /// </summary>
        internal static EffectProgressBar EffectBar()
        {
            var root = new GameObject("EffectProgressBar");
            var rect = root.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(200f, 30f);
            var background = Stretched(UIImage("Background", root.transform, Vector3.zero, Vector2.zero, Assets.EffectBarBackSprite));
            var fill = Stretched(UIImage("Fill", root.transform, Vector3.zero, Vector2.zero, Assets.EffectBarFillSprite));
            var nameObject = Child("EffectName", root.transform, Vector3.zero);
            var label = nameObject.AddComponent<Text>();
            label.raycastTarget = false;
            Stretched(label);
            var bar = root.AddComponent<EffectProgressBar>();
            Set(bar, "backgroundImage", background);
            Set(bar, "fillImage", fill);
            Set(bar, "effectNameText", label);
            return bar;
        }

        private static T Stretched<T>(T graphic) where T : Graphic
        {
            var rect = graphic.rectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
            graphic.raycastTarget = false;
            return graphic;
        }

        private static void BuildUsableItems()
        {
            var s = Current;
            // The table's top is at 1: the items on it are in the camera's frame and the sphere's reach.
            Box("UsablesTable", new Vector3(4.225f, 0.5f, 1.5f), new Vector3(2.25f, 1f, 0.8f));

            s.Crowbar = Pickup("Crowbar", Assets.Crowbar, new Vector3(CrowbarLane, 1.15f, 1.4f));
            s.CrowbarUse = WeaponUse(s.Crowbar, Assets.CrowbarSwing);
            s.Knife = Pickup("Knife", Assets.Knife, new Vector3(KnifeLane, 1.15f, 1.4f));
            s.KnifeUse = WeaponUse(s.Knife, Assets.KnifeStab);

            // The pepper lies on the meat: it is nearer, and the meat is next once the pepper is taken.
            s.Meat = Pickup("Meat", Assets.Meat, new Vector3(FoodLane, 1.15f, 1.4f));
            s.Meat.gameObject.AddComponent<MouseUseable>();
            s.Pepper = Pickup("Pepper", Assets.Pepper, new Vector3(FoodLane, 1.45f, 1.4f));
            s.Pepper.gameObject.AddComponent<MouseUseable>();

            var crate = Box("Crate", CrateSpot, new Vector3(0.4f, 0.4f, 0.4f));
            crate.AddComponent<Outline>();
            crate.AddComponent<Rigidbody>();
            s.Crate = crate.AddComponent<DraggableComponent>();
        }

        /// <summary>Makes the item a weapon: its Animation plays the clip, whose event calls OnHit.</summary>
        private static CommonWeaponUseable WeaponUse(PickupComponent item, AnimationClip clip)
        {
            var use = item.gameObject.AddComponent<CommonWeaponUseable>();
            var animation = item.GetComponent<Animation>();
            animation.clip = clip;
            return use;
        }

        private static void BuildTank()
        {
            var s = Current;
            var tank = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            tank.name = "SteelVatTank";
            tank.transform.position = TankSpot;
            tank.transform.localScale = new Vector3(0.6f, 1.25f, 0.6f);
            s.Tank = tank.AddComponent<DestroyableAuto>();
            Set(s.Tank, "destroyableInfo", Assets.TankInfo);
            Set(s.Tank, "interiorMaterial", Assets.TankInteriorMaterial);
            Set(s.Tank, "badHitClip", Assets.BadHitClip);
            Set(s.Tank, "splicePartsLifeTime", ChunksLifeTime);
            // Identity means "keep the tank's rotation", as the inspector's zero angles do.
            Set(s.Tank, "overrideRotation", Quaternion.identity);

            // What lies inside: the valve, copied where the tank stood; it falls to the floor.
            Set(s.Tank, "objectInside", Assets.ValvePrefab.gameObject);

            // The fire burns on the tank's top and goes out when the tank breaks.
            s.TankFire = Box("TankFire", TankSpot + new Vector3(0f, 1.4f, 0f), new Vector3(0.3f, 0.3f, 0.3f));
            s.TankListener = tank.AddComponent<SteelVatTankDestroyableListener>();
            s.TankListener.fireGameobject = s.TankFire;
            s.Tank.OnDestroyedByWeapon.AddPersistentListener(s.TankListener, nameof(SteelVatTankDestroyableListener.OnSteelVatTankDestroyed));
        }
    }
}
