/*
 * Singleton RawImage that shows the backlog preview, owning the render texture it was last given.
 */
using UnityEngine;
using UnityEngine.UI;

public class NovelTemporaryImage : MonoBehaviour {

    private static NovelTemporaryImage _instance = null;

    public static NovelTemporaryImage Instance {
        get {
            return _instance;
        }
    }

    private RenderTexture currentRenderTexture;

    private void Awake() { 
        // The instance set by the latest Awake wins.
        _instance = this;
    }

    public void SetTexture(RenderTexture texture) {
        this.GetComponent<RawImage>().texture = texture;
        // A new texture replaces and destroys the previous one; the first texture also turns the
        // image white so that it shows.
        if (currentRenderTexture) {
            Destroy(currentRenderTexture);
        } else {
            // たまたま写っているものを消すための伏線
            this.GetComponent<RawImage>().color = Color.white;
        }
        currentRenderTexture = texture;
        this.GetComponent<RawImage>().texture = texture;
    }

    public void FinishChasingBacklog() {
        this.GetComponent<RawImage>().texture= null;
        // たまたま写っているものを消すための伏線
        this.GetComponent<RawImage>().color = Color.clear;
        if (currentRenderTexture) {
            Destroy(currentRenderTexture);
        }
    }
}
