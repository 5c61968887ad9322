/*
 * Defines the stored shapes: ReadInfo is an inclusive range of read word IDs in one scenario,
 * IndividualSaveInformation is what a save slot shows, and GeneralSaveData is the per-device
 * record. GeneralSaveData turns each ReadInfo into a "scenario@start@end" string and each
 * unlocked-content list into one '*'-joined string, so ES2 stores them as a plain array and
 * dictionary. LoadFromFile reverses each step tag by tag, and InitialData supplies a fresh record
 * when no file exists.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace NovelData
{
    namespace SaveStructure
    {
        /// <summary>
        /// 読んだかどうかの情報。
        /// </summary>
        public class ReadInfo
        {
            public string scenarioID;
            /// <summary>
            /// startWordID and endWordID are both inclusive; a range of one word has them equal.
            /// </summary>
            public int startWordID;
            public int endWordID;

            /// <summary>
            /// Expects the ToString format, e.g. "intro@3@7" gives start 3 and end 7, so scenario
            /// IDs must not contain '@'.
            /// </summary>
            internal ReadInfo(string str)
            {
                string[] arr = str.Split('@');
                scenarioID = arr[0];
                startWordID = int.Parse(arr[1]);
                endWordID = int.Parse(arr[2]);
            }

            public ReadInfo(string pScenarioID, int pStartWordID, int pEndWordID)
            {
                this.scenarioID = pScenarioID;
                this.startWordID = pStartWordID;
                this.endWordID = pEndWordID;
            }

            public override string ToString()
            {
                return scenarioID.ToString() + '@' + startWordID.ToString() + '@' + endWordID.ToString();
            }

            /// <summary>
            /// ReadInfo内にそのwordIDがいるかどうかの確認
            /// </summary>
            /// <param name="pWordID"></param>
            /// <returns></returns>
            public bool ContainsWordID(int pWordID)
            {
                // Both ends count, so a range 3-3 holds only word 3.
                return (startWordID <= pWordID && pWordID <= endWordID);
            }
        }

        /// <summary>
        /// スロットセーブ時に表示する情報群
        /// </summary>
        public class IndividualSaveInformation
        {
            public string speaker;
            public string message;
            /// <summary>
            /// The parameterised constructor stamps the current time; SaveManager fills it from the
            /// stored save time instead.
            /// </summary>
            public DateTime savedDate;
            public Texture2D screenShot;


            public IndividualSaveInformation() { }
            public IndividualSaveInformation(string pSpeaker, string pMessage, Texture2D pScreenShot)
            {
                this.speaker = pSpeaker;
                this.message = pMessage;
                this.screenShot = pScreenShot;
                this.savedDate = DateTime.Now;
            }


            public string BodyText
            {
                get
                {
                    // Puts the speaker on its own line above the message with CRLF, or returns the
                    // message alone when there is no speaker.
                    if (string.IsNullOrEmpty(speaker))
                    {
                        return message;
                    }
                    else
                    {
                        return speaker + "\r\n" + message;
                    }
                }
            }
        }

        public class GeneralSaveData
        {
            /// <summary>
            /// Keys under which each field is stored in the general file; changing one stops
            /// LoadFromFile finding values written under the old key.
            /// </summary>
            private static readonly string Tag_UserID = "user_id";
            private static readonly string Tag_CurrentLife = "current_life";
            private static readonly string Tag_DailyTimeLeft = "daily_time_left";
            private static readonly string Tag_AdditionalTimeLeft = "add_time_left";
            private static readonly string Tag_LastDailyBonusGain = "last_gain";
            private static readonly string Tag_ReadLog = "readlog";
            private static readonly string Tag_UnlockedContents = "unlock";
            private static readonly string Tag_IndividualSaveFiles = "individual_saves";
            private static readonly string Tag_NewestSaveNumber = "newest_save";
            private static readonly string Tag_GlobalVarTable = "global_vartable";
            private static readonly string Tag_nonConsumableItems = "nonconsumable_items";
            private static readonly string Tag_SinceID = "sinceid";
            private static readonly string Tag_TodaysLifeConsumption = "todays_life_consumption";

            /// <summary>
            /// ロードし直したりした時用
            /// </summary>
            public static int InitialLife = 0;

            /// <summary>
            /// A fixed past date used as the first bonus time, so TimeUntilNextDailyBonus is zero
            /// for a new record.
            /// </summary>
            public static readonly DateTime BaseDate = new DateTime(2000, 1, 1, 0, 0, 0);

            /// <summary>
            /// Joins and splits unlocked-content names, so a name containing '*' would come back as
            /// two names.
            /// </summary>
            private static readonly char SplitStr_UnlockedContents = '*';



            public string userID;
            public int currentLife;
            public TimeSpan dailyTimeLeft;
            public TimeSpan additionalTimeLeft;
            public DateTime lastDailyBonusGain;
            public List<ReadInfo> readLog;
            public Dictionary<string, List<string>> unlockedContents;
            public List<int> individualSaveFiles;
            public int newestSaveNumber;
            public byte[] globalVarTable;
            public List<string> nonConsumableBoughtItems;
            public int sinceID;

            public int todaysLifeConsumption;

            public static GeneralSaveData InitialData
            {
                get
                {
                    // Builds a new record on each access, with empty collections and a null
                    // globalVarTable.
                    GeneralSaveData gsd = new GeneralSaveData();
                    gsd.userID = SystemInfo.deviceUniqueIdentifier;
                    gsd.currentLife = InitialLife;
                    gsd.dailyTimeLeft = TimeSpan.Zero;
                    gsd.additionalTimeLeft = TimeSpan.Zero;
                    gsd.lastDailyBonusGain = BaseDate;
                    gsd.readLog = new List<ReadInfo>();
                    gsd.unlockedContents = new Dictionary<string, List<string>>();
                    gsd.individualSaveFiles = new List<int>();
                    gsd.newestSaveNumber = 0;
                    gsd.nonConsumableBoughtItems = new List<string>();
                    gsd.sinceID = 0;

                    gsd.todaysLifeConsumption = 0;

                    return gsd;
                }
            }

            public static GeneralSaveData LoadFromFile(string fileName, string password)
            {
                GeneralSaveData gsd = new GeneralSaveData();

                string loadFileName = fileName + ((password == null || password == string.Empty) ?
                    string.Empty :
                    "?encrypt=true&password=" + password);

                // Every tag except the global table is read without a check; only that table is
                // guarded by TagExists.
                using (ES2Reader reader = ES2Reader.Create(loadFileName))
                {
                    gsd.userID = reader.Read<string>(Tag_UserID);
                    gsd.currentLife = reader.Read<int>(Tag_CurrentLife);
                    // The spans are stored as ticks and the bonus time as DateTime.ToBinary,
                    // matching SaveToFile.
                    gsd.dailyTimeLeft = TimeSpan.FromTicks(reader.Read<long>(Tag_DailyTimeLeft));
                    gsd.additionalTimeLeft = TimeSpan.FromTicks(reader.Read<long>(Tag_AdditionalTimeLeft));
                    gsd.lastDailyBonusGain = DateTime.FromBinary(reader.Read<long>(Tag_LastDailyBonusGain));

                    gsd.readLog = reader.ReadArray<string>(Tag_ReadLog).Select(t => new ReadInfo(t)).ToList();
                    // E.g. a stored value "a*b" under the key "cg" becomes the list [a, b].
                    gsd.unlockedContents = reader.ReadDictionary<string, string>(Tag_UnlockedContents).ToDictionary(
                        t => t.Key, t => t.Value.Split(SplitStr_UnlockedContents).ToList());

                    gsd.individualSaveFiles = reader.ReadArray<int>(Tag_IndividualSaveFiles).ToList();
                    gsd.newestSaveNumber = reader.Read<int>(Tag_NewestSaveNumber);
                    gsd.nonConsumableBoughtItems = reader.ReadList<string>(Tag_nonConsumableItems);
                    gsd.sinceID = reader.Read<int>(Tag_SinceID);

                    gsd.todaysLifeConsumption = reader.Read<int>(Tag_TodaysLifeConsumption);


                    if (reader.TagExists(Tag_GlobalVarTable))
                    {
                        gsd.globalVarTable = reader.ReadArray<byte>(Tag_GlobalVarTable);
                    }
                }

                return gsd;
            }

            public void SaveToFile(string fileName, string password)
            {
                string saveFileName = fileName + ((password == null || password == string.Empty) ?
                    string.Empty :
                    "?encrypt=true&password=" + password);

                // Writes every field under its key and commits once with Save. The global table is
                // written only when it is non-null, which is why LoadFromFile checks for its key.
                using (ES2Writer writer = ES2Writer.Create(saveFileName))
                {
                    writer.Write(userID, Tag_UserID);
                    writer.Write(currentLife, Tag_CurrentLife);
                    writer.Write(dailyTimeLeft.Ticks, Tag_DailyTimeLeft);
                    writer.Write(additionalTimeLeft.Ticks, Tag_AdditionalTimeLeft);
                    writer.Write(lastDailyBonusGain.ToBinary(), Tag_LastDailyBonusGain);

                    // E.g. the range 3 to 7 of scenario s1 is stored as "s1@3@7", the format the
                    // string constructor parses.
                    writer.Write(readLog.Select(r => r.ToString()).ToArray(), Tag_ReadLog);
                    writer.Write(unlockedContents.ToDictionary(
                        t => t.Key, t => string.Join(new string(SplitStr_UnlockedContents, 1), t.Value.ToArray())), Tag_UnlockedContents);

                    writer.Write(individualSaveFiles.ToArray(), Tag_IndividualSaveFiles);
                    writer.Write(newestSaveNumber, Tag_NewestSaveNumber);
                    writer.Write(nonConsumableBoughtItems, Tag_nonConsumableItems);

                    if (globalVarTable != null)
                    {
                        writer.Write(globalVarTable, Tag_GlobalVarTable);
                    }

                    writer.Write(sinceID, Tag_SinceID);

                    writer.Write(todaysLifeConsumption, Tag_TodaysLifeConsumption);

                    writer.Save();
                }
            }
        }
    }
}
