using AiSoundDetect;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The project's assets, made once and kept across scene loads as assets are: placeholder art
    /// (named sprites, silent clips of a set length) and the ScriptableObject assets.
    /// </summary>
    public static partial class Assets
    {
        public static readonly Sprite SlotSprite = Art.Sprite("Slot");
        public static readonly Sprite InteractSprite = Art.Sprite("InteractButton");
        public static readonly Sprite CanBePlacedSprite = Art.Sprite("CanBePlaced");
        public static readonly Sprite CannotBePlacedSprite = Art.Sprite("CannotBePlaced");
        public static readonly Sprite RedCrossSprite = Art.Sprite("RedCross");
        public static readonly Sprite StandingSprite = Art.Sprite("Standing");
        public static readonly Sprite CrouchingSprite = Art.Sprite("Crouching");

        public static readonly AudioClip FootstepClip = Art.Clip("Footstep", 0.4f);

        public static readonly HearingSound Footstep = MakeFootstep();

        private static HearingSound MakeFootstep()
        {
            var sound = ScriptableObject.CreateInstance<HearingSound>();
            sound.name = "Footstep";
            sound.clip = FootstepClip;
            sound.soundLevel = 5f;
            return sound;
        }
    }

    /// <summary>Makes the assets.</summary>
    public static class Make
    {
        /// <summary>A PickupInfo asset: name, type, icon and the hand pose.</summary>
        public static PickupInfo PickupInfo(string name, PickupType type, ScriptableObjects.Effects.EffectScriptableObject effect = null, CassetteInfo cassette = null)
        {
            var info = ScriptableObject.CreateInstance<PickupInfo>();
            info.name = name;
            info.PickupName = name;
            info.PickupType = type;
            info.PickupIconInInventory = Art.Sprite(name + "Icon");
            info.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
            info.localRotation = Quaternion.identity;
            info.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            if (effect != null)
            {
                Level.Set(info, "effectToApply", effect);
            }
            if (cassette != null)
            {
                Level.Set(info, "cassetteInfo", cassette);
            }
            return info;
        }
    }

    /// <summary>Blank placeholder art.</summary>
    public static class Art
    {
        /// <summary>A named sprite with no pixels.</summary>
        public static Sprite Sprite(string name) => UnityEngine.Sprite.Create(name);

        /// <summary>A silent clip of the length in seconds.</summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
