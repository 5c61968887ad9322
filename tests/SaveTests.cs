/*
 * Tests SaveManager, ConfigCenter, Language and the ES2 sprite type against a fresh temporary
 * folder set as Application.persistentDataPath. NewRun clears a singleton's private static
 * _instance by reflection so the next Instance reads the files again, standing in for a restart of
 * the app. The constructor points the data path at the folder before resetting SaveManager and
 * ConfigCenter, so both start from an empty folder, and Dispose deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NovelData;
using NovelData.SaveStructure;
using UnityEngine;
using Xunit;

public class SaveTests : IDisposable
{
	/// <summary>
	/// A new GUID per instance, and xUnit creates an instance per test, so no two tests share a
	/// folder.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "savetests-" + Guid.NewGuid().ToString("N"));

	public SaveTests()
	{
		Directory.CreateDirectory(folder);
		Application.persistentDataPath = folder;
		NewRun<SaveManager>();
		NewRun<ConfigCenter>();
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}

	// A new run of the app: the singleton is dropped, so the next Instance reads the files again.
	internal static T NewRun<T>()
	{
		// The type must have a non-public static field named _instance; if it does not, GetField
		// returns null and this line throws.
		typeof(T).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return (T)typeof(T).GetProperty("Instance").GetValue(null);
	}

	static Language NewLanguage()
	{
		// The true argument lets Activator call the non-public constructor.
		return (Language)Activator.CreateInstance(typeof(Language), true);
	}

	class Observer : IConfigObserver
	{
		public List<string> told = new List<string>();
		public void OnFloatValueChange(string field, float value) { told.Add(field + "=" + value); }
		public void OnBoolValueChange(string field, bool value) { told.Add(field + "=" + value); }
		public void OnStringValueChange(string field, string value) { told.Add(field + "=" + value); }
	}

	[Fact]
	public void SaveSlotsAutoSaveAndGeneralDataLastAcrossRuns()
	{
		var saves = SaveManager.Instance;
		saves.GlobalVarTableGenerator = () => new byte[] { 1, 2, 3 };
		saves.SaveIndividualData(3, "body3", new IndividualSaveInformation("Kotori", "Hello", new Texture2D(4, 2)));
		saves.AutoSave("auto");
		saves.OnBoughtNonConsumable("registered");

		var info = saves.IndividualSaveInformation(3);
		// BodyText is the speaker and the text joined by CRLF.
		Assert.Equal("Kotori\r\nHello", info.BodyText);
		Assert.True((DateTime.Now - info.savedDate).TotalMinutes < 1);
		Assert.Equal(4, info.screenShot.width);
		Assert.Equal("body3", saves.LoadData(3));
		Assert.Equal("auto", saves.LoadData(SaveManager.AutoSaveLoadNumber));
		Assert.Null(saves.IndividualSaveInformation(4));

		var next = NewRun<SaveManager>();
		Assert.Equal(saves.User_ID, next.User_ID);
		Assert.True(next.LoadFileExist);
		// Slot 3 is reported as newest even though the autosave was written after it.
		Assert.Equal(3, next.NewestSaveNumber);
		Assert.Equal(new byte[] { 1, 2, 3 }, next.GlobalVarTable);
		Assert.Equal(new List<string> { "registered" }, next.nonConsumableItems);
	}

	[Fact]
	public void NoInfoSaveReplacesTheSlotBodyAndKeepsAddedData()
	{
		var saves = SaveManager.Instance;
		// The hook writes selectedroute = 2 into every slot saved through SaveIndividualData.
		saves.OnIndividualSave = n => saves.AddDataToIndividual(n, w => w.Write<int>(2, "selectedroute"));
		saves.SaveIndividualData(1, "old", new IndividualSaveInformation(null, "m", new Texture2D(2, 2)));
		// NoInfoSave replaces only the body; the data added by the hook stays, as the next asserts
		// show.
		saves.NoInfoSave("new", 1);

		int route = 0;
		saves.GetAdditionalDataInIndividual(1, r => route = r.Read<int>("selectedroute"));
		Assert.Equal(2, route);
		Assert.Equal("new", saves.LoadData(1));
	}

	[Fact]
	public void ReadLogMergesNeighbouringRanges()
	{
		var saves = SaveManager.Instance;
		for (int w = 9; w <= 12; w++) saves.ReadDone("s", w);
		for (int w = 3; w <= 7; w++) saves.ReadDone("s", w);
		// Word 8 joins 3-7 and 9-12 into one range, 3-12, ten words.
		saves.ReadDone("s", 8);
		saves.ReadDone("t", 1);
		for (int w = 20; w <= 22; w++) saves.ReadDone("ep", w);
		for (int w = 9; w <= 11; w++) saves.ReadDone("ep", w);
		// 5-9 overlaps 9-11, giving 5-11; with 20-22 that is 7 + 3 = 10 words for ep.
		for (int w = 5; w <= 9; w++) saves.ReadDone("ep", w);
		saves.SaveGeneralData();

		Assert.True(saves.IsRead("s", 8));
		Assert.False(saves.IsRead("s", 13));
		Assert.Equal(10, saves.ReadCount(id => id == "s"));
		Assert.Equal(10, saves.ReadCount(id => id == "ep"));
		// Each range is stored as id@first@last under the readlog tag of the general file, in the
		// order shown.
		Assert.Equal(new[] { "s@3@12", "t@1@1", "ep@20@22", "ep@5@11" }, ES2.Load<string[]>("General.dat?encrypt=true&password=TEST&tag=readlog"));
	}

	[Fact]
	public void ConfigTellsObserversAndLastsAcrossRuns()
	{
		var observer = new Observer();
		ConfigCenter.Instance.AddObserver(observer);
		ConfigCenter.Instance.SetFloatField(ConfigCenter.BGMVolume, 0.25f);
		ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Mika");
		ConfigCenter.Instance.SaveSettings();
		// The observer is removed before CommentEnable changes, so it hears only the two earlier
		// changes.
		ConfigCenter.Instance.RemoveObserver(observer);
		ConfigCenter.Instance.SetBoolField(ConfigCenter.CommentEnable, false);
		Assert.Equal(new[] { ConfigCenter.BGMVolume + "=0.25", ConfigCenter.UserName + "=Mika" }, observer.told);

		var next = NewRun<ConfigCenter>();
		Assert.Equal(0.25f, next.GetFloatField(ConfigCenter.BGMVolume));
		Assert.Equal("Mika", next.GetStringField(ConfigCenter.UserName));
		// CommentEnable was changed after SaveSettings, so the new run still has true.
		Assert.True(next.GetBoolField(ConfigCenter.CommentEnable));

		// The settings panels put the name and language back after a reset.
		next.ResetSettings();
		// The reset puts the volume back to 1 and empties the name.
		Assert.Equal(1f, next.GetFloatField(ConfigCenter.BGMVolume));
		Assert.Equal(string.Empty, next.GetStringField(ConfigCenter.UserName));
	}

	[Fact]
	public void LanguageTranslatesAndKeepsTheChosenLanguage()
	{
		Application.systemLanguage = SystemLanguage.Japanese;
		var first = NewLanguage();
		// With no stored choice, the Japanese system language gives jp, which is also written to
		// PlayerPrefs.
		Assert.Equal("jp", first.Key);
		Assert.Equal("jp", PlayerPrefs.GetString("language"));
		Assert.Equal("キャンセル", first.LocalizedText("Cancel"));
		// A key with no translation comes back unchanged.
		Assert.Equal("no_such_key", first.LocalizedText("no_such_key"));
		Assert.Equal("07:30 にアラームをセットしますか？", first.LocalizedText("alarm_set", "07:30"));

		Application.systemLanguage = SystemLanguage.English;
		// The stored jp wins over the English system language.
		Assert.Equal("jp", NewLanguage().Key);

		PlayerPrefs.SetString("language", "fr");
		Assert.Equal("Cancel", NewLanguage().LocalizedText("Cancel"));
	}

	[Fact]
	public void SpriteRoundTripsThroughTheRegisteredTypes()
	{
		ES2Init.Init();
		Assert.IsType<ES2_Sprite>(ES2TypeManager.types[typeof(Sprite)]);

		var texture = new Texture2D(8, 4);
		// 32 is 8 × 4 pixels; only pixel 1 is red and the rest keep the default Color.
		var colors = new Color[32];
		colors[1] = Color.red;
		texture.SetPixels(colors);
		// The pivot and the 4 pixels per unit are included so that the rect and bounds comparisons
		// cover them.
		var sprite = Sprite.Create(texture, new Rect(0, 0, 8, 4), new Vector2(0.25f, 0.5f), 4f);
		sprite.name = "face";
		ES2.Save(sprite, "sprites.dat?tag=face");
		var back = ES2.Load<Sprite>("sprites.dat?tag=face");

		Assert.Equal("face", back.name);
		Assert.Equal(sprite.rect, back.rect);
		Assert.Equal(sprite.bounds, back.bounds);
		Assert.Equal(8, back.texture.width);
		Assert.Equal(new Color32(255, 0, 0, 255), back.texture.GetPixels32()[1]);
	}
}
