using UnityEngine;

namespace Host
{
    /// <summary>The cover's and the takedown's animator controllers.</summary>
    public static partial class Assets
    {
        /// <summary>The character model's own controller: idle, moving and dashing in cover.</summary>
        public static readonly RuntimeAnimatorController CoverAnimatorController = new RuntimeAnimatorController("PlayerCover");

        /// <summary>The paired takedown animation's controller, swapped onto the model for a takedown.</summary>
        public static readonly RuntimeAnimatorController TakedownAnimatorController = new RuntimeAnimatorController("PlayerTakedown");
    }
}
