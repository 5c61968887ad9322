/*
 * Shows one character route button in one of three looks chosen by IMHCharaRouteState, plus a
 * percentage label. Clicks go to a caller-supplied handler, which receives the current state and
 * the serialized routeId.
 */
using UnityEngine;
using UnityEngine.UI;

public class IMHCharaRouteButton : MonoBehaviour
{
	[SerializeField] Image shopImage;
	[SerializeField] Text nameText;
	[SerializeField] Text progressText;
	[SerializeField] Sprite unavailableSprite;
	Sprite firstSprite;
	[SerializeField] int routeId;
	public int passportId;
	public string targetScenario;

	void Awake ()
	{
		// The sprite is cached before any State assignment, so leaving the unavailable state can
		// restore the original sprite.
		this.firstSprite = this.GetComponent<Image>().sprite;
	}
	
	IMHCharaRouteState state;
	public IMHCharaRouteState State
	{
		set
		{
			this.state = value;
			this.GetComponent<Image>().sprite = this.state == IMHCharaRouteState.unavailable ? this.unavailableSprite : this.firstSprite;
			var b = this.GetComponent<Button>().colors;
			var color = b.disabledColor;
			// The disabled tint is fully opaque when the route is unavailable and half transparent
			// otherwise.
			color.a = this.state == IMHCharaRouteState.unavailable ? 1.0f : 0.5f;
			b.disabledColor = color;
			this.GetComponent<Button>().colors = b;
			
			shopImage.gameObject.SetActive(this.state == IMHCharaRouteState.available);
			nameText.gameObject.SetActive(this.state != IMHCharaRouteState.unavailable);
			progressText.gameObject.SetActive(this.state != IMHCharaRouteState.unavailable);
		}
	}
	
	public float Progress {
		set
		{
			// Uses one decimal place, so 50f displays as "50.0%".
			progressText.text = value.ToString("F1")+"%";
		}
	}
	
	public System.Action<IMHCharaRouteState, int> OnClick
	{
		set
		{
			// Clearing first means each assignment replaces the handler instead of stacking. The
			// lambda reads state when clicked, not when assigned.
			GetComponent<Button>().onClick.RemoveAllListeners();
			GetComponent<Button>().onClick.AddListener(delegate { value(state, this.routeId);});
		}
	}
}
