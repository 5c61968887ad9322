/*
 * Drives the title screen's new game, continue, load, pre-download and cache reset controls. Awake
 * attaches the button listeners. It removes the continue button when the save manager reports no
 * autosave, and the load button when it reports no load file. Start sets the pre-download,
 * validate and reset controls from the "2.0-downloaded" entry in nonConsumableItems and from
 * whether the cached index file exists. ScenarioDataPreDownload and DeleteAllData add or remove
 * that entry and switch the same controls, which keeps the entry and the buttons in step. Both new
 * game and continue go through StartGame, which fades the screen out and then loads the Novel
 * scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ralviRen;
using NovelUI;

/// <summary>
/// Script for new game or continue game panel.
/// </summary>
public class NewGameOrContinuePanel : MonoBehaviour 
{
    [SerializeField]
    private Button newGameButton = null;

    [SerializeField]
    private Button continueButton = null;
    
    [SerializeField]
    private Button loadDataButton = null;

    [SerializeField]
    private Button resetButton = null;

    [SerializeField]
    private GameObject saveLoadPanelPrefab = null;

    [SerializeField]
    private GameObject preDownloadDialogPrefab = null;

    [SerializeField]
    private Color fadeoutColor;

    [SerializeField]
    private GameObject preDownloadButton = null;

    [SerializeField]
    private GameObject preDownloadIndication = null;

    [SerializeField]
    private GameObject validateButton = null;

    void Awake()
    {
        if (newGameButton != null)
        {
            newGameButton.onClick.AddListener(() => {
                // Starting a new game while the autosave slot holds data asks for confirmation
                // first; without an autosave, the game starts directly.
                if (NovelData.SaveManager.Instance.IsIndividualDataExist(NovelData.SaveManager.AutoSaveLoadNumber))
                {
                    new ralviRenDialogBuilder()
                        .SetBody(LULocalization.Get("newgame_confirm_title"))
                        .AddButton(LULocalization.Get("OK"), () => {
                            StartGame();
                            return true;
                        })
                        .AddCancelButton(LULocalization.Get("Cancel"))
                        .SetHorizontalButtonStyle()
                        .Build();
                }
                else
                {
                    StartGame();
                }
            });
        }
        
        if (!NovelData.SaveManager.Instance.IsIndividualDataExist(NovelData.SaveManager.AutoSaveLoadNumber))
        {
            // With no autosave, the continue button is removed rather than disabled, so no
            // listener is ever attached to it.
            Destroy(continueButton.gameObject);
        }
        else
        {
            continueButton.onClick.AddListener(() => { 
                // Load and SaveSlot are set on BaseNovelController before the scene change; the
                // new game path above leaves both untouched.
                BaseNovelController.Load = true;
                BaseNovelController.SaveSlot = NovelData.SaveManager.AutoSaveLoadNumber;
                StartGame();
            });
        }


        if (!NovelData.SaveManager.Instance.LoadFileExist)
        {
            Destroy(loadDataButton.gameObject);
        }
        else
        {
            loadDataButton.onClick.AddListener(() => {
                var panel = ralviRenTools.AddChild(this.transform.parent.gameObject, saveLoadPanelPrefab);
                // The added panel's feeder gets isSaving set to false, and this title panel is
                // then destroyed, so the save/load panel takes its place under the same parent.
                panel.GetComponentInChildren<IMHSaveDataScrollViewItemFeeder>().isSaving = false;

                // Destroy this panel.
                Destroy(this.gameObject);
            });
        }


    }

    void Start()
    {
        // The "2.0-downloaded" entry marks a finished pre-download; it decides whether the
        // pre-download button or the validate button is shown, and only one of them is active.
        bool downloaded = NovelData.SaveManager.Instance.nonConsumableItems.Contains("2.0-downloaded");
        preDownloadButton.SetActive(!downloaded);
        validateButton.SetActive(downloaded);
        if (downloaded)
        {
            preDownloadIndication.GetComponentInChildren<UnityEngine.UI.Text>().text = LULocalization.Get("predownload_validate_body");
        }
        // Reset is enabled only when the cached index exists, for example
        // persistentDataPath/cache/xml/ios/index.xml on iPhone; every other platform uses the
        // android folder.
        var path = Application.persistentDataPath+"/cache/xml/"+ ( Application.platform == RuntimePlatform.IPhonePlayer ? "ios":"android")+"/index.xml";
        resetButton.interactable = ES2.Exists(path);
    }

    public void StartGame()
    {
        // The fade-out lasts one second and can be skipped by a click; the Novel scene loads only
        // when the fade finishes.
        ralviRenScreenFading.Create(ralviRenRoot.Root)
            .ScreenColor(fadeoutColor)
            .OnFadingFinish(() => {
                Application.LoadLevel("Novel");
            })
            .SkipOnClick()
            .FadeOut(1.0f);

        // The three-second music fade starts at the same time as the one-second screen fade.
        if (MultiSceneSound.Instance != null)
        {
            (MultiSceneSound.Instance as NovelMultiSceneSound).FadeOutAndDestroy(3.0f);
        }
    }

    public void ScenarioDataPreDownload()
    {
        if (NovelData.SaveManager.Instance.nonConsumableItems.Contains("2.0-downloaded"))
        {
            // Only IPhonePlayer uses the ios folder, as in Start.
            string index = "xml/"+( Application.platform == RuntimePlatform.IPhonePlayer ?"ios/":"android/")+"index.xml";
            // When the data is already downloaded, an asset manager is built from the localized
            // remote root and the platform index, and ExistAll's boolean picks between the
            // validated message and an offer to download again.
            BravonexAssetManager.New(Language.Current.LocalizedText("remoteroot"), index, true, (manager) => {
                manager.ExistAll((b) => {
                    if(b){
                        new ralviRenDialogBuilder()
                        .SetBody(LULocalization.Get("dialog_predownload_validated"))
                        .AddCancelButton(LULocalization.Get("OK"))
                        .Build();
                    }else{
                        new ralviRenDialogBuilder()
                            .SetBody(LULocalization.Get("dialog_predownload_notvalidated"))
                            .AddButton(LULocalization.Get("OK"), () => {
                                // A touch-blocking screen is created first and the download dialog
                                // is added as its child; the dialog's OnClose destroys the
                                // blocker, which takes the dialog with it.
                                var touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root);
                                var dialog = ralviRenTools.AddChild(touchBlock, preDownloadDialogPrefab);

                                dialog.GetComponent<PreDownloadDialog>().onFinish = (_b) => {
                                    if (_b) {
                                        // A successful download records the entry, calls
                                        // GainLife(0) and switches the controls to the downloaded
                                        // state, matching what Start does when the entry already
                                        // exists.
                                        NovelData.SaveManager.Instance.nonConsumableItems.Add("2.0-downloaded");
                                        NovelData.SaveManager.Instance.GainLife (0);
                                        preDownloadButton.SetActive(false);
                                        validateButton.SetActive(true);
                                        resetButton.interactable = true;
                                        preDownloadIndication.GetComponentInChildren<UnityEngine.UI.Text>().text = LULocalization.Get("predownload_validate_body");
                                    }
                                };
                                dialog.GetComponent<ModalPanelBase>().OnClose = () => {
                                    Destroy(touchBlock);
                                };

                                return true;
                            })
                            .AddCancelButton(LULocalization.Get("Cancel"))
                            .SetHorizontalButtonStyle()
                            .Build();
                    }
                    // The asset manager is destroyed inside the ExistAll callback, after the
                    // result dialog has been built.
                    Destroy(manager);
                });
            });
        }
        else
        {
            // With no network, a message replaces the offer to download, and neither the entry nor
            // the controls change.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                new ralviRenDialogBuilder()
                .SetBody(LULocalization.Get("no_network"))
                .SetHorizontalButtonStyle()
                .AddCancelButton(LULocalization.Get("OK"))
                .Build();
            }
            else
            {
                new ralviRenDialogBuilder()
                .SetBody(LULocalization.Get("predownload_download_body"))
                .SetHorizontalButtonStyle()
                .AddButton(LULocalization.Get("OK"), () => {
                    var touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root);
                    var dialog = ralviRenTools.AddChild(touchBlock, preDownloadDialogPrefab);
                    
                    dialog.GetComponent<PreDownloadDialog>().onFinish = (b) => {
                        // A false result leaves the entry and the controls unchanged, the same as
                        // in the validation path.
                        if (b) {
                            Debug.Log("done");
                            NovelData.SaveManager.Instance.nonConsumableItems.Add("2.0-downloaded");
                            NovelData.SaveManager.Instance.GainLife (0);
                            preDownloadButton.SetActive(false);
                            validateButton.SetActive(true);
                            resetButton.interactable = true;
                            preDownloadIndication.GetComponentInChildren<UnityEngine.UI.Text>().text = LULocalization.Get("predownload_validate_body");
                        }
                    };
                    dialog.GetComponent<ModalPanelBase>().OnClose = () => {
                        Destroy(touchBlock);
                    };
                    
                    return true;
                })
                .AddCancelButton(LULocalization.Get("Cancel"))
                .Build();
            }
        }
        
    }

    public void DeleteAllData()
    {
        // The completion dialog is prepared here but built only from the OK callback below.
        var doneDialog = new ralviRenDialogBuilder()
        .SetBody(LULocalization.Get("cache_delete"))
        .AddCancelButton(LULocalization.Get("OK"));

        new ralviRenDialogBuilder()
        .SetBody(LULocalization.Get("cache_delete_confirm"))
        .SetHorizontalButtonStyle()
        .AddButton(LULocalization.Get("OK"), () => {
            // Runs only after confirmation: the controls return to the not-downloaded state, the
            // cache is deleted, the entry is removed and the prepared completion dialog is shown.
            resetButton.interactable = false;
            preDownloadButton.SetActive(true);
            validateButton.SetActive(false);
            NovelManager.DeleteCache();
            NovelData.SaveManager.Instance.nonConsumableItems.Remove("2.0-downloaded");
            NovelData.SaveManager.Instance.GainLife (0);
            preDownloadIndication.GetComponentInChildren<UnityEngine.UI.Text>().text = LULocalization.Get("predownload_download_body");
            doneDialog.Build();
            return true;
        })
        .AddCancelButton(LULocalization.Get("Cancel"))
        .Build();
    }
}
