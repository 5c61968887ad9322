/*
 * Holds the saved record of a novel-game run and its audio and sprite state. A Scenario owns an
 * ordered list of Script entries that it uses like a stack (AddNode, PopNode, LastNode). Each
 * Script keeps its Save list, its chosen option and an optional terminal Point. Sound and Sprite
 * store playback settings and named animation values. Every type reads itself from an XElement,
 * writes an element named after its class with Write, and makes a copy with Clone by rebuilding
 * the object and cloning nested records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Bravonex.Helper;
using Bravonex.Scenario;

using UnityEngine;
using UnityEngine.UI;

namespace Bravonex.Record {
    /// <summary>ノベルシナリオデータを保持するクラス</summary>
    public class Scenario {
        /// <summary>
        /// Comes from the initial save's ScenarioId, or from the XML "id" attribute.
        /// </summary>
        private string id;                  //シナリオ名
        /// <summary>
        /// Ordered history of scripts; the last entry is the one currently in progress.
        /// </summary>
        private List<Script> scripts;   //シナリオスクリプト

        /// <summary>
        /// Used only by Clone, which fills both fields through an object initializer.
        /// </summary>
        private Scenario() { }
        /// <summary>新しいシナリオを作成する</summary>
        public Scenario(Save initialState) {
            id = initialState.Point.ScenarioId;
            var node = new Script(initialState.Point.ScriptId);
            node.Saves.Add(initialState);
            node.HasInitial = true;
            scripts = new List<Script>();
            scripts.Add(node);
        }
        /// <summary>XMLからシナリオを作成する</summary>
        public Scenario(XElement e) {
            id = e.AttributeNNString("id");
            // Every child element becomes a Script, whatever its name.
            scripts = (from e1 in e.Elements() select new Script(e1)).ToList();
        }

        public string Id { get { return id; } }
        public IEnumerable<Script> Scripts { get { return scripts; } }

        /// <summary>
        /// Clones each Script, so pushing, popping or editing saves on the copy leaves this
        /// scenario untouched.
        /// </summary>
        public Scenario Clone() {
            return new Scenario {
                id = this.id,
                scripts = (from node in this.scripts select node.Clone()).ToList()
            };
        }

        public XElement Write() {
            // The element name is typeof(Scenario).Name, which is "Scenario".
            return new XElement(typeof(Scenario).Name,
                new XAttribute("id", id),
                from node in scripts select node.Write());
        }

        public void AddNode(Script node) {
            scripts.Add(node);
        }

        /// <summary>
        /// Drops the most recent script. On an empty list, RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void PopNode() {
            scripts.RemoveAt(scripts.Count - 1);
        }

        /// <summary>
        /// First() and Last() throw InvalidOperationException on an empty list. The Save
        /// constructor always leaves one entry, but XML with no children leaves the list empty.
        /// </summary>
        public Script FirstNode { get { return scripts.First(); } }

        /// <summary>
        /// Plain list indexing, so an index outside 0 to NodesCount-1 throws.
        /// </summary>
        public Script Node(int index) {
            return scripts[index];
        }

        public Script LastNode { get { return scripts.Last(); } }

        public int NodesCount { get { return scripts.Count; } }
    }

    /// <summary>スクリプトファイルを表す</summary>
    public class Script {
        private readonly string id;             //ファイル名
        /// <summary>
        /// Null while the script has not ended. Write marks that state with isTerminal="true";
        /// otherwise the Point data is written into this same element.
        /// </summary>
        private Point terminal;
        /// <summary>
        /// -1 means no option has been chosen; Write then omits the "select" attribute.
        /// </summary>
        private int selectedOption;
        private bool hasInitial;
        private List<Save> saves;               //セーブデータ
        private StepProcedure step;             //ステップ（シーン終了後読み込み専用）

        public Script(string id) {
            this.id = id;
            this.saves = new List<Save>();
            this.selectedOption = -1;
            this.hasInitial = false;
        }

        public Script(XElement e) {
            id = e.AttributeNNString("id");
            // The flag is inverted in meaning: isTerminal="true" is written when terminal is null,
            // so a Point is read from this same element only when the attribute is absent or
            // false.
            if (!e.AttributeBool("isTerminal", false)) {
                terminal = new Point(e);
            }
            // A missing "select" restores the -1 "no choice" value.
            selectedOption = e.AttributeInt("select", -1);

            hasInitial = e.AttributeBool("hasInitial");
            // Only children named "Save" become saves; other children of the element are ignored
            // here.
            saves = (from e1 in e.Elements(typeof(Save).Name) select new Save(e1)).ToList();
        }

        public string Id { get { return id; } }

        /// <summary>スクリプトが終了している場合此処に終了情報を入れる</summary>
        public Point Terminal { get { return terminal; } set { terminal = value; } }

        /// <summary>選択された選択肢</summary>
        public int SelectedOption { get { return selectedOption; } set { selectedOption = value; } }

        /// <summary>シーンの最初からの履歴を持っているか否か</summary>
        public bool HasInitial { get { return hasInitial; } set { hasInitial = value; } }
        /// <summary>セーブデータ群</summary>
        public List<Save> Saves { get { return saves; } set { saves = value; } }

        /// <summary>
        /// Terminal and each Save are cloned rather than shared, so the copy can be changed without
        /// affecting this script.
        /// </summary>
        public Script Clone() {
            return new Script(Id) {
                Terminal = terminal != null ? terminal.Clone() : null,
                SelectedOption = selectedOption,
                HasInitial = hasInitial,
                Saves = (from save in saves select save.Clone()).ToList(),
            };
        }

        public XElement Write() {
            return new XElement(typeof(Script).Name,
                new XAttribute("id", id),
                terminal != null ? terminal.Write() : new[] { new XAttribute("isTerminal", true) },
                selectedOption >= 0 ? new XAttribute("select", selectedOption) : null,
                new XAttribute("hasInitial", hasInitial),
                from save in saves select save.Write());
        }
    }

    /// <summary>音声ファイルを表す</summary>
    public class Sound {
        private string name;             //エイリアス名
        private string src;              //ファイル参照
        private BravonexSoundPlayer.Type type;//プレイヤータイプ

        private float volume;            //音量
        /// <summary>
        /// Seconds into the clip where playback starts.
        /// </summary>
        private float loopStart;              //再生開始時間（SE用）
        /// <summary>
        /// -1 means playback runs to the end of the clip.
        /// </summary>
        private float loopEnd;                //再生終了時間（SE用、-1で終端）

        /// <summary>
        /// Uses the defaults 0 and -1, which cover the whole clip.
        /// </summary>
        public Sound(string name, string src, BravonexSoundPlayer.Type type, float volume) {
            this.name = name;
            this.src = src;
            this.type = type;
            this.volume = volume;
            this.loopStart = 0.0f;
            this.loopEnd = -1.0f;
        }

        public Sound(string name, string src, BravonexSoundPlayer.Type type, float volume, float loopStart, float loopEnd) {
            this.name = name;
            this.src = src;
            this.type = type;
            this.volume = volume;
            this.loopStart = loopStart;
            this.loopEnd = loopEnd;
        }

        public Sound(XElement e) {
            // Engine names such as __bgm__ are saved too, so neither name nor src is read strictly.
            name = e.AttributeNNString("name");
            src = e.AttributeNNString("src");
            // The type is stored as its integer value, so reordering the BravonexSoundPlayer.Type
            // members changes the meaning of saved data.
            type = (BravonexSoundPlayer.Type)e.AttributeInt("type");

            // Missing attributes fall back to full volume and whole-clip playback, the same values
            // the short constructor uses.
            volume = e.AttributeFloat("volume", 1.0f);
            loopStart = e.AttributeFloat("loop_start", 0.0f);
            loopEnd = e.AttributeFloat("loop_end", -1.0f);
        }

        public string Name { get { return name; } }
        public string Src { get { return src; } }
        public BravonexSoundPlayer.Type Type { get { return type; } }

        public float Volume { get { return volume; } set { volume = value; } }
        public float LoopStart { get { return loopStart; } }
        public float LoopEnd { get { return loopEnd; } }

        public Sound Clone() {
            return new Sound(name, src, type, volume, loopStart, loopEnd);
        }

        /// <summary>
        /// Writes every attribute, including the defaults, with type as an integer to match the
        /// reader's AttributeInt.
        /// </summary>
        public XElement Write() {
            return new XElement(typeof(Sound).Name,
                new XAttribute("name", name),
                new XAttribute("src", src),
                new XAttribute("type", (int)type),
                new XAttribute("volume", volume),
                new XAttribute("loop_start", loopStart),
                new XAttribute("loop_end", loopEnd));
        }
    }

    /// <summary>
    /// Record of one sprite: its image, origin, draw order and named position, scale, rotation and
    /// colour values.
    /// </summary>
    public class Sprite {
        /// <summary>
        /// Not written by Write or copied by Clone, so it must be reassigned after loading or
        /// cloning.
        /// </summary>
        private Layer parent;                               //スプライト親
        private string name;                                //スプライト名
        private XElement image;                             //画像
        private Vector2 origin;                             //原点
        private int sortingIndex;                           //描画優先度
        private Dictionary<string, Vector2> positions;      //アニメーション位置情報
        private Dictionary<string, Vector2> scales;         //アニメーション大きさ情報
        private Dictionary<string, Vector3> rotates;        //アニメーション回転情報
        private Dictionary<string, Color> blends;           //アニメーション色調情報

        /// <summary>
        /// UI state only. It is neither saved nor copied, so every new or cloned instance starts as
        /// true.
        /// </summary>
        public bool foldout = true;

        /// <summary>オブジェクトの作成</summary>
        public Sprite(string name, int index) {
            this.name = name;
            this.sortingIndex = index;
            positions = new Dictionary<string, Vector2>();
            scales = new Dictionary<string, Vector2>();
            rotates = new Dictionary<string, Vector3>();
            blends = new Dictionary<string, Color>();
        }

        public Sprite(XElement e) {
            // Unlike the other attributes, the name is read with the strict accessor.
            this.name = e.AttributeNNStrictString("name");
            this.sortingIndex = e.AttributeInt("index");
            this.origin = new Vector2(e.AttributeFloat("x"), e.AttributeFloat("y"));

            var imageElement = e.Element("image");
            // The image is the single child of an optional <image> wrapper. SingleOrDefault gives
            // null when the wrapper is empty and throws when it has more than one child.
            if (imageElement != null) image = imageElement.Elements().SingleOrDefault();

            // ToDictionary throws ArgumentException if two elements of one kind share a key. The
            // Add methods overwrite instead, so duplicates only arise from hand-edited XML.
            positions = e.Elements("position").ToDictionary(
                e1 => e1.AttributeNNString("key"),
                e1 => new Vector2(e1.AttributeFloat("x"), e1.AttributeFloat("y")));
            scales = e.Elements("scale").ToDictionary(
                e1 => e1.AttributeNNString("key"),
                e1 => new Vector2(e1.AttributeFloat("x"), e1.AttributeFloat("y")));
            rotates = e.Elements("rotate").ToDictionary(
                e1 => e1.AttributeNNString("key"),
                e1 => new Vector3(e1.AttributeFloat("x"), e1.AttributeFloat("y"), e1.AttributeFloat("z")));
            blends = e.Elements("blend").ToDictionary(
                e1 => e1.AttributeNNString("key"),
                e1 => {
                    Color col;
                    // A colour that fails to parse throws a plain Exception, which aborts loading
                    // of the whole sprite.
                    if (!e1.AttributeNNString("color").TryParse(out col)) {
                        throw new System.Exception();
                    }
                    return col;
                });
        }

        public XElement Write() {
            var element = new XElement(typeof(Sprite).Name,
                new XAttribute("name", name),
                new XAttribute("index", sortingIndex),
                new XAttribute("x", origin.x),
                new XAttribute("y", origin.y));
            // The wrapper is written only when an image exists, matching the optional read.
            if (image != null) element.Add(new XElement("image", image));
            // Each dictionary entry becomes one child element holding its key and components, the
            // layout the constructor reads back.
            element.Add(
                from pair in positions
                select new XElement("position",
                    new XAttribute("key", pair.Key),
                    new XAttribute("x", pair.Value.x),
                    new XAttribute("y", pair.Value.y)));
            element.Add(
                from pair in scales
                select new XElement("scale",
                    new XAttribute("key", pair.Key),
                    new XAttribute("x", pair.Value.x),
                    new XAttribute("y", pair.Value.y)));
            element.Add(
                from pair in rotates
                select new XElement("rotate",
                    new XAttribute("key", pair.Key),
                    new XAttribute("x", pair.Value.x),
                    new XAttribute("y", pair.Value.y),
                    new XAttribute("z", pair.Value.z)));
            // Colours are stored as text through ToCode in the "color" attribute.
            element.Add(
                from pair in blends
                select new XElement("blend",
                    new XAttribute("key", pair.Key),
                    new XAttribute("color", pair.Value.ToCode())));
            return element;
        }

        /// <summary>
        /// Copies the XML image with new XElement, so the clone never shares the tree. The
        /// dictionary entries are value types, so re-adding them is enough; Parent stays null.
        /// </summary>
        public Sprite Clone() {
            var obj = new Sprite(name, sortingIndex);
            obj.Origin = this.Origin;
            if (this.Image != null) {
                obj.Image = new XElement(this.Image);
            }
            foreach (var pair in positions) {
                obj.AddPosition(pair.Key, pair.Value);
            }
            foreach (var pair in scales) {
                obj.AddScale(pair.Key, pair.Value);
            }
            foreach (var pair in rotates) {
                obj.AddRotate(pair.Key, pair.Value);
            }
            foreach (var pair in blends) {
                obj.AddBlend(pair.Key, pair.Value);
            }
            return obj;
        }

        public Layer Parent { get { return parent; } set { parent = value; } }
        /// <summary>スプライト名</summary>
        public string Name { get { return name; } }
        /// <summary>スプライト画像</summary>
        public XElement Image { get { return image; } set { image = value; } }
        /// <summary>スプライトの座標原点</summary>
        public Vector2 Origin { get { return origin; } set { origin = value; } }
        /// <summary>Unity上のSortingOrder</summary>
        public int SortingIndex { get { return sortingIndex; } set { sortingIndex = value; } }
        public Dictionary<string, Vector2> Positions { get { return positions; } }
        public Dictionary<string, Vector2> Scales { get { return scales; } }
        public Dictionary<string, Vector3> Rotates { get { return rotates; } }
        public Dictionary<string, Color> Blends { get { return blends; } }

        /// <summary>
        /// Returns null when nothing is stored under the name, rather than a zero vector.
        /// </summary>
        public Vector2? Position(string name) {
            Vector2 result;
            if (positions.TryGetValue(name, out result)) return result;
            return null;
        }

        /// <summary>
        /// Values added without a name are stored under ActionVariables.DefaultName.
        /// </summary>
        public void AddPosition(Vector2 position) {
            AddPosition(ActionVariables.DefaultName, position);
        }

        /// <summary>
        /// Adds the entry, or replaces an existing one, so the same key never throws.
        /// </summary>
        public void AddPosition(string name, Vector2 position) {
            if (positions.ContainsKey(name)) positions[name] = position;
            else positions.Add(name, position);
        }

        public void RemovePosition(string name) {
            positions.Remove(name);
        }

        /// <summary>
        /// Null when no scale is stored under the name.
        /// </summary>
        public Vector2? Scale(string name) {
            Vector2 result;
            if (scales.TryGetValue(name, out result)) return result;
            return null;
        }

        public void AddScale(Vector2 scale) {
            AddScale(ActionVariables.DefaultName, scale);
        }

        public void AddScale(string name, Vector2 scale) {
            if (scales.ContainsKey(name)) scales[name] = scale;
            else scales.Add(name, scale);
        }

        public void RemoveScale(string name) {
            scales.Remove(name);
        }

        /// <summary>
        /// Null when no rotation is stored under the name.
        /// </summary>
        public Vector3? Rotate(string name) {
            Vector3 result;
            if (rotates.TryGetValue(name, out result)) return result;
            return null;
        }

        public void AddRotate(Vector3 angle) {
            AddRotate(ActionVariables.DefaultName, angle);
        }

        public void AddRotate(string name, Vector3 angle) {
            if (rotates.ContainsKey(name)) rotates[name] = angle;
            else rotates.Add(name, angle);
        }

        public void RemoveRotate(string name) {
            rotates.Remove(name);
        }

        /// <summary>
        /// Null when no colour is stored under the name.
        /// </summary>
        public Color? Blend(string name) {
            Color result;
            if (blends.TryGetValue(name, out result)) return result;
            return null;
        }

        public void AddBlend(Color col) {
            AddBlend(ActionVariables.DefaultName, col);
        }

        public void AddBlend(string name, Color col) {
            if (blends.ContainsKey(name)) blends[name] = col;
            else blends.Add(name, col);
        }

        public void RemoveBlend(string name) {
            blends.Remove(name);
        }

        /// <summary>
        /// For each stored position, scale and blend, registers the key with the given
        /// ActionVariables and passes the stored value to the object returned, through Call. The
        /// out values are not used here, and rotations are not passed on.
        /// </summary>
        public void WriteTo(ActionVariables variable) {
            foreach (var pair in positions) {
                Vector2 p;
                variable.AddPosition(pair.Key, out p).Call(pair.Value);
            }
            foreach (var pair in scales) {
                Vector2 s;
                variable.AddScale(pair.Key, out s).Call(pair.Value);
            }
            foreach (var pair in blends) {
                Color c;
                variable.AddBlend(pair.Key, out c).Call(pair.Value);
            }
        }
    }
}
