using System.Linq;
using UnityEngine;

/// <summary>
/// Settings asset of which the game loads exactly one; Instance finds it among the loaded assets.
/// </summary>
public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
{
    private static T instance;

    /// <summary>
    /// The loaded asset of type T, looked up again only after it is gone; null, with an error
    /// logged, when none is loaded.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
                if (instance == null)
                {
                    Debug.LogError($"No loaded asset of type {typeof(T).Name}");
                }
            }

            return instance;
        }
    }
}
