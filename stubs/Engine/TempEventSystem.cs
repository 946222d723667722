namespace UnityEngine.EventSystems { public partial class EventSystem { internal static void EngineStep() { } } } // placeholder: the event system file replaces it
