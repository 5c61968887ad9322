// Part of the start program: the Splash scene, which registers with the game's server and goes on
// to Title.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public static void Splash()
        {
            // The server stand-in answers the API on the Player's port too.
            NovelConstants.Instance.APIBaseUrl = LocalRoot + "api/";
            UiRoot();
            // ES2Init destroys its own object after its first frame.
            new GameObject("ES2Init").AddComponent<ES2Init>();
            var splash = new GameObject("Splash");
            splash.AddComponent<IMHDialogInit>();
            // The register call comes first: it sets up NovelAPI for the start call beside it.
            splash.AddComponent<SplashSceneController>();
            splash.AddComponent<StartAPI>();
        }
    }
}
