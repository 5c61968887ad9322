/*
 * Handles the title popup's buttons: settings replaces this panel with a settings panel under the
 * same parent, while support and help do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

public class TitlePopupMenuPanel : MonoBehaviour {

    public void OnSupportButton()
    {
    }
    
    public void OnSettingsButton()
    {
        ralviRenTools.AddChild(transform.parent.gameObject, Resources.Load<GameObject>("Settings/SettingsPanel"));
        Destroy(this.gameObject);
    }
    
    public void OnHelpButton()
    {
    }
}
