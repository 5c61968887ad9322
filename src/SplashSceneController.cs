using UnityEngine;

/// <summary>
/// Registers with the game's server, then goes on to the title.
/// </summary>
public class SplashSceneController : MonoBehaviour
{
    void Start()
    {
        RegisterAPICaller.Call(() => Application.LoadLevel("Title"));
    }
}
