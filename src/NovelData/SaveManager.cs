/*
 * Keeps one lazily created instance that owns the per-device general save data (lives, daily and
 * additional play time, bonus time, read log, unlocked contents, purchases and the list of used
 * slots) and rewrites it to GeneralSaveFileName through SaveGeneralData. Numbered slot files and
 * the auto-save file are written and read through ES2, with the encryption options added to the
 * file name string. OnIndividualSave and OnIndividualLoad let other code react to each slot
 * access. The read log stores inclusive word ID ranges per scenario, and ReadDone and IsRead share
 * one cached range (currentReadingCache) and the start of the next range (nextReadInfoStart), so
 * each call can move the cache.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using NovelData.SaveStructure;

namespace NovelData
{
    public class SaveManager
    {
        private static SaveManager _instance = null;

        /// <summary>
        /// Each file name builder here adds the ES2 encrypt and password options only when this
        /// value is non-empty.
        /// </summary>
        private static readonly string SavePassword = "TEST";

		//日付が変わったかどうかの判定を行うテキスト部分
		public static TimeSpan DailyTime = new TimeSpan(0, 15, 0);

		public static int SaveSlotNumber = 10;

        //めんどくさそうだから管理クラス集中化
        public static readonly string GeneralSaveFileName = "General.dat";
        public static readonly string AutoSaveFileName = "AutoSave.dat";
        /// <summary>
        /// Starts as a no-op lambda so the save methods can invoke it without a null check;
        /// assigning null would make those calls throw.
        /// </summary>
        public Action<int> OnIndividualSave = saveFileName => { };
		//saveFileNameにはAutoSaveLoadNumberが渡されてくることがあります

        public Action<int> OnIndividualLoad = loadFileName => { };
		//loadFileNameにはAutoSaveLoadNumberが渡されてくることがあります

        private static readonly int NextReadInfoStartDefault = int.MinValue;

        private static readonly string Tag_DataBody = "databody";
        private static readonly string Tag_Speaker = "speaker";
        private static readonly string Tag_Message = "message";
        private static readonly string Tag_SaveTime = "savetime";
        
        /// <summary>
        /// The value -1 selects AutoSaveFileName instead of a SaveNNN.dat name in
        /// IsIndividualDataExist, AddDataToIndividual, GetAdditionalDataInIndividual and LoadData.
        /// </summary>
        public static readonly int AutoSaveLoadNumber = -1;

        /// <summary>
        /// When set, SaveGeneralData calls it on every write to refresh globalVarTable; while null,
        /// the table already held stays as it is.
        /// </summary>
        private Func<byte[]> globalVarTableGenerator = null;
        /// <summary>
        /// Start word ID of the nearest later range in the cached scenario, set by
        /// MakeReadLogCache; it holds int.MinValue when no later range was found.
        /// </summary>
        private int nextReadInfoStart = NextReadInfoStartDefault;

        /// <summary>
        /// This is the same object as an entry of readLog, so when ReadDone changes its endWordID
        /// the stored log changes with it.
        /// </summary>
        private ReadInfo currentReadingCache = null;

        private GeneralSaveData generalSaveData = null;

		//#################################################################

        public static SaveManager Instance
        {
            // The first access runs the constructor, which loads or creates the general save file,
            // so that access does file I/O.
            get
            {
                if (_instance == null)
                {
                    _instance = new SaveManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Zero-pads to three digits, e.g. 7 gives Save007.dat, 1234 gives Save1234.dat and -1
        /// gives Save-001.dat.
        /// </summary>
        public static string IndividualSaveFileName(int number)
        {
            return "Save" + number.ToString("D3") + ".dat";
        }

        /// <summary>
        /// Uses the same numbering as IndividualSaveFileName, e.g. 7 gives SaveSS007.png.
        /// </summary>
        public static string IndividualSaveScreenShotFileName(int number)
        {
            return "SaveSS" + number.ToString("D3") + ".png";
        }

        /// <summary>
        /// Loads the general file when it exists; otherwise starts from InitialData and writes it
        /// at once, so later runs take the load branch.
        /// </summary>
        private SaveManager()
        {
            if (ES2.Exists(GeneralSaveFileName))
            {
                generalSaveData = GeneralSaveData.LoadFromFile(GeneralSaveFileName, SavePassword);
            }
            else
            {
                generalSaveData = GeneralSaveData.InitialData;
                Debug.Log("Initial GeneralSaveData Created!");
                SaveGeneralData();
            }
        }

        //general関係
        public string User_ID { get { return generalSaveData.userID; } }
        public int SinceID
        {
            get { return generalSaveData.sinceID; }
            // Each assignment rewrites the whole general save file.
            set
            {
                generalSaveData.sinceID = value;
                SaveGeneralData();
            }
        }

        public int CurrentLife
        {
            get { return generalSaveData.currentLife; }
        }
        public int TodaysLifeConsumption
        {
            get { return generalSaveData.todaysLifeConsumption; }
        }

        public TimeSpan DailyLeftTime { get { return generalSaveData.dailyTimeLeft; } }
        public TimeSpan AdditionalLeftTime
        {
            get { return generalSaveData.additionalTimeLeft; }
        }

        public DateTime LastDailyBonusGain
        {
            get { return generalSaveData.lastDailyBonusGain; }
        }

        public TimeSpan TimeUntilNextDailyBonus
        {
            get
            {
                // Zero once the calendar date has moved past the day of the last bonus, otherwise
                // the time left until the midnight after that day; e.g. a bonus taken at 22:00 and
                // read at 23:30 the same day gives 00:30:00.
                return 
                    ((DateTime.Now.Date - generalSaveData.lastDailyBonusGain.Date).Days > 0) ? 
                        (TimeSpan.Zero) :
                        generalSaveData.lastDailyBonusGain.Date.AddDays(1) - DateTime.Now;
            }
        }

        public Dictionary<string, List<string>> UnlockedContents
        {
            // Returns the live dictionary, so changes made through it reach the file only on the
            // next SaveGeneralData.
            get { return generalSaveData.unlockedContents; }
        }

        public int NewestSaveNumber { get { return generalSaveData.newestSaveNumber; } }
        /// <summary>
        /// Counts only the numbers registered by SaveIndividualData; AutoSave and NoInfoSave do not
        /// add to that list.
        /// </summary>
        public bool LoadFileExist { get { return generalSaveData.individualSaveFiles.Count != 0; } }

        public byte[] GlobalVarTable
        {
            // May be null: LoadFromFile fills it only when its tag exists, and InitialData leaves
            // it unset.
            get { return generalSaveData.globalVarTable; }
        }

        public Func<byte[]> GlobalVarTableGenerator
        {
            set { globalVarTableGenerator = value; }
        }


        public List<string> nonConsumableItems { get { return generalSaveData.nonConsumableBoughtItems; } }
        public void OnBoughtNonConsumable(string item)
        {
            // Adds without a duplicate check, so recording the same item twice stores it twice.
            generalSaveData.nonConsumableBoughtItems.Add(item);
            SaveGeneralData();
        }

        //残基操作
        public void GainLife(int amount)
        {
            generalSaveData.currentLife += amount;
            SaveGeneralData();
        }
        public bool ConsumptLife(int amount)
        {
            // Deducts only when enough lives remain; e.g. with 3 lives, amount 5 returns false and
            // changes nothing, while amount 2 leaves 1 life and adds 2 to today's consumption.
            if( generalSaveData.currentLife >= amount )
            {
                generalSaveData.currentLife -= amount;
                generalSaveData.todaysLifeConsumption += amount;
                SaveGeneralData();
                return true;
            }
            else
            {
                return false;
            }
        }
        public void ResetTodaysLifeConsumption()
        {
            generalSaveData.todaysLifeConsumption = 0;
            SaveGeneralData();
        }

        //時間操作
        /// <summary>
        /// 24時間経った後に通常時間を追加します。
        /// </summary>
        /// <param name="onError">まだ24時間立っていないときのコールバック</param>
        public void ResetDailyTime(Action onError)
        {
            // The check compares the stored bonus time with the current moment, not with a 24-hour
            // window; when onError is null the refill happens even if that time lies ahead.
            if (generalSaveData.lastDailyBonusGain > DateTime.Now && onError != null)
            {
                onError();
            }
            else
            {
                generalSaveData.dailyTimeLeft = DailyTime;
                generalSaveData.lastDailyBonusGain = DateTime.Now;
                SaveGeneralData();
            }
        }

        /// <summary>
        /// タイマーの残り時間に加算します。
        /// </summary>
        /// <param name="timeSpan"></param>
        public void GainTime(TimeSpan timeSpan)
        {
            generalSaveData.additionalTimeLeft += timeSpan;
            SaveGeneralData();
        }

        public void GainDailyBonusInLife(int amount)
        {
            // The bonus time is set before GainLife so the single SaveGeneralData inside GainLife
            // writes both changes.
            generalSaveData.lastDailyBonusGain = DateTime.Now;
            GainLife(amount);
        }

        public void GainDailyBonusInTime(TimeSpan timeSpan)
        {
            // The bonus time is set before GainTime so its SaveGeneralData writes both changes.
            generalSaveData.lastDailyBonusGain = DateTime.Now;
            GainTime(timeSpan);
        }

        public void ConsumptDailyTime(TimeSpan timeSpan)
        {
            // A zero span clears the whole remainder; any other span is subtracted with no floor,
            // e.g. 5 minutes left minus 8 gives -3 minutes.
            if (timeSpan == TimeSpan.Zero)
            {
                generalSaveData.dailyTimeLeft = TimeSpan.Zero;
            }
            else
            {
                generalSaveData.dailyTimeLeft -= timeSpan;
            }
            SaveGeneralData();
        }

        public void ConsumptAdditionalTime(TimeSpan timeSpan)
        {
            // Same rule as ConsumptDailyTime: zero clears the additional time, any other span is
            // subtracted as is.
            if (timeSpan == TimeSpan.Zero)
            {
                generalSaveData.additionalTimeLeft = TimeSpan.Zero;
            }
            else
            {
                generalSaveData.additionalTimeLeft -= timeSpan;
            }
            SaveGeneralData();
        }

        //logを見て選択肢を全部選んだかどうかを判別。
        public void ReadDone(string scenarioID, int wordID)
        {
            // With no cache, it first looks for a range already holding wordID; if there is none,
            // TryMergeReadInfo adds or joins a one-word range and the cache is rebuilt to point at
            // the range that now holds it.
            if (currentReadingCache == null)
            {
                MakeReadLogCache(scenarioID, wordID);
                if (currentReadingCache == null)
                {
                    TryMergeReadInfo(scenarioID, wordID);
                    MakeReadLogCache(scenarioID, wordID);
                }
            }
            else
            {
                if (currentReadingCache.scenarioID != scenarioID)
                {
                    // A different scenario drops the cache and retries, which lands in the
                    // no-cache branch.
                    DeleteReadLogCache();
                    ReadDone(scenarioID, wordID);
                }
                else if (currentReadingCache.ContainsWordID(wordID))
                {
                    return;
                }
                else if (currentReadingCache.endWordID != wordID - 1)
                {
                    // The word does not directly follow the cached range, so the cache cannot just
                    // grow; the retry goes through the no-cache path, which can merge neighbours.
                    DeleteReadLogCache();
                    ReadDone(scenarioID, wordID);
                }
                else if (nextReadInfoStart == wordID + 1)
                {
                    // Reading wordID closes a one-word gap before the next stored range, e.g.
                    // cache 1-5, next range 7-9 and wordID 6 give a cache of 1-9, and the 7-9
                    // entry is removed from readLog.
                    Debug.Log(nextReadInfoStart);
                    ReadInfo nextReadInfo = generalSaveData.readLog
                        .Where(log => log.scenarioID == scenarioID)
                        .First(log => log.startWordID == nextReadInfoStart);
                    currentReadingCache.endWordID = nextReadInfo.endWordID;
                    generalSaveData.readLog.Remove(nextReadInfo);
                }
                else
                {
                    // Grows the range by one word, e.g. cache 1-5 and wordID 6 with no range
                    // starting at 7 give 1-6.
                    currentReadingCache.endWordID = wordID;
                }
            }
        }

        public int ReadCount()
        {
            // Counts words as inclusive range lengths, e.g. ranges 1-5 and 10-10 give 5 + 1 = 6.
            return generalSaveData.readLog.Sum(r => r.endWordID - r.startWordID + 1);
        }

        public int ReadCount(Func<string, bool> scenarioIdSelector)
        {
            // Same count, limited to ranges whose scenario ID passes the selector.
            return generalSaveData.readLog
                .Where(r => scenarioIdSelector(r.scenarioID))
                .Select(r => r.endWordID - r.startWordID + 1)
                .Sum();
        }

        public bool IsRead(string scenarioID, int wordID)
        {
            // Rebuilding the cache gives the answer, because MakeReadLogCache leaves
            // currentReadingCache null when no range holds wordID. A miss on a cache of the same
            // scenario clears it and recurses once, which ends in this branch. The cache left
            // behind is the one ReadDone then uses.
            if (currentReadingCache == null || currentReadingCache.scenarioID != scenarioID)
            {
                MakeReadLogCache(scenarioID, wordID);
                return currentReadingCache != null;
            }
            else if (currentReadingCache.ContainsWordID(wordID))
            {
                return true;
            }
            else
            {
                DeleteReadLogCache();
                return IsRead(scenarioID, wordID);
            }
        }

        public bool IsContentUnlocked(string contentTag, string contentName)
        {
            List<string> thisContentUnlockLog;
            // An unknown tag leaves the out list null, which counts as locked.
            generalSaveData.unlockedContents.TryGetValue(contentTag, out thisContentUnlockLog);

            if (thisContentUnlockLog == null)
            {
                return false;
            }
            return thisContentUnlockLog.Contains(contentName);
        }

        public void UnlockContent(string contentTag, string contentName)
        {
            List<string> thisContentUnlockLog;
            // Ignores duplicates within a tag and does not call SaveGeneralData, so the change
            // reaches the file only with a later general save.
            generalSaveData.unlockedContents.TryGetValue(contentTag, out thisContentUnlockLog);

            if (thisContentUnlockLog == null)
            {
                generalSaveData.unlockedContents.Add(contentTag, new List<string>() { contentName });
            }
            else
            {
                if (!thisContentUnlockLog.Contains(contentName))
                {
                    thisContentUnlockLog.Add(contentName);
                }
            }
        }

        public bool IsIndividualDataExist(int number)
        {
            // These checks use the plain file name without the password suffix.
            if (number == AutoSaveLoadNumber)
            {
                return ES2.Exists(AutoSaveFileName);
            }
            else
            {
                return ES2.Exists(IndividualSaveFileName(number));
            }
        }

        /// <summary>
        /// シリアライズしたデータをファイル名number.dat、画像をnumber.pngで保存
        /// </summary>
        /// <param name="number"></param>
        /// <param name="dataBody">シリアライズしたJSONデータ</param>
        /// <param name="individualInfo">スロットロード時に表示する情報</param>
        public void SaveIndividualData(int number, string dataBody, IndividualSaveInformation individualInfo)
        {
            // The password option is part of the name string given to ES2, so every reader of this
            // file builds the same suffix.
            string fileName = IndividualSaveFileName(number) +
                (string.IsNullOrEmpty(SavePassword) ? 
                    string.Empty :
                    "?encrypt=true&password=" + SavePassword) ;


            using(ES2Writer writer = ES2Writer.Create(fileName))
            {
                writer.Write(dataBody, Tag_DataBody);
                writer.Write(individualInfo.speaker ?? string.Empty, Tag_Speaker);
                writer.Write(individualInfo.message ?? string.Empty, Tag_Message);
                // Stored with DateTime.ToBinary; IndividualSaveInformation reads it back with
                // DateTime.FromBinary.
                writer.Write(DateTime.Now.ToBinary(), Tag_SaveTime);

                writer.Save();
            }
            // Fired after the data file is saved but before the screenshot and the general data
            // are written.
            OnIndividualSave(number);

            // The screenshot is saved under its own name without the password suffix, and
            // IndividualSaveInformation reads it back with ES2.LoadRaw.
            ES2.SaveImage(individualInfo.screenShot, IndividualSaveScreenShotFileName(number));

            // Each slot number is registered once, while newestSaveNumber follows the latest save
            // even when the slot was already used.
            if (!generalSaveData.individualSaveFiles.Contains(number))
            {
                generalSaveData.individualSaveFiles.Add(number);
            }
            generalSaveData.newestSaveNumber = number;
            SaveGeneralData();
        }
        /// <summary>
        /// SaveIndividualDataでのファイルセーブ時のデータ登録。
        /// </summary>
        /// <param name="number"></param>
        /// <param name="writerAction"></param>
        public void AddDataToIndividual(int number, Action<ES2Writer> writerAction)
        {
            // Builds the slot or auto-save name with the password option, then lets writerAction
            // add tagged entries before a single writer.Save.
            string fileName =
                (number == AutoSaveLoadNumber) ?
                    AutoSaveFileName :
                    IndividualSaveFileName(number);

            fileName += (string.IsNullOrEmpty(SavePassword) ?
                string.Empty :
                "?encrypt=true&password=" + SavePassword);

            using (ES2Writer writer = ES2Writer.Create(fileName))
            {
                writerAction(writer);
                writer.Save();
            }
        }
        /// <summary>
        /// 使用時は必ずAddDataToIndividualで今回のテキストのセーブが終わったと書ける必要あり。
        /// </summary>
        /// <param name="number"></param>
        /// <param name="readerAction"></param>
        public void GetAdditionalDataInIndividual(int number, Action<ES2Reader> readerAction)
        {
            // Builds the name the same way as AddDataToIndividual, so the callback can read the
            // entries written there.
            string fileName =
                (number == AutoSaveLoadNumber) ?
                    AutoSaveFileName :
                    IndividualSaveFileName(number);

            fileName += (string.IsNullOrEmpty(SavePassword) ?
                string.Empty :
                "?encrypt=true&password=" + SavePassword);

            using (ES2Reader reader = ES2Reader.Create(fileName))
            {
                readerAction(reader);
            }
        }


        /// <summary>
        /// 個別でセーブしたデータを取得する
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public IndividualSaveInformation IndividualSaveInformation(int number)
        {
            if (!IsIndividualDataExist(number))
            {
                // No slot file means no information; callers get null.
                return null;
            }

            string fileName =
                IndividualSaveFileName(number) +
                (string.IsNullOrEmpty(SavePassword) ? 
                    string.Empty :
                    "?encrypt=true&password=" + SavePassword);
            
            var defaultIndividualSaveInfo = new IndividualSaveInformation();

            using(ES2Reader reader = ES2Reader.Create(fileName))
            {
                defaultIndividualSaveInfo.speaker = reader.Read<string>(Tag_Speaker);
                defaultIndividualSaveInfo.message = reader.Read<string>(Tag_Message);
                defaultIndividualSaveInfo.savedDate = DateTime.FromBinary(reader.Read<long>(Tag_SaveTime));
            }

            byte[] shotRawData = ES2.LoadRaw(IndividualSaveScreenShotFileName(number));

            // The 2x2 size is only a starting size; LoadImage replaces it with the size of the
            // decoded PNG.
            Texture2D t = new Texture2D(2, 2, TextureFormat.RGB24, false);
            t.LoadImage(shotRawData);

            defaultIndividualSaveInfo.screenShot = t;

            return defaultIndividualSaveInfo;
        }


		public void AutoSave(string dataBody)
        {
            // The name ends in '?' or '&' so the tag option can follow directly, e.g.
            // AutoSave.dat?encrypt=true&password=<SavePassword>&tag=databody.
            string fileName =
                AutoSaveFileName + (string.IsNullOrEmpty(SavePassword)?
                                    "?" :
                                    "?encrypt=true&password=" + SavePassword + "&");

            // Only the data body is written; the auto-save gets no speaker, message, time or
            // screenshot, and it is not added to individualSaveFiles.
            ES2.Save(dataBody, fileName + "tag=" + Tag_DataBody);
            OnIndividualSave(AutoSaveLoadNumber);
            SaveGeneralData();
        }

        public void NoInfoSave(string dataBody, int number)
        {
            string fileName =
                IndividualSaveFileName(number) +
                (string.IsNullOrEmpty(SavePassword) ?
                    string.Empty :
                    "?encrypt=true&password=" + SavePassword);
        

            // Writes the data body without a tag, so LoadData's untagged branch is the one that
            // reads it back; the slot is not added to individualSaveFiles.
            ES2.Save(dataBody, fileName);

            OnIndividualSave(number);
            SaveGeneralData();
        }

        public string LoadData(int number)
        {
            string fileName;
            // Both branches end the name in '?' or '&'; removing that last character gives the
            // name with only the password option, or none.
            if (number == AutoSaveLoadNumber)
            {
                fileName =
                    AutoSaveFileName + (string.IsNullOrEmpty(SavePassword) ?
                        "?" :
                        "?encrypt=true&password=" + SavePassword + "&");
            }
            else
            {
                fileName =
                    IndividualSaveFileName(number) + (string.IsNullOrEmpty(SavePassword) ?
                        "?" :
                        "?encrypt=true&password=" + SavePassword + "&");
            }
            // Fired before the file is read, so handlers run even if the load then fails.
            OnIndividualLoad(number);


            // A file that exists but has no databody entry is read as one untagged value, the way
            // NoInfoSave writes it; otherwise the tagged entry written by SaveIndividualData and
            // AutoSave is read.
            if (ES2.Exists(fileName.Substring(0, fileName.Length - 1)) && !ES2.Exists(fileName + "tag=" + Tag_DataBody))
            {
                return ES2.Load<string>(fileName.Substring(0, fileName.Length - 1));
            }
            else
            {
                return ES2.Load<string>(fileName + "tag=" + Tag_DataBody);
            }
        }

        public void ResetReadLog()
        {
            // Clears the list in memory only; the file changes on the next SaveGeneralData.
            generalSaveData.readLog.RemoveAll(t => true);
        }

        public void SaveGeneralData()
        {
            // Refreshes the global variable table from the generator, when one is set, then
            // rewrites the whole general file.
            if (globalVarTableGenerator != null)
            {
                generalSaveData.globalVarTable = globalVarTableGenerator();
            }
            generalSaveData.SaveToFile(GeneralSaveFileName, SavePassword);
        }

        private void MakeReadLogCache(string scenarioID, int wordID)
        {
            //シナリオtag一致
            IEnumerable<ReadInfo> whereScenario = generalSaveData.readLog.Where(log => log.scenarioID == scenarioID);
            // whereScenario is a deferred query, so this lookup and the next both scan readLog
            // again.
            currentReadingCache = whereScenario.FirstOrDefault(log => log.ContainsWordID(wordID));

            //次のReadInfoの始まりのWordIDを収めた変数に、それを収めます。
            ReadInfo nextReadInfo = whereScenario.Where(log => log.startWordID > wordID).OrderBy(log => log.startWordID).FirstOrDefault();
            // E.g. ranges 1-3, 8-9 and 12-15 with wordID 5 give no cache and nextReadInfoStart 8.
            if (nextReadInfo == null)
            {
                nextReadInfoStart = NextReadInfoStartDefault;
            }
            else
            {
                nextReadInfoStart = nextReadInfo.startWordID;
            }
        }
        private void DeleteReadLogCache()
        {
            // Both fields are reset together so a stale nextReadInfoStart never pairs with a new
            // cache.
            currentReadingCache = null;
            nextReadInfoStart = NextReadInfoStartDefault;
        }

        private void TryMergeReadInfo(string scenarioID, int wordID)
        {
            // Joins wordID with a range ending just before it and one starting just after it, e.g.
            // ranges 1-4 and 6-9 with wordID 5 become one 1-9 entry; with no neighbours a new 5-5
            // range is added.
            ReadInfo nReadInfo = new ReadInfo(scenarioID, wordID, wordID);

            IEnumerable<ReadInfo> whereScenario =
                generalSaveData.readLog.Where(log => log.scenarioID == scenarioID);

            ReadInfo smallerReadInfo =
                whereScenario.FirstOrDefault(log => log.endWordID == wordID - 1);

            if (smallerReadInfo != null)
            {
                nReadInfo.startWordID = smallerReadInfo.startWordID;
                generalSaveData.readLog.Remove(smallerReadInfo);
            }

            ReadInfo greaterReadInfo =
                whereScenario.FirstOrDefault(log => log.startWordID == wordID + 1);

            if (greaterReadInfo != null)
            {
                nReadInfo.endWordID = greaterReadInfo.endWordID;
                generalSaveData.readLog.Remove(greaterReadInfo);
            }

            generalSaveData.readLog.Add(nReadInfo);
        }
    }
}
