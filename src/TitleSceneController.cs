/*
 * Runs the title screen. Start checks that the build is genuine, clears the scenario cache when
 * its stored version differs, asks the server for progress and shop data, and starts the title
 * music and intro. The background scrolls for two seconds while the screen fades in from white.
 * Either the scroll finishing or a press calls Skip, which shows the menu panel. Instance is set
 * in Awake so that AlarmPanel can toggle the alarm icon.
 */
using UnityEngine;
using System.IO;
using ralviRen;
using UnityEngine.UI;
using LanmeTia.Networking;
using System.Linq;

public class TitleSceneController : MonoBehaviour
{

    private static TitleSceneController instance;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Image discountIndicatorImage;
    [SerializeField]
    private GameObject uiPanel;
    [SerializeField]
    private GameObject alarmIcon;
    [SerializeField]
    private AudioClip titleBGM;

    [SerializeField]
    private Button shopButton;

    private ralviRenScreenFading screenFading;

    [SerializeField]
    private GameObject fbButton;
    public static TitleSceneController Instance
    {
        get
        {
            return instance;
        }
    }
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (Language.Current.Key == "jp")
            fbButton.SetActive(false);
        if (Application.genuineCheckAvailable && !Application.genuine)
            Application.LoadLevel("Splash");

        #region Cache Deleting
        int LatestVersion = 84;

        string indexPath = Application.persistentDataPath + "/cache/xml/" + (Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android") + "/index.xml";

        if (ES2.Exists("cache/xml/" + (Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android") + "/index.xml"))
        {
            Debug.Log("index exists");
            using (var reader = new BinaryReader(System.IO.File.OpenRead(indexPath)))
            {
                // The cache version is the byte at offset 304, read as the last of the first 305
                // bytes; any value other than LatestVersion deletes the cache and tells the
                // player.
                int Version = reader.ReadBytes(305)[304];
                if (Version != LatestVersion)
                {
                    NovelManager.DeleteCache();

                    new ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("cache_delete")).AddCancelButton(Language.Current.LocalizedText("OK")).Build();
                }
            }
        }
        #endregion

        this.StartAPI();

        // The icon shows whenever an alarm time is stored, even one that has already passed.
        alarmIcon.SetActive(ES2.Exists(AlarmPanel.AlarmSetFlagTag));

        MultiSceneSound.Instance.Play(titleBGM, 0f, 0f, true);

        var rootSize = ralviRenRoot.Root.GetComponent<RectTransform>().rect.size;
        var size = backgroundImage.GetComponent<RectTransform>().rect.size;
        // The background's height is set to its width and its pivot is moved before the tween
        // shifts it to minus the root height.
        backgroundImage.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, size.x);
        backgroundImage.GetComponent<RectTransform>().ChangePivot(new Vector2(0.5f, 0.15f));
        // When the tween finishes, it calls Skip unforced, because the background is already at
        // its end position.
        TweenPosition.Begin(backgroundImage.gameObject, 2f, new Vector2(0, -rootSize.y)).OnFinish = () =>
        {
            Skip(rootSize.y, false);
        };

        screenFading = ralviRenScreenFading.Create(ralviRenRoot.Root);
        screenFading.ScreenColor(Color.white).ThroughRaycast().FadeIn(1f);

        // A press during the intro ends it early through a forced Skip.
        OnPressListener.Instance.onPress = () =>
        {
            Skip(rootSize.y, true);
        };
    }

    public void DialogTest()
    {
        new ralviRenDialogBuilder()
            .SetTitle("test")
            .AddButton("OK", () =>
                        {
                Debug.Log("OK pressed");
                return true;
            })
                .AddCancelButton("Cancel")
                .SetHorizontalButtonStyle()
                .Build();
    }

    void Skip(float rootHeight, bool forced)
    {
        // Destroying the press listener first means later presses no longer call Skip.
        Destroy(OnPressListener.Instance.gameObject);

        NovelSoundEffect.Instance.Play(Resources.Load<AudioClip>("Voice/KOT_PUSH_12"));

        if (forced)
        {
            if (screenFading != null)
                Destroy(screenFading.gameObject);
            // The scroll stops where it is ended, so its finish does not skip a second time.
            backgroundImage.GetComponent<TweenPosition>().enabled = false;
            backgroundImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -rootHeight);
        }

        TweenAlpha.Begin(uiPanel, 0.5f, 1f);
    }

    void StartAPI()
    {
        // Errors from both requests are ignored. On success the limit is stored, the shop button
        // becomes interactable from limit 4, and then the purchase list is requested.
        NovelAPI.SendStart(Language.Current.LocalizedText("apikey"), s =>
        {
            RouteSelectPanel.ProgressLimit = s.progress_limit;
            shopButton.interactable = s.progress_limit >= 4;
            ShopAPI();
        }, e => { });
    }

    void ShopAPI()
    {
        // The discount marker appears when any listed item has a nonzero discount and a true
        // status.
        NovelAPI.SendPurchaseList(s =>
        {
            // discount
            discountIndicatorImage.gameObject.SetActive(s.items.Any(item => (item.discount != 0) && item.status));
        }, e => { });
    }

    public void OnGalleryButton()
    {
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().OnFadingFinish(() =>
        {
            Application.LoadLevel("Gallery");
        }).FadeOut(1f);
    }

    public void SetAlarmIcon(bool enable)
    {
        alarmIcon.SetActive(enable);
    }
}
