using System.Collections.Generic;
using EnemyScripts.Visionary;
using UnityEngine;

namespace Host
{
    /// <summary>The creature's and the screamer's assets, and the StunSettings asset.</summary>
    public static partial class Assets
    {
        /// <summary>The creature's animator controller (its State follows VisionaryState's values).</summary>
        public static readonly RuntimeAnimatorController CreatureController = new RuntimeAnimatorController("Visionary");

        /// <summary>The sound the creature makes when it spots the player.</summary>
        public static readonly AudioClip CreatureAlertClip = Art.Clip("VisionaryAlert", 1.5f);

        /// <summary>The screamer's image.</summary>
        public static readonly Sprite ScreamerSprite = Art.Sprite("Screamer");

        /// <summary>The screamer's sound.</summary>
        public static readonly AudioClip ScreamerClip = Art.Clip("Screamer", 2f);

        /// <summary>The sound of a hit that stuns the creature.</summary>
        public static readonly AudioClip StunHitClip = Art.Clip("StunHit", 0.5f);

        /// <summary>How long the floor's pipe (the items' weapon) stuns the creature.</summary>
        public const float PipeStunSeconds = 5f;

        /// <summary>How long the crowbar stuns the creature; the knife is not mapped and stuns nothing.</summary>
        public const float CrowbarStunSeconds = 3f;

        private static StunSettings stunSettings;

        /// <summary>
        /// The StunSettings asset, loaded through ScriptableSingleton: the weapons that stun and for
        /// how long. Made once, at the first build, after the weapons' assets of the other parts
        /// (the order of static fields across partial files is not fixed).
        /// </summary>
        public static StunSettings StunSettings => stunSettings ??= MakeStunSettings();

        private static StunSettings MakeStunSettings()
        {
            var settings = ScriptableObject.CreateInstance<StunSettings>();
            settings.name = "StunSettings";
            Level.Set(settings, "stunMappings", new List<WeaponStunMapping>
            {
                new WeaponStunMapping { Weapon = PipeInfo, StunDuration = PipeStunSeconds },
                new WeaponStunMapping { Weapon = Crowbar, StunDuration = CrowbarStunSeconds }
            });
            return settings;
        }
    }
}
