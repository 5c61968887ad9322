/*
 * At start, shows the translation of localizationKey; an unknown key displays the key itself.
 */
using UnityEngine;

public class TextLocalization : MonoBehaviour
{
	[SerializeField]
	string localizationKey;
	// Use this for initialization
	void Start () {
		GetComponent<UnityEngine.UI.Text>().text = Language.Current.LocalizedText(localizationKey);
	}
}
