/*
 * Push notification contract: Register, with completion and failure each reported through a string
 * event.
 */
using System;

namespace LanmeTia.PushNotification
{
    public interface IPushNotificationImpl
    {
        event Action<string> OnRegisterCompleted;
        event Action<string> OnRegisterFailed;

        /// <summary>
        /// Register this !!
        /// </summary>
        void Register();
    }
}
