/*
 * Every public call passes its name and its name, value pairs to Send. Send adds the user, novel
 * and version pairs, builds the URL and starts Request as a coroutine on the event dispatcher.
 * Request waits for the download and hands the deserialized answer or the error text to the
 * callbacks. Init must run before the first call, since every URL reads the values it stores.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using LanmeTia.Json;
using Newtonsoft.Json;
using UnityEngine;

namespace LanmeTia.Networking
{
	/// <summary>
	/// Client of the game's server. Each call is a request to the base url and the call's name, with
	/// the user, novel and version set by Init and the call's own values in the query; the JSON
	/// answer goes to onSuccess, the error text of a failed request to onError. Either may be null.
	/// </summary>
	public static class NovelAPI
	{
		/// <summary>
		/// Shared by every request; set only by Init.
		/// </summary>
		static string baseUrl, userId, novelId, version;

		/// <summary>
		/// The last answer of SendStart.
		/// </summary>
		public static DataStart CachedDataStart { get; private set; }

		public static void Init(string baseUrl, string userId, string novelId, string version)
		{
			NovelAPI.baseUrl = baseUrl;
			NovelAPI.userId = userId;
			NovelAPI.novelId = novelId;
			NovelAPI.version = version;
		}

		public static void SendRegister(string language, Action<DataRegister> onSuccess, Action<string> onError)
		{
			Send("register", onSuccess, onError, "language", language);
		}

		public static void SendStart(string key, Action<DataStart> onSuccess, Action<string> onError)
		{
			// The answer is cached before onSuccess runs; a failed request leaves the previous
			// cached answer in place.
			Send<DataStart>("start", s => { CachedDataStart = s; onSuccess.Call(s); }, onError, "key", key);
		}

		public static void SendResume(Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("resume", onSuccess, onError);
		}

		public static void SendNotificationID(string notificationId, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("notification_id", onSuccess, onError, "notification_id", notificationId);
		}

		public static void SendHardwareInformation(Action<DataDefault> onSuccess, Action<string> onError)
		{
			// The platform enum goes into the query by its name.
			Send("hardware", onSuccess, onError, "platform", Application.platform, "device", SystemInfo.deviceUniqueIdentifier);
		}

		public static void SendPushEnable(bool enable, Action<DataDefault> onSuccess, Action<string> onError)
		{
			// A bool is written as "True" or "False".
			Send("push_enable", onSuccess, onError, "enable", enable);
		}

		public static void SendRead(string scenarioId, int wordId, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("read", onSuccess, onError, "scenario_id", scenarioId, "word_id", wordId);
		}

		public static void GetComment(string scriptId, bool random, Action<DataComment> onSuccess, Action<string> onError)
		{
			Send("comment", onSuccess, onError, "scenario_id", scriptId, "random", random);
		}

		public static void SendComment(string scenarioId, int wordId, string body, string style, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("send_comment", onSuccess, onError, "scenario_id", scenarioId, "word_id", wordId, "body", body, "style", style);
		}

		public static void MuteComment(int commentId, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("mute_comment", onSuccess, onError, "comment_id", commentId);
		}

		public static void SendContact(string email, string body, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("contact", onSuccess, onError, "email", email, "body", body);
		}

		public static void SendCheckGallery(Action<DataSpecial> onSuccess, Action<string> onError)
		{
			Send("special", onSuccess, onError);
		}

		public static void SendPurchaseList(Action<DataPurchase> onSuccess, Action<string> onError)
		{
			Send("purchase_list", onSuccess, onError);
		}

		public static void SendPurchase(string productId, int quantity, string token, string signature, Action<DataDefault> onSuccess, Action<string> onError)
		{
			Send("purchase", onSuccess, onError, "product_id", productId, "quantity", quantity, "token", token, "signature", signature);
		}

		// values are name, value pairs.
		static void Send<T>(string call, Action<T> onSuccess, Action<string> onError, params object[] values)
		{
			// The three fixed pairs come first, then the call's own; values must hold an even
			// count, since each name at i reads its value at i + 1.
			var query = new object[] { "user_id", userId, "novel_id", novelId, "version", version }.Concat(values).ToArray();
			string url = baseUrl + call;
			// For Send("read", …, "scenario_id", "s1", "word_id", 5) the URL is baseUrl +
			// "read?user_id=U&novel_id=N&version=V&scenario_id=s1&word_id=5"; only values are
			// escaped, and the call name is appended straight after baseUrl.
			for (int i = 0; i < query.Length; i += 2)
				url += (i == 0 ? "?" : "&") + query[i] + "=" + Uri.EscapeDataString(Convert.ToString(query[i + 1], CultureInfo.InvariantCulture));
			// A static class has no component to run coroutines, so the dispatcher runs it; like
			// any StartCoroutine call, this must happen on the main thread.
			LanmeTiaEventDispatcher.Instance.StartCoroutine(Request(url, onSuccess, onError));
		}

		static IEnumerator Request<T>(string url, Action<T> onSuccess, Action<string> onError)
		{
			var www = new WWW(url);
			// Resumes once the download has finished, with or without an error.
			yield return www;
			// Any non-empty error text counts as failure, and the body is not parsed.
			if (!string.IsNullOrEmpty(www.error))
				onError.Call(www.error);
			else
				onSuccess.Call(JsonConvert.DeserializeObject<T>(www.text));
		}
	}
}
