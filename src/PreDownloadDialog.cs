/*
 * Shows a modal that downloads every asset listed in a platform-specific index, displays progress
 * as it goes, and reports through onFinish whether the run completed. Start creates the manager
 * and wires its progress, finish and IO-error events, and CancelDownloadAndDestroy lets the user
 * abort at any time.
 */
using System;
using System.Collections;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class PreDownloadDialog : MonoBehaviour {
    [SerializeField] private Text progressText;
    public Action<bool> onFinish; // 全部終了したかどうか
    /// <summary>
    /// Last progress values from UpdateDownload; whether they are equal decides the reported
    /// success.
    /// </summary>
    private int _current;
    private int _total;
    private bool errored;
    private BravonexAssetManager _manager;

    private IEnumerator Start() {
        yield return new WaitForSeconds(0.5f);
        // Android and the Windows editor use the android index; every other platform uses the ios
        // one.
        string platform = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor ? "android/" : "ios/";
        string indexPath = "xml/" + platform + "index.xml";

        BravonexAssetManager.New(Language.Current.LocalizedText("remoteroot"), indexPath, true, (BravonexAssetManager manager) => {
            _manager = manager;
            manager.UpdateDownload += (int current, int total) => {
                // N0 groups digits using the current culture; for example, 1234 / 5678 shows as
                // "1,234 / 5,678" under English.
                progressText.text = current.ToString("N0") + " / " + total.ToString("N0");
                _current = current;
                _total = total;
            };
            manager.FinishDownload += () => {
                if (NovelData.SaveManager.Instance.nonConsumableItems.Contains("2.0-downloaded") && _current == _total) {
                    GetComponent<ModalPanelBase>().Close();
                    // Both branches close the dialog and report whether the last progress reached
                    // the total, so 40/40 gives true. With no progress events both counts are 0,
                    // which also gives true.
                    onFinish(_current == _total);
                } else {
                    GetComponent<ModalPanelBase>().Close();
                    onFinish(_current == _total);
                }
                Destroy(_manager.gameObject);
            };
            manager.OnCatchIOException += (Exception e) => {
                // Only the first IO exception is handled; later ones return at once.
                if (errored) {
                    return;
                }
                errored = true;
                manager.StopDownload();
                Destroy(manager.gameObject);
                GetComponent<ModalPanelBase>().Close();
                onFinish(false);
                new ralviRenDialogBuilder()
                    .SetTitle(Language.Current.LocalizedText("Error"))
                    .SetBody(Language.Current.LocalizedText("dialog_storageerror_body"))
                    .AddCancelButton(Language.Current.LocalizedText("OK"))
                    .Build();
            };

            Debug.Log("start download");
            manager.DownloadAll();
        });
    }

    public void CancelDownloadAndDestroy() {
        // _manager stays null until the manager callback has run. Even then the dialog still
        // closes and reports false.
        if (_manager != null) {
            _manager.StopDownload();
            Destroy(_manager.gameObject);
        }
        GetComponent<ModalPanelBase>().Close();
        onFinish(false);
    }
}
