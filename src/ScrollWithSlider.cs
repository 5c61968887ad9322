/*
 * Keeps a ScrollRect and up to two Sliders in step both ways: scrolling moves the sliders, and
 * moving a slider scrolls. Either slider may be left unassigned, and the null checks skip it.
 */
using UnityEngine;

public class ScrollWithSlider : MonoBehaviour {

    [SerializeField]
    UnityEngine.UI.Slider verticalSlider;
    [SerializeField]
    UnityEngine.UI.Slider horizontalSlider;

    UnityEngine.UI.ScrollRect scrollRect;

    private void Awake()
    {
        scrollRect = GetComponent<UnityEngine.UI.ScrollRect>();
        // ScrollRect reports normalized positions from 0 to 1 and values are copied unscaled, so
        // the sliders need a 0 to 1 range.
        scrollRect.onValueChanged.AddListener(v => {
            if(horizontalSlider != null)
            {
                horizontalSlider.value = v.x;
            }
            if(verticalSlider != null)
            {
                verticalSlider.value = v.y;
            }
        });

        if(horizontalSlider != null)
        {
            horizontalSlider.onValueChanged.AddListener(f =>
            {
                scrollRect.horizontalNormalizedPosition = f;
            });
        }

        if(verticalSlider != null)
        {
            verticalSlider.onValueChanged.AddListener(f =>
            {
                scrollRect.verticalNormalizedPosition = f;
            });
        }
    }
}
