/*
 * Stores the player's settings in three typed dictionaries, one each for floats, bools and
 * strings. Each starts as a copy of its defaults and is overwritten by any saved tags when the
 * lazy Instance is first built. Setters store the value and then tell every observer. SaveSettings
 * writes all three dictionaries under their field names. ResetSettings goes through the setters,
 * so observers see a reset as ordinary changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace NovelData
{
    /// <summary>
    /// The player's settings by field name. Every Set tells the observers; SaveSettings keeps the
    /// values in Config.dat for the next run.
    /// </summary>
    public class ConfigCenter
    {
        /// <summary>
        /// Each constant is both a dictionary key and the tag in Config.dat, so renaming one leaves
        /// the value saved under the old tag unread.
        /// </summary>
        public const string Language = "language";
        public const string UserName = "username";
        public const string CommentEnable = "comment_enable";
        public const string MovieEnable = "movie_enable";
        public const string PushEnable = "push_enable";
        public const string WindowOpacity = "window_opacity";
        public const string VoiceVolume = "voice_volume";
        public const string SEVolume = "se_volume";
        public const string BGMVolume = "bgm_volume";
        public const string MessageSpeed = "message_speed";
        public const string AutoPlaySpeed = "autoplay_speed";

        private static readonly string ConfigFileName = "Config.dat";

        // Speeds and opacity run 0..1: auto play 0.5 waits 3 seconds, message speed 0.8 shows a
        // character every 0.1 seconds. An empty language lets LULocalization detect one.
        private static readonly Dictionary<string, float> DefaultFloats = new Dictionary<string, float>()
        {
            { AutoPlaySpeed, 0.5f }, { MessageSpeed, 0.8f }, { WindowOpacity, 0.8f },
            { VoiceVolume, 1f }, { SEVolume, 1f }, { BGMVolume, 1f },
        };
        /// <summary>
        /// Only keys listed in these defaults are loaded from the file.
        /// </summary>
        private static readonly Dictionary<string, bool> DefaultBools = new Dictionary<string, bool>()
        {
            { CommentEnable, true }, { MovieEnable, true }, { PushEnable, true },
        };
        private static readonly Dictionary<string, string> DefaultStrings = new Dictionary<string, string>()
        {
            { Language, string.Empty }, { UserName, string.Empty },
        };

        /// <summary>
        /// Built on first use of Instance, which also reads the file at that moment.
        /// </summary>
        private static ConfigCenter _instance = null;

        /// <summary>
        /// Copies, so setting a field never alters the defaults that ResetSettings restores.
        /// </summary>
        private Dictionary<string, float> floats = new Dictionary<string, float>(DefaultFloats);
        private Dictionary<string, bool> bools = new Dictionary<string, bool>(DefaultBools);
        private Dictionary<string, string> strings = new Dictionary<string, string>(DefaultStrings);
        /// <summary>
        /// Duplicates are allowed: an observer added twice is told twice, and RemoveObserver
        /// removes only one entry.
        /// </summary>
        private List<IConfigObserver> observers = new List<IConfigObserver>();

        public static ConfigCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigCenter();
                }
                return _instance;
            }
        }

        private ConfigCenter()
        {
            if (!ES2.Exists(ConfigFileName))
            {
                // With no saved file, every field keeps its default.
                return;
            }
            using (ES2Reader reader = ES2Reader.Create(ConfigFileName))
            {
                // A tag missing from the file keeps its default, and tags for unknown fields are
                // ignored.
                foreach (var field in DefaultFloats.Keys.Where(reader.TagExists))
                {
                    floats[field] = reader.Read<float>(field);
                }
                foreach (var field in DefaultBools.Keys.Where(reader.TagExists))
                {
                    bools[field] = reader.Read<bool>(field);
                }
                foreach (var field in DefaultStrings.Keys.Where(reader.TagExists))
                {
                    strings[field] = reader.Read<string>(field);
                }
            }
        }

        /// <summary>
        /// A field never set and not in the defaults throws KeyNotFoundException, and each getter
        /// reads only its own type's dictionary.
        /// </summary>
        public float GetFloatField(string field) { return floats[field]; }
        public bool GetBoolField(string field) { return bools[field]; }
        public string GetStringField(string field) { return strings[field]; }

        // Observers are told through a copy of the list, so one may remove itself while told.
        public void SetFloatField(string field, float value)
        {
            // Observers are told even when the value is unchanged. A field not among the defaults
            // is stored and later saved, but the constructor reads back only default fields.
            floats[field] = value;
            foreach (var o in observers.ToArray()) o.OnFloatValueChange(field, value);
        }

        public void SetBoolField(string field, bool value)
        {
            bools[field] = value;
            foreach (var o in observers.ToArray()) o.OnBoolValueChange(field, value);
        }

        public void SetStringField(string field, string value)
        {
            strings[field] = value;
            foreach (var o in observers.ToArray()) o.OnStringValueChange(field, value);
        }

        public void AddObserver(IConfigObserver observer)
        {
            observers.Add(observer);
        }

        public void RemoveObserver(IConfigObserver observer)
        {
            observers.Remove(observer);
        }

        public void SaveSettings()
        {
            using (ES2Writer writer = ES2Writer.Create(ConfigFileName))
            {
                // Every field is written each time, defaults included, under its own name as tag.
                foreach (var f in floats) writer.Write(f.Value, f.Key);
                foreach (var b in bools) writer.Write(b.Value, b.Key);
                foreach (var s in strings) writer.Write(s.Value, s.Key);
                writer.Save();
            }
        }

        /// <summary>
        /// Every field, the user name and language too, goes back to its default and the observers
        /// are told; nothing is written until SaveSettings.
        /// </summary>
        public void ResetSettings()
        {
            // Observers get one call per field: floats first, then bools, then strings.
            foreach (var f in DefaultFloats) SetFloatField(f.Key, f.Value);
            foreach (var b in DefaultBools) SetBoolField(b.Key, b.Value);
            foreach (var s in DefaultStrings) SetStringField(s.Key, s.Value);
        }
    }
}
