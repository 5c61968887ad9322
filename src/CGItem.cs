/*
 * Gallery thumbnail that shows a loading state through Activate and, through Unlock, takes the
 * downloaded sprite, shows how many variants are unlocked out of the total and becomes clickable.
 */
using UnityEngine;
using UnityEngine.UI;


public class CGItem : MonoBehaviour
{
	[SerializeField] GameObject detail;
	[SerializeField] GameObject thumbnailLoading;

	public void Activate()
	{
		// The gray tint is applied only when a loading indicator is assigned; Unlock later resets
		// the tint to white.
		if(thumbnailLoading != null) {
			thumbnailLoading.SetActive(true);
			GetComponent<Image>().color = Color.gray;
		}
	}
	
	public void Unlock(Sprite sprite, int unlockedDifs, int maxDifs)
	{
		if(thumbnailLoading != null)
			thumbnailLoading.SetActive(false);

		if(detail != null) {
			detail.SetActive(true);
			// For example, 2 unlocked out of 5 variants shows "2/5".
			detail.GetComponentInChildren<Text>().text = unlockedDifs.ToString() + "/" + maxDifs.ToString();
		}
					
		GetComponent<Image>().sprite = sprite;
		GetComponent<Image>().color = Color.white;
		GetComponent<Button>().interactable = true;
	}
}
