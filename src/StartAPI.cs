/*
 * Sends the start request with the current language key on Start. A response with update set shows
 * a fixed-text dialog whose OK loads the Splash scene, and errors are only logged.
 */
using UnityEngine;
using LanmeTia.Json;
using LanmeTia.Networking;

public class StartAPI : MonoBehaviour
{
    void Start()
    {
        NovelAPI.SendStart(Language.Current.Key, (data) => {

            if (data.update)
            {
                new ralviRen.ralviRenDialogBuilder ()
                    .SetTitle ("アップデートがあります！")
                    .SetBody ("お手数ですが、ストアからアップデートをお願いします！")
                    .AddButton ("OK", () => {
                        Application.LoadLevel("Splash");
                        return true;
                    })
                    .Build ();
            }
        
        }, (error) => {
            Debug.LogError(error);
        });
    }
}
