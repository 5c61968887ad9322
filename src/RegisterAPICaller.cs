/*
 * Registers the device with the novel API and then calls onFinish. If the device is offline and
 * already registered, it skips the network and finishes at once. A successful register wires
 * resume and push-notification reporting, while a required update or a network error shows a
 * dialog that loads the Splash scene instead of finishing.
 */
using System;
using LanmeTia.Json;
using LanmeTia.Networking;
using ralviRen;
using UnityEngine;

public static class RegisterAPICaller {
    public static void Call (Action onFinish) {
        NovelAPI.Init(NovelConstants.Instance.APIBaseUrl, NovelData.SaveManager.Instance.User_ID, NovelConstants.Instance.NovelId, NovelConstants.Instance.Version);
        // Both conditions must hold: being offline alone still attempts the request.
        if (Application.internetReachability == NetworkReachability.NotReachable && NovelData.SaveManager.Instance.nonConsumableItems.Contains("registered")) {
            onFinish();
        } else {
            NovelAPI.SendRegister("en", (DataRegister s) => {
                    // A false result means the update dialog was shown, so onFinish is not called.
                    if (!StartAPISuccessCallback(s)) {
                        return;
                    }
                    // This flag lets later offline launches skip registration.
                    NovelData.SaveManager.Instance.nonConsumableItems.Add("registered");
                    onFinish();
                },
                (string e) => {
                    Debug.Log(e);
                    new ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("dialog_networkerror_body")).AddButton("OK", () => {
                        Application.LoadLevel("Splash");

                        return true;
                    }).Build();
                });
        }
    }

    private static bool StartAPISuccessCallback (DataRegister data) {
        // Each successful call adds these handlers with +=, so they accumulate if Call succeeds
        // more than once.
        LanmeTiaEventDispatcher.Instance.onResume += (object a, LanmeTia.CustomEventArgs<string> b) => NovelAPI.SendResume(null, null);
        LanmeTiaPushNotification.Instance.OnRegisterCompleted += (string notificationID) => NovelAPI.SendNotificationID(notificationID, null, null);
        LanmeTiaPushNotification.Instance.Register();

        NovelAPI.SendHardwareInformation(null, null);

        if (data.update) {
            new ralviRenDialogBuilder().SetBody(Language.Current.LocalizedText("need_update")).AddButton("OK", () => {
                    Application.LoadLevel("Splash");

                    return true;
                }).Build();
            return false;
        }

        // First registrations send the hardware information a second time, here with empty
        // callbacks.
        if (data.first) {
            NovelAPI.SendHardwareInformation((DataDefault s) => {
                },
                (string e) => { });
        }

        return true;
    }
}
