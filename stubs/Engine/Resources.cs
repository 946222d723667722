// Stand-in for the engine's Resources (UnityEngine): the assets that the host makes for a Resources folder.
using System.Linq;

namespace UnityEngine
{
    /// <summary>Loads assets by name.</summary>
    public static class Resources
    {
        /// <summary>The live asset of the type named as the path's last part, or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var name = path.Split('/').Last();
            return Engine.Assets.OfType<T>().FirstOrDefault(a => a.name == name);
        }

        /// <summary>Every object of the type: assets, prefabs and scene objects.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindAll(typeof(T)).OfType<T>().ToArray();
    }
}
