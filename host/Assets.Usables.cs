using GameManagement.Destroyable;
using PlayerScripts.Effects.UI;
using ScriptableObjects.Effects;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The assets of the usable items: the two weapons with their attack clips, the two foods with
    /// their ability effects, the tank's DestroyableInfo and its sounds.
    /// </summary>
    public static partial class Assets
    {
        /// <summary>The sound of the tank breaking under the crowbar.</summary>
        public static readonly AudioClip TankBreakClip = Art.Clip("TankBreak", 1.2f);

        /// <summary>The sound of a weapon that cannot break the tank.</summary>
        public static readonly AudioClip BadHitClip = Art.Clip("MetalClang", 0.3f);

        /// <summary>The crowbar's swing: OnHit at the moment of impact.</summary>
        public static readonly AnimationClip CrowbarSwing = Swing("CrowbarSwing", 0.6f, 0.3f);

        /// <summary>The floor pipe's swing (the items' weapon): OnHit at the moment of impact.</summary>
        public static readonly AnimationClip PipeSwing = Swing("PipeSwing", 0.6f, 0.3f);

        /// <summary>The knife's stab: OnHit at the moment of impact.</summary>
        public static readonly AnimationClip KnifeStab = Swing("KnifeStab", 0.4f, 0.2f);

        /// <summary>Lets the player take down an enemy while it lasts.</summary>
        public static readonly TakedownAbilityEffect TakedownEffect = Effect<TakedownAbilityEffect>("Takedown", 20f, new Color(0.8f, 0.1f, 0.1f, 1f));

        /// <summary>Lets the player walk through fire while it lasts.</summary>
        public static readonly FireResistanceAbilityEffect FireResistanceEffect = Effect<FireResistanceAbilityEffect>("Fire resistance", 15f, new Color(1f, 0.5f, 0f, 1f));

        /// <summary>The weapon that the tank lists.</summary>
        public static readonly PickupInfo Crowbar = Make.PickupInfo("Crowbar", PickupType.Weapon);

        /// <summary>A weapon that the tank does not list.</summary>
        public static readonly PickupInfo Knife = Make.PickupInfo("Knife", PickupType.Weapon);

        /// <summary>Food whose effect is the takedown ability.</summary>
        public static readonly PickupInfo Meat = Make.PickupInfo("Meat", PickupType.Food, TakedownEffect);

        /// <summary>Food whose effect is the fire resistance.</summary>
        public static readonly PickupInfo Pepper = Make.PickupInfo("Pepper", PickupType.Food, FireResistanceEffect);

        /// <summary>What lies inside the tank.</summary>
        public static readonly PickupInfo Valve = Make.PickupInfo("Valve", PickupType.Other);

        /// <summary>The tank's list: only the crowbar breaks it, with the break sound.</summary>
        public static readonly DestroyableInfo TankInfo = MakeTankInfo();

        /// <summary>The material of the cut faces of the tank's chunks.</summary>
        public static readonly Material TankInteriorMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "TankInterior" };

        /// <summary>The crosshair shown when the weapon in hand can break or stun what is ahead.</summary>
        public static readonly Sprite CrosshairSprite = Art.Sprite("Crosshair");

        /// <summary>The effect bar's background.</summary>
        public static readonly Sprite EffectBarBackSprite = Art.Sprite("EffectBarBack");

        /// <summary>The effect bar's fill, tinted with the effect's colour.</summary>
        public static readonly Sprite EffectBarFillSprite = Art.Sprite("EffectBarFill");

        /// <summary>The prefab of an effect's bar, that EffectUIContainer copies for each effect.</summary>
        public static readonly EffectProgressBar EffectBarPrefab = Level.PrefabAsset(Level.EffectBar);

        /// <summary>The prefab of what lies inside the tank: the valve, a pickup.</summary>
        public static readonly PickupComponent ValvePrefab = Level.PrefabAsset(() => Level.Pickup("Valve", Valve, new Vector3(0f, -100f, 0f)));

        private static AnimationClip Swing(string name, float length, float hitTime)
        {
            var clip = new AnimationClip { name = name, length = length, legacy = true };
            clip.AddEvent(new AnimationEvent { time = hitTime, functionName = nameof(CommonWeaponUseable.OnHit) });
            return clip;
        }

        private static T Effect<T>(string name, float duration, Color color) where T : EffectScriptableObject
        {
            var effect = ScriptableObject.CreateInstance<T>();
            effect.name = typeof(T).Name;
            Level.Set(effect, "effectName", name);
            Level.Set(effect, "duration", duration);
            Level.Set(effect, "uiColor", color);
            return effect;
        }

        private static DestroyableInfo MakeTankInfo()
        {
            var info = ScriptableObject.CreateInstance<DestroyableInfo>();
            info.name = "SteelVatTankInfo";
            info.canBeDestroyedWith.Add(new DestroyableWeapon { Weapon = Crowbar, DestroySound = TankBreakClip });
            return info;
        }
    }
}
