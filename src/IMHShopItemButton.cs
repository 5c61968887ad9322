/*
 * A single shop entry button that shows either a price or a localized "bought" label. On click it
 * reports its serialized innerId.
 */
using UnityEngine;
using UnityEngine.UI;

public class IMHShopItemButton : MonoBehaviour
{
	[SerializeField] Button button;
	[SerializeField] Text priceText;
	[SerializeField] Image mainImage;
	[SerializeField] Image discountRibbonImage;
	[SerializeField] Image discountBadgeImage;
	[SerializeField] int innerId;
	
	public System.Action<int> OnClick
	{
		set
		{
			// Clearing first keeps exactly one handler per assignment.
			this.button.onClick.RemoveAllListeners();
			this.button.onClick.AddListener(delegate { value(innerId); });
		}
	}
	
	public int InnerId {
		get {
			return innerId;
		}
	}

	public void Set(bool isBought, LanmeTia.Billing.Item item, Sprite discountBadgeSprite)
	{
		this.button.interactable = !isBought;
		priceText.text = isBought ? Language.Current.LocalizedText ("bought") : item.Price;
		// The badge and ribbon are only switched on here, for unbought items that receive a
		// non-null badge sprite.
		if (!isBought && discountBadgeSprite != null) {
			discountBadgeImage.gameObject.SetActive (true);
			discountBadgeImage.sprite = discountBadgeSprite;
			discountRibbonImage.gameObject.SetActive (true);
		}
	}
}
