using GameManagement.Destroyable;
using PlayerScripts.Effects;
using PlayerScripts.Effects.UI;
using UnityEngine;

namespace Host
{
    /// <summary>The usables: weapons, foods, the crate, the tank, the effects and the crosshair.</summary>
    public partial class Scene
    {
        /// <summary>The effects manager on the player root.</summary>
        public EffectsManager Effects;

        /// <summary>The container of the effect bars in the player's UI.</summary>
        public EffectUIContainer EffectBars;

        /// <summary>The crosshair in the player's UI.</summary>
        public PlayerUICrosshair Crosshair;

        /// <summary>The weapon that breaks the tank, on the table.</summary>
        public PickupComponent Crowbar;

        /// <summary>The crowbar's use.</summary>
        public CommonWeaponUseable CrowbarUse;

        /// <summary>A weapon that the tank does not list, on the table.</summary>
        public PickupComponent Knife;

        /// <summary>The knife's use.</summary>
        public CommonWeaponUseable KnifeUse;

        /// <summary>The food whose effect is the takedown ability, on the table.</summary>
        public PickupComponent Meat;

        /// <summary>The food whose effect is the fire resistance, on the table behind the meat.</summary>
        public PickupComponent Pepper;

        /// <summary>The crate to drag, standing on the floor.</summary>
        public DraggableComponent Crate;

        /// <summary>The steel vat tank that the crowbar breaks.</summary>
        public DestroyableAuto Tank;

        /// <summary>The tank's listener that puts the fire out.</summary>
        public SteelVatTankDestroyableListener TankListener;

        /// <summary>The fire on the tank's top.</summary>
        public GameObject TankFire;
    }
}
