/*
 * Drives the game's server calls against the host's API and checks both what the game does and
 * what the host received. Each test starts a new save run, points the API base URL at the host's
 * /api/ path and creates the API object. Calls report through success and error callbacks, and
 * AssetTests.RunUntil runs frames until one of them fires. Assertions then read the host's
 * recorded requests, users and lists, the saved items, the cached start data and the dialog shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanmeTia.Billing;
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using Player;
using Server;
using UnityEngine;
using Xunit;

public class ApiTests : HostedTest
{
	readonly Api api;

	public ApiTests()
	{
		SaveTests.NewRun<SaveManager>();
		api = host.Api;
		NovelConstants.Instance.APIBaseUrl = root + "/api/";
		new GameObject("API").AddComponent<APIInitForTest>();
	}

	// Makes one call and runs frames until its answer arrives; an error answer fails the test.
	static T Answer<T>(Action<Action<T>, Action<string>> call) where T : class
	{
		// The answer is tested against null, which the class constraint allows; a call whose
		// callbacks never fire fails through RunUntil's ten-second limit rather than hanging.
		T answer = null;
		string error = null;
		call(s => answer = s, e => error = e);
		AssetTests.RunUntil(() => answer != null || error != null);
		Assert.Null(error);
		return answer;
	}

	// Runs frames until a dialog shows (its body is filled a frame after it appears), and gives
	// its body.
	internal static string DialogBody()
	{
		AssetTests.RunUntil(() => Commands.Find("Body") != null);
		PlayerLoop.Frame();
		return UiTests.TextOf("Body");
	}

	[Fact]
	public void RegisterOnAFirstRunSendsTheHardwareAndLaterLetsAnOfflineStartThrough()
	{
		bool finished = false;
		RegisterAPICaller.Call(() => finished = true);
		// The finish callback alone is not enough: the wait also needs two requests whose call is
		// hardware to have reached the host.
		AssetTests.RunUntil(() => finished && api.Requests.Count(r => r["call"] == "hardware") == 2);
		Assert.Contains(SaveManager.Instance.User_ID, api.Users);
		Assert.Contains("registered", SaveManager.Instance.nonConsumableItems);

		int requests = api.Requests.Count;
		finished = false;
		// With no network, the second call must finish at once, before any frame runs, and must
		// send nothing to the host.
		Application.internetReachability = NetworkReachability.NotReachable;
		RegisterAPICaller.Call(() => finished = true);
		Assert.True(finished);
		Assert.Equal(requests, api.Requests.Count);
	}

	[Fact]
	public void RegisterStopsWithADialogAtARequiredUpdateAndAtANetworkError()
	{
		Scenes.UiRoot();
		// With the host demanding version 99.0, registering stops at the need_update dialog, and
		// pressing OK loads the Splash level after one frame.
		api.RequiredVersion = "99.0";
		bool finished = false;
		RegisterAPICaller.Call(() => finished = true);
		Assert.Equal(Language.Current.LocalizedText("need_update"), DialogBody());
		Commands.Click(UiTests.ButtonLabelled("OK"));
		PlayerLoop.Frame();
		Assert.Equal("Splash", Application.loadedLevelName);

		Scenes.UiRoot();
		// With the host stopped, the network error dialog shows instead, the finish callback never
		// fires and nothing marks the run as registered.
		host.Stop();
		RegisterAPICaller.Call(() => finished = true);
		Assert.Equal(Language.Current.LocalizedText("dialog_networkerror_body"), DialogBody());
		Assert.False(finished);
		Assert.DoesNotContain("registered", SaveManager.Instance.nonConsumableItems);
	}

	[Fact]
	public void StartGivesUpdateProgressLimitAndNewsAndCachesThem()
	{
		Scenes.UiRoot();
		api.RequiredVersion = "2.0";
		api.ProgressLimit = 3;
		api.News.Add(new { published = 1500000000L, name = "Hello", message = "First news", link = "", icon_link = "" });

		new GameObject("StartAPI").AddComponent<StartAPI>();

		// A required version of 2.0 also raises the update dialog here; its body is checked as a
		// literal string, not through a localized key.
		Assert.Equal("お手数ですが、ストアからアップデートをお願いします！", DialogBody());
		// The same start answer is kept in NovelAPI.CachedDataStart, which is read here without
		// another call.
		var start = NovelAPI.CachedDataStart;
		Assert.True(start.update);
		Assert.Equal(3, start.progress_limit);
		Assert.Equal(("Hello", "First news", 1500000000L), (start.news.Single().name, start.news.Single().message, start.news.Single().published));
	}

	[Fact]
	public void PostedCommentComesBackForItsScriptUntilMuted()
	{
		Answer<DataDefault>((ok, ng) => NovelAPI.SendComment("common01", 12, "Nice!", "3,1,2", ok, ng));

		// The comment comes back with the word id, body and style it was posted with, while
		// another script's list stays empty.
		var comment = Answer<DataComment>((ok, ng) => NovelAPI.GetComment("common01", true, ok, ng)).comment.Single();
		Assert.Equal((12, "Nice!", "3,1,2"), (comment.word_id, comment.body, comment.style));
		Assert.Empty(Answer<DataComment>((ok, ng) => NovelAPI.GetComment("common02", true, ok, ng)).comment);

		// Muting by the returned comment_id removes the comment from its script's list.
		Answer<DataDefault>((ok, ng) => NovelAPI.MuteComment(comment.comment_id, ok, ng));
		Assert.Empty(Answer<DataComment>((ok, ng) => NovelAPI.GetComment("common01", true, ok, ng)).comment);
	}

	[Fact]
	public void PurchaseListGivesTheItemsAndTheStoreAnswersUnpaid()
	{
		api.Items.Add(new { product_id = "passport0", item_type = "persistent", discount = 33, status = true });

		var item = Answer<DataPurchase>((ok, ng) => NovelAPI.SendPurchaseList(ok, ng)).items.Single();
		Assert.Equal(("passport0", "persistent", 33, true), (item.product_id, item.item_type, item.discount, item.status));

		var catalog = new Catalog();
		catalog.Items.Add(new Catalog.Item(item.product_id, BillingType.PERSISTENT));
		var billing = LanmeTiaBilling.Instance;
		billing.Init(catalog);
		Result result = null;
		// The result is read with no frame run, so RequestPurchase must answer through its
		// callback before it returns; the purchase fails and no passport item is saved.
		billing.RequestPurchase(billing.AvailableItems.Single(), r => result = r);
		Assert.False(result.IsSuccess);
		Assert.DoesNotContain(SaveManager.Instance.nonConsumableItems, i => i.StartsWith("passport"));

		var restored = new List<Result>();
		// Restore reports nothing, so no earlier purchase is restored either.
		billing.Restore(restored.Add);
		Assert.Empty(restored);
	}

	[Fact]
	public void AlarmSchedulesOneNotificationAndUnRegisterCancelsThem()
	{
		Alarm.Instance.Register(DateTime.Now.AddMinutes(2), "IMH", "Wake up!", string.Empty, "KOT_PUSH_12.wav");

		var notification = AndroidNotificationManager.Instance.Scheduled.Single();
		Assert.Equal(("IMH", "Wake up!", "KOT_PUSH_12"), (notification.Title, notification.Text, notification.SoundName));
		// Two minutes ahead is 120 seconds; the range down to 118 leaves room for time passing
		// before the delay is computed.
		Assert.InRange(notification.DelaySeconds, 118, 120);

		Alarm.Instance.UnRegister();
		Assert.Empty(AndroidNotificationManager.Instance.Scheduled);
	}

	[Fact]
	public void ContactReadPushEnableAndGalleryCheckReachTheServer()
	{
		api.Specials.Add(new { name = "Opening", link = "http://127.0.0.1/opening", icon = "http://127.0.0.1/opening.png" });

		Answer<DataDefault>((ok, ng) => NovelAPI.SendContact("reader@example.com", "Hello", ok, ng));
		Answer<DataDefault>((ok, ng) => NovelAPI.SendRead("common01", 0, ok, ng));
		Answer<DataDefault>((ok, ng) => NovelAPI.SendPushEnable(false, ok, ng));
		var special = Answer<DataSpecial>((ok, ng) => NovelAPI.SendCheckGallery(ok, ng)).special.Single();

		Assert.Equal(("Opening", "http://127.0.0.1/opening", "http://127.0.0.1/opening.png"), (special.name, special.link, special.icon));
		// ToDictionary throws on a repeated call name, so each of these calls must have reached
		// the host just once.
		var calls = api.Requests.ToDictionary(r => r["call"]);
		Assert.Equal(("reader@example.com", "Hello"), (calls["contact"]["email"], calls["contact"]["body"]));
		Assert.Equal(("common01", "0"), (calls["read"]["scenario_id"], calls["read"]["word_id"]));
		// The bool is sent in its .NET string form, so false arrives as False.
		Assert.Equal("False", calls["push_enable"]["enable"]);
		Assert.Equal(SaveManager.Instance.User_ID, calls["special"]["user_id"]);
	}
}
