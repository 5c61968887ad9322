/*
 * Opens the url set in the inspector through Application.OpenURL when Open is called from a UI
 * event.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{
    public string url;
    public void Open()
    {
        Application.OpenURL(url);
    }
}
