using UnityEngine;

namespace Host
{
    /// <summary>The rat's assets.</summary>
    public static partial class Assets
    {
        /// <summary>The rat's animator controller (its states follow RatState's values).</summary>
        public static readonly RuntimeAnimatorController RatController = new RuntimeAnimatorController("Rat");
    }
}
