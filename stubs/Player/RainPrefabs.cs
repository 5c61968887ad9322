// Part of the start program: the screen effect prefabs that BravonexLayer loads from Resources
// by name, a camera that films the falling particles and the particle system itself.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public static void RainPrefabs()
        {
            Resources.Register("Rain", RainPrefab("Rain"));
            Resources.Register("Concentrated", RainPrefab("Concentrated"));
        }

        static GameObject RainPrefab(string name)
        {
            var rain = new GameObject(name);
            new GameObject("RainTextureCamera").AddComponent<Camera>().transform.SetParent(rain.transform);
            new GameObject("Rainfall").AddComponent<ParticleSystem>().transform.SetParent(rain.transform);
            return rain;
        }
    }
}
