namespace UnityEngine { public static partial class Physics { internal static void EngineStep() { } } } // placeholder: the physics file replaces it
