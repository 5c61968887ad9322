/*
 * Swaps the handle's Image sprite to pressed when a pointer goes down on it, and back to normal
 * when something is dropped on it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ScrollHandlePress : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IDropHandler {
    [SerializeField] private Sprite normal;
    [SerializeField] private Sprite pressed;

    public void OnPointerDown(PointerEventData eventData) {
        GetComponent<Image>().sprite = pressed;
    }

    public void OnDrop(PointerEventData eventData) {
        GetComponent<Image>().sprite = normal;
    }
}
