// Part of the start program: the NovelExample scene, the engine's sample controller playing the
// sample novel from the asset host on this machine (Scenes.Port).
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public static void NovelExample()
        {
            // The sample's charset names this font; glyphs are not drawn here.
            Resources.Register("Fonts/default", new Font());
            RainPrefabs();

            var example = new GameObject("NovelExample").AddComponent<NovelExampleController>();
            FillField(example, "remoteRoot", LocalRoot);
            FillField(example, "indexPath", "xml/android/index.xml");
        }
    }
}
