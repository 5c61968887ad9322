/*
 * Hosts a visual-novel runtime as one Unity object. Static New or Load overloads create it, load
 * the scenario index asynchronously and set the render resolution, then either start the initial
 * script or restore a save. OnCreate builds the child thread, sound, voice, skip, canvas and
 * layer-set objects that later calls reach through the properties. While scripts run,
 * ScenarioStart, WordStart, ContentAwake and LocalValueChanged record the ids that CurrentPoint
 * and Save serialize, and forward events to the public callbacks. Saves are UTF-16 XML strings or
 * their bytes, and Load feeds them back to the main thread.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

using Bravonex;
using Bravonex.Record;
using Bravonex.Class;
using Bravonex.Scenario;
using Bravonex.XML.Scenario;
using Bravonex.Helper;
using State = Bravonex.Record.State;
using Proc = Bravonex.Scenario.StepProcedure;
using Lib = Bravonex.Lib.Xkomachi;
using RenderTextureFormat = UnityEngine.RenderTextureFormat;

public class NovelManager : BravonexAssetManager, Prefabable, IImageManager {

    /// <summary>
    /// 現在のシナリオ名
    /// </summary>
    private string scenarioId;
    /// <summary>
    /// 現在のスクリプト名
    /// </summary>
    private string label;
    /// <summary>
    /// 現在のスクリプトタグのid
    /// </summary>
    private string scriptId;
    /// <summary>
    /// 現在のワードのid
    /// </summary>
    private int wordId;
    /// <summary>
    /// セーブ位置
    /// </summary>
    private int saveContentId;
    /// <summary>
    /// 現在の実行中の行
    /// </summary>
    private int contentId;
    /// <summary>
    /// 名前
    /// </summary>
    private string speaker;
    /// <summary>
    /// 台詞
    /// </summary>
    private string text;
    
    /// <summary>
    /// 文字置き換え
    /// </summary>
    private Dictionary<string, string> replaceText;
    
    /// <summary>
    /// setglobalの値
    /// </summary>
    private Lib.VarTable globalStates;
    
    public XMLIndex Index {
        get { return index; }
    }

    public BravonexLayerSet LayerSet {
        get { return layerSet; }
    }

    public BravonexMainCanvas MainCanvas {
        get { return mainCanvas; }
    }

    public BravonexMainThread MainThread {
        get { return mainThread; }
    }

    public BravonexSoundPlayer SoundPlayer {
        get { return soundPlayer; }
    }

    public BravonexVoicePlayer VoicePlayer {
        get { return voicePlayer; }
    }

    public BravonexSkip SkipPlayer {
        get { return skipPlayer; }
    }

    public string RemoteRoot {
        get { return index.RemoteRoot; }
    }

    /// <summary>
    /// コンテナの高さを参照する
    /// </summary>
    /// 外部から代入する
    /// <value>The container in screen.</value>
    public BravonexTextContainer TextContainer {
        get;
        set;
    }

    public Lib.VarTable GlobalState {
        get { return globalStates; }
    }

    /// <summary>
    /// Layer id handed to the main canvas in OnCreate; changing it afterwards only updates this
    /// field, not the existing canvas.
    /// </summary>
    private int imageLayer = 19;
    public int ImageLayer {
        get{ return imageLayer; }
        set { imageLayer = value; }
    }

#region IImageManager implements

    /// <summary>
    /// Texture creation is not offered by this manager; every call throws NotSupportedException.
    /// </summary>
    public Texture CreateTexture() {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// ゲーム本来の解像度を保持。画像の座標指定はこの解像度に準拠する。
    /// </summary>
    /// <value>The normal resolution.</value>
    public Vector2 NormalResolution {
        get {return layerSet.Resolution;}
        // Changing the resolution also fixes the saturated screen size and makes a new ARGB32
        // RenderTexture of that size. The layer set renders into it and the main canvas screen
        // displays it. New and Load set this once the index has loaded, before OnStart or Load
        // build the filled texture from that size.
        private set {
            saturatedScreenSize = value;
            layerSet.Resolution = value;
            mainCanvas.Resolution = value;
            RenderTexture t = new RenderTexture((int)saturatedScreenSize.x, (int)saturatedScreenSize.y, 0, RenderTextureFormat.ARGB32);
            layerSet.Target = t;
            mainCanvas.Screen.texture = t;
        }
    }

#endregion

    private Vector2 saturatedScreenSize;
    public Vector2 SaturatedScreenSize{ get { return saturatedScreenSize; }}

    private BacklogManager backlog;

    /// <summary>
    /// Count of WaitForAssetDownload calls not yet matched by ResumeFromAssetDownload.
    /// </summary>
    private int assetWaitCount;

    public Texture2D OneFilledTexture {
        get { return oneFilledTexture; }
    }

    public string Label {
        get { return label; }
    }

    public string Speaker {
        get { return speaker; }
    }

    public string Text {
        get { return text; }
    }

    public string ScenarioId {
        get { return scenarioId; }
    }

    public int WordId {
        get { return wordId; }
    }

    public Dictionary<string, string> Meta {
        get { return index.MetaData; }
    }

    public bool IsSkipping {
        get { return skipPlayer.enabled; }
    }

    public bool IsAutoPlaying {
        get { return VoicePlayer.AutoPlayer.SystemEnabled; }
    }

    public RectTransform CanvasTransform {
        get { return mainCanvas.RectTransform; }
    }

    public LaminateStatus UseLaminate {get{ return LaminateStatus.enabled; }}

    public bool UseLargeImage {get;set;}

    /// <summary>
    /// 状態
    /// </summary>
    private State state;

    /// <summary>
    /// クリア用の白い画像
    /// </summary>
    private Texture2D oneFilledTexture;

    /// <summary>
    /// Advancing is ignored while the message window is hidden, so a click or skip tick cannot move
    /// the story behind a closed window. It requires the thread's PlayAction to be an
    /// IterativeStepPlay.
    /// </summary>
    public void Next() {
        if (!mainCanvas.Window.WindowVisible) {
            return;
        }
        (mainThread.PlayAction as IterativeStepPlay).ToNext();
    }

    public void Play() {
        MainThread.Play();
    }

    public void Pause() {
        MainThread.Pause();
    }

    public bool WindowVisible {
        get {
            // Reports false rather than throwing when the canvas or its window does not exist yet.
            return mainCanvas != null ? mainCanvas.Window != null ? mainCanvas.Window.WindowVisible : false : false;
        }
        set {
            mainCanvas.Window.WindowVisible = value;
            // The text container is optional and assigned from outside, so it is only updated when
            // present.
            if(TextContainer != null) {
                TextContainer.WindowVisible = value;
            }
        }
    }

    public void HideWindow() {
        WindowVisible = false;
    }

    public void ShowWindow() {
        WindowVisible = true;
    }

    /// <summary>
    /// Voice skipping starts before the skip component is enabled, and StopSkip undoes the two in
    /// reverse order.
    /// </summary>
    public void Skip() {
        VoicePlayer.StartSkip();
        SkipPlayer.enabled = true;
    }

    public void StopSkip() {
        SkipPlayer.enabled = false;
        VoicePlayer.StopSkip();
    }

    public void AutoPlay() {
        VoicePlayer.AutoPlayer.Play();
    }

    public void StopAuto() {
        VoicePlayer.AutoPlayer.Stop();
    }

    public BacklogManager CallBacklog () {
        return MainThread.CallBacklog();
    }

    #region Capture

    /// <summary>
    /// The camera is pointed at a temporary texture of the requested size for one render, then
    /// restored, so the live screen keeps its own target. Pixels are copied into a Texture2D
    /// through RenderTexture.active, which is put back afterwards. The texture is destroyed right
    /// after the callback returns, so callers must use or copy it synchronously.
    /// </summary>
    public void SnapScreen(Vector2 size, Action<Texture2D> callback) {
        var original = mainCanvas.Camera.targetTexture;
        mainCanvas.Camera.targetTexture = RenderTexture.GetTemporary((int)size.x, (int)size.y, 0, RenderTextureFormat.ARGB32);
        mainCanvas.Camera.targetTexture.Create ();
        mainCanvas.Camera.Render();
        var t = mainCanvas.Camera.targetTexture;
        mainCanvas.Camera.targetTexture = original;

        Texture2D texture = new Texture2D(t.width, t.height, TextureFormat.ARGB32, false);
        RenderTexture oldRt = RenderTexture.active;

        RenderTexture.active = t;
        texture.ReadPixels(new Rect(0, 0, t.width, t.height), 0, 0);
        texture.Apply();
        
        RenderTexture.active = oldRt;
        RenderTexture.ReleaseTemporary(t);

        callback.Call(texture);

        Destroy(texture);
    }

    /// <summary>
    /// As with SnapScreen, the captured texture is destroyed as soon as the callback returns.
    /// </summary>
    public void SnapGame(Vector2 size, Action<Texture2D> callback) {
        var screen = layerSet.MainLayer.BravonexCamera.SnapScreen(size);
        callback.Call(screen);
        Destroy(screen);
    }

    #endregion

    #region save and load

    /// <summary>
    /// Uses saveContentId, not the running contentId, so a save resumes at the last word started,
    /// or just past content that changed a local value.
    /// </summary>
    public Point CurrentPoint() {
        return new Point(scenarioId, scriptId, saveContentId);
    }

    public State State {
        get {return state;}
    }

    /// <summary>
    /// Replaces the current state and hooks its local-value changes to the save position. It then
    /// restores the state's sounds and loads its layers; onFinish runs when the layer load
    /// completes.
    /// </summary>
    public void SetState(State state, ConstantValueTable table, Action onFinish) {
        this.state = state;
        AssignRecord();
        SoundPlayer.Load(state.Sounds);
        LayerSet.Load(state.MainSet, table, onFinish);
    }

    /// <summary>
    /// Renders a state without touching the live scene. A temporary layer set at the normal
    /// resolution loads it, and its camera renders at the saturated size. The set is destroyed
    /// after onFinish receives the texture.
    /// </summary>
    public void SnapState(State state, ConstantValueTable table, Action<RenderTexture> onFinish) {
        var set = Prefab<BravonexLayerSet> .Create ("__temporary__", gameObject);
        set.Resolution = NormalResolution;
        set.Load (state.MainSet, table, () => {
            onFinish.Call(set.MainLayer.BravonexCamera.RenderScreen((int)SaturatedScreenSize.x,(int)SaturatedScreenSize.y));
            Destroy(set.gameObject);
        });
    }

    public string Save() {
        return Save(CurrentPoint());
    }

    public byte[] SaveByte() {
        return SaveByte(CurrentPoint());
    }

    /// <summary>
    /// Unlike Save(), the offset is applied to the currently executing content id, so Save(1)
    /// points one content past the running one.
    /// </summary>
    public string Save(int offset) {
        var newPoint = new Point(scenarioId, scriptId, contentId + offset);
        return Save(newPoint);
    }

    public byte[] SaveByte(int offset) {
        var newPoint = new Point(scenarioId, scriptId, contentId + offset);
        return SaveByte(newPoint);
    }
    
    /// <summary>
    /// The root holds a version attribute, the point's data, the current word id and the main
    /// thread's own XML. A StringWriter produces a UTF-16 string, matching the declared encoding,
    /// and DisableFormatting keeps the output free of indentation.
    /// </summary>
    string Save(Point point) {
        var save = new XElement("save",
                                new XAttribute("version", "1.0"),
                                point.Write(),
                                new XAttribute("wordId", wordId),
                                mainThread.XMLWrite()
                                );
        
        var dec = new XDeclaration("1.0", "utf-16", "yes");
        var root = new XDocument(dec, save);
        var result = new StringWriter();
        root.Save(result, SaveOptions.DisableFormatting);
        return result.ToString();
    }
    
    /// <summary>
    /// Encoding.Unicode is UTF-16 little-endian, the same encoding Load(byte[]) decodes with, so
    /// these bytes round-trip through it.
    /// </summary>
    byte[] SaveByte(Point point) {
        return System.Text.Encoding.Unicode.GetBytes(Save(point));
    }
    
    public void Load(byte[] data, Action _onFinish) {
        var xml = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);
        Load(xml, _onFinish);
    }

    /// <summary>
    /// The filled texture is rebuilt. The thread and screen stay disabled while JumpTo restores the
    /// scenarios saved under the root. The combined delegate runs the internal re-enable step first
    /// and the caller's callback after it, so the caller sees a visible window and a running
    /// thread.
    /// </summary>
    public void Load(string data, Action _onFinish) {
        CreateOneFilledTexture();
        var root = XDocument.Parse(data).Root;
        var point = new Point(root);
        var recs = root.Elements (typeof(Scenario).Name).Select(e=>new Scenario(e)).ToList();
        mainThread.enabled = false;
        mainCanvas.Screen.enabled = false;
        var onFinish = new Action(()=>{
            ShowWindow ();
            mainCanvas.Screen.enabled = true;
            mainThread.enabled = true;
        });
        onFinish += _onFinish;
        MainThread.Clear();
        MainThread.JumpTo(recs, point.ContentId, onFinish);
    }
    
    #endregion
    /// <summary>
    /// Adds the key or overwrites its existing value; GetReplace reads these back.
    /// </summary>
    public void Replace(string key, string value) {
        if(replaceText.ContainsKey(key)) {
            replaceText[key] = value;
        }else{
            replaceText.Add(key, value);
        }
    }
    
    #region cache
    /// <summary>
    /// Nothing happens when the directory is missing. Otherwise its files and the in-memory asset
    /// cache are cleared, and an empty directory is made again.
    /// </summary>
    public static void DeleteCache() {
        if (FileUtils.DirExists(CacheDir())) {
            FileUtils.DeleteRecursive(CacheDir()); 
            BravonexAssetCache.Instance.Clear();
            MakeCacheDir ();
        }
    }

    public static void MakeCacheDir() {
        if(!FileUtils.DirExists(CacheDir())){
            FileUtils.MkPath(CacheDir());
        }
    }

    /// <summary>
    /// Cache files live in a cache folder under Unity's persistent data path.
    /// </summary>
    public static string CacheDir() {
        return Application.persistentDataPath + "/cache";
    }
    #endregion
    /// <summary>
    /// 指定したノードの終端時のステートを返す
    /// </summary>
    /// <param name="scenario">Scenario.</param>
    /// <param name="node">Node.</param>
    public void GetInitialState(Scenario scenario, int nodeIndex, Action<ConstantValueTable, State> onFinish) {

        // A scenario whose first node lacks initial data or has no save cannot provide a starting
        // state, so this raises an exception.
        if (scenario.FirstNode.HasInitial == false || scenario.FirstNode.Saves.Count == 0) {
            throw new System.Exception();
        }
        var state = scenario.FirstNode.Saves.First().Parse();
        // Index 0 returns the first node's saved state with the index table. Larger indexes replay
        // nodes 0 through nodeIndex - 1. The callback arguments are reordered to table, state.
        if (nodeIndex > 0) {
            RecursiveGetState(index.Table, scenario, state, 0, nodeIndex, (_state,_table)=>{
                onFinish.Call(_table, _state);
            });
        } else {
            onFinish.Call(index.Table, state);
        }
    }

    /// <summary>
    /// ネストされたスクリプトの機能を状態に従って実行し、次のstateの状態を作る
    /// </summary>
    /// <param name="table">Table.</param>
    /// <param name="scenario">Scenario.</param>
    /// <param name="state">State.</param>
    /// <param name="startIndex">Start index.</param>
    /// <param name="endIndex">End index.</param>
    void RecursiveGetState(ConstantValueTable table, Scenario scenario, State state, int startIndex, int endIndex, Action<State, ConstantValueTable> onFinish) {
        // Each pass finds the node's script in the table from the previous pass, builds a
        // procedure from the current state, loads the script and steps to the node's terminal
        // content. Tracing startIndex 0 and endIndex 2: node 0 runs and the index becomes 1. Node
        // 1 then runs with node 0's resulting state and table, the index becomes 2, and onFinish
        // receives node 1's end state.
        var node = scenario.Node(startIndex);
        var contentId = node.Terminal.ContentId;
        var scenarioScript = table.FindScenarioScript(node.Id, this);
        var step = scenarioScript.CreateProcedure(state);

        Action onLoad = ()=>{
            step.StepTo(contentId);
            if(++startIndex >= endIndex) {
                onFinish.Call(step.State, scenarioScript.Table);
            } else {
                RecursiveGetState(scenarioScript.Table, scenario, step.State, startIndex, endIndex, onFinish);
            }
        };

        scenarioScript.Load(0, onLoad);
    }

    #region action

    /// <summary>
    /// Raised from ScenarioStart with the script id and the script's name.
    /// </summary>
    public Action<string, string> OnScenarioStart {get;set;}

    /// <summary>
    /// Raised from WordStart with the word id and its text.
    /// </summary>
    public Action<int, string> OnWordStart {get;set;}

    public Action<int> OnWordWait {get;set;}

    public Action<int> OnWordEnd {get;set;}

    public Action<int> OnWordReserve {get;set;}

    public Action<IEnumerable<Option>> OnSelectStart{get;set;}

    public Action<float> OnWindowOpen {get;set;}

    public Action<float> OnWindowClose{get;set;}

    public Action<string, string> OnAutoSave{get;set;}
    
    public Action<Dictionary<string, string>> OnEventCall {get;set;}
    
    /// <summary>
    /// コールバックを伴うシーン移動イベント
    /// </summary>
    public Action<string> OnSwitchScene{get;set;}
    
    /// <summary>
    /// OnWaitAssetDownload and OnResumeGame are raised both by the wait counter and by Update when
    /// the asset cache starts or stops waiting.
    /// </summary>
    public Action OnWaitAssetDownload{get;set;}

    public Action OnResumeGame{get;set;}
    
    public Action OnTransitionStart{get;set;}
    
    public Action OnTransitionEnd{get;set;}

    #endregion

    #region config

    public float BGMVolume {
        get{ return SoundPlayer.GetVolume(BravonexSoundPlayer.Type.bgm); }
        set{ SoundPlayer.SetVolume(BravonexSoundPlayer.Type.bgm, value); }
    }

    public float SEVolume {
        get{ return SoundPlayer.GetVolume(BravonexSoundPlayer.Type.sound); }
        set{ SoundPlayer.SetVolume(BravonexSoundPlayer.Type.sound, value); }
    }

    public float VoiceVolume {
        get{ return VoicePlayer.VolumePreference; }
        set{ VoicePlayer.VolumePreference = value; }
    }

    private float windowOpacity = 1f;
    /// <summary>
    /// Kept in a field so the getter returns the last value set, which the setter also pushes to
    /// the window.
    /// </summary>
    public float WindowOpacity {
        get {
            return windowOpacity;
        }
        set {
            windowOpacity = value;
            mainCanvas.Window.Opacity = windowOpacity;
        }
    }

    /// <summary>
    /// Defaults to 0.1 in Awake.
    /// </summary>
    public float MessageDuration {
        get;set;
    }

    /// <summary>
    /// Stored on the auto player; OnCreate sets it to 1.
    /// </summary>
    public float AutoDuration {
        get {
            return VoicePlayer.AutoPlayer.duration;
        }
        set {
            VoicePlayer.AutoPlayer.duration = value;
        }
    }

    #endregion
    
    #region internal

    /// <summary>
    /// Resets the word and save positions to 0, so a save taken before the first word points at the
    /// start of the new script.
    /// </summary>
    public void ScenarioStart(ScriptTable.Script script) {
        scriptId = script.Id;
        scenarioId = script.Scenario.Id;
        label = script.Name;

        wordId = 0;
        saveContentId = 0;
        OnScenarioStart.Call(scriptId, label);
    }
    
    /// <summary>
    /// Each started word becomes the save position, so loading resumes at this word's content.
    /// </summary>
    public void WordStart(int wordId, int contentId, string attr, string speaker, string text) {
        this.wordId = wordId;
        this.saveContentId = contentId;
        this.speaker = speaker;
        this.text = text;
        OnWordStart.Call(wordId, text);
    }

    /// <summary>
    /// A local value change moves the save position one past the executing content, so loading does
    /// not resume before that change.
    /// </summary>
    public void LocalValueChanged(string valueName) {
        saveContentId = contentId + 1;
    }

    public void WordWait() {
        OnWordWait.Call(wordId);
    }

    public void WordEnd() {
        OnWordEnd.Call(wordId);
    }

    /// <summary>
    /// Tracks the executing content, which LocalValueChanged and the offset Save overloads read.
    /// </summary>
    public void ContentAwake (int contentId) {
        this.contentId = contentId;
    }

    /// <summary>
    /// Null keys and unknown keys both yield an empty string instead of throwing.
    /// </summary>
    public string GetReplace (string key) {
        if(key==null) return string.Empty;
        string val;
        if(!replaceText.TryGetValue(key, out val)) return string.Empty;
        return val;
    }

    private bool waitingForAsset;

    public void WaitForAssetDownload() {
        // Only the first of nested waits raises OnWaitAssetDownload, and only the call that brings
        // the count back to 0 raises OnResumeGame. Waiting twice and resuming once raises nothing
        // on that resume.
        if (assetWaitCount == 0) {
            OnWaitAssetDownload.Call();
        }
        assetWaitCount++;
    }

    public void ResumeFromAssetDownload() {
        assetWaitCount--;
        if (assetWaitCount == 0) {
            OnResumeGame.Call();
        }
    }

    #endregion
    
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened manager.
    /// </summary>
    public static NovelManager Instance { get; private set; }

    protected override void Awake() {
        base.Awake();
        Instance = this;
        assetWaitCount = 0;
        MessageDuration = 0.1f;
        waitingForAsset = false;
        replaceText = new Dictionary<string, string>();
    }

    /// <summary>
    /// Compares the asset cache's waiting flag with last frame's value. It raises
    /// OnWaitAssetDownload when the flag turns on and OnResumeGame when it turns off, then stores
    /// the flag for the next frame.
    /// </summary>
    void Update() {
        if (!waitingForAsset && BravonexAssetCache.Instance.Waiting) {
            OnWaitAssetDownload.Call();
        } else if (waitingForAsset && !BravonexAssetCache.Instance.Waiting) {
            OnResumeGame.Call();
        }
        waitingForAsset = BravonexAssetCache.Instance.Waiting;
    }

    #region prefab

    /// <summary>
    /// Builds the child objects the properties expose. The skip component lives on the voice object
    /// and calls Next on each skip tick, so skipping obeys the hidden-window check. The canvas sits
    /// at z -1 and takes the current ImageLayer.
    /// </summary>
    public override void OnCreate() {
        base.OnCreate();
        mainThread = Prefab<BravonexMainThread>.Create("Threads", gameObject);
        soundPlayer = Prefab<BravonexSoundPlayer>.Create("Sounds", gameObject);
        
        voicePlayer = Prefab<BravonexVoicePlayer>.Create("Voice", gameObject);
        skipPlayer = voicePlayer.gameObject.AddComponent<BravonexSkip>();
        skipPlayer.skip = ()=>{
            Next();
        };
        
        mainCanvas = Prefab<BravonexMainCanvas>.Create("MainCanvas", gameObject, new Vector3(0,0,-1));
        mainCanvas.LayerId = imageLayer;
        
        layerSet = Prefab<BravonexLayerSet>.Create("ObjectSet", gameObject);

        AutoDuration = 1f;
    }

    /// <summary>
    /// Order matters here. The filled texture needs the resolution set before this runs, and
    /// AssignRecord must follow the new State so its local values report to LocalValueChanged. Both
    /// happen before the first script is set on the thread and the screen is shown.
    /// </summary>
    void OnStart(string initialScenario, Action onStart) {
        MakeCacheDir();
        state = new State();
        CreateOneFilledTexture();
        LayerSet.Init();
        AssignRecord();
        var firstScenario = index.Table.FindScenarioScript(initialScenario, this);
        MainThread.SetScenario(firstScenario);
        mainCanvas.Screen.enabled = true;

        onStart.Call();
    }

    private BravonexMainThread mainThread;
    private BravonexSoundPlayer soundPlayer;
    private BravonexVoicePlayer voicePlayer;
    private BravonexLayerSet layerSet;
    private BravonexMainCanvas mainCanvas;
    private BravonexSkip skipPlayer;
    
    /// <summary>
    /// Registers on the current state's local values, so it must run again whenever state is
    /// replaced.
    /// </summary>
    void AssignRecord() {
        state.LocalValues.AddValueChangedCallback(LocalValueChanged);
    }

    /// <summary>
    /// Any previous texture is destroyed before a new one of the saturated screen size is made.
    /// Alpha8 keeps only alpha, and Color.black has alpha 1, so every pixel is fully opaque.
    /// </summary>
    void CreateOneFilledTexture() {
        if (oneFilledTexture != null ) {
            Destroy(oneFilledTexture);
        }
        oneFilledTexture = new Texture2D((int)SaturatedScreenSize.x, (int)SaturatedScreenSize.y, TextureFormat.Alpha8, false);
        oneFilledTexture.filterMode = FilterMode.Point;
        oneFilledTexture.wrapMode = TextureWrapMode.Clamp;
        var array = Enumerable.Repeat(Color.black, oneFilledTexture.width * oneFilledTexture.height).ToArray();
        oneFilledTexture.SetPixels(array);
        oneFilledTexture.Apply();
    }

    /// <summary>
    /// Every New overload ends in the last one; this form defaults encrypted to false.
    /// </summary>
    public static void New(string remoteRoot, string indexPath, Lib.VarTable globalState, Action<NovelManager> onAwake, Action onStart) {
        New(remoteRoot, indexPath, false, globalState, onAwake, onStart);
    }

    /// <summary>
    /// Wraps onAwake in a callback that returns the index's initial script unchanged.
    /// </summary>
    public static void New(string remoteRoot, string indexPath, bool encrypted, Lib.VarTable globalState, Action<NovelManager> onAwake, Action onStart) {
        New(remoteRoot
            , indexPath
            , encrypted
            , globalState
            , (novel, initScenario)=>{onAwake.Call(novel);return initScenario;}, onStart);
    }

    public static void New(string remoteRoot, string indexPath, Lib.VarTable globalStates, Func<NovelManager, string, string> callback, Action onStart) {
        New(remoteRoot, indexPath, false, globalStates, callback, onStart);
    }

    /// <summary>
    /// The manager is created at once, but the resolution, global states and start happen only
    /// after the index finishes loading. The callback receives the index's initial script name and
    /// returns the one to start, so it can redirect the start.
    /// </summary>
    public static void New(string remoteRoot, string indexPath, bool encrypted, Lib.VarTable globalStates, Func<NovelManager, string, string> callback, Action onStart) {
        var novel = Prefab<NovelManager>.Create ("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, encrypted, ()=>{
            novel.NormalResolution = novel.index.Resolution;
            novel.globalStates = globalStates;
            var initialScenario = callback(novel, novel.index.InitialScript);
            novel.OnStart(initialScenario, onStart);
        });
    }

    /// <summary>
    /// Defaults encrypted to false.
    /// </summary>
    public static void Load(string remoteRoot, string indexPath, Lib.VarTable globalStates, byte[] data, Action<NovelManager> onAwake, Action onStart) {
        Load(remoteRoot, indexPath, false, globalStates, data, onAwake, onStart);
    }

    /// <summary>
    /// Like New, but once the index is loaded the save data is restored through Load instead of
    /// starting the initial script. onAwake runs before the restore begins.
    /// </summary>
    public static void Load(string remoteRoot, string indexPath, bool encrypted, Lib.VarTable globalStates, byte[] data, Action<NovelManager> onAwake, Action onStart) {
        var novel = Prefab<NovelManager>.Create ("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, encrypted, ()=>{
            novel.NormalResolution = novel.index.Resolution;
            novel.globalStates = globalStates;
            onAwake.Call(novel);
            novel.Load(data, onStart);
        });
    }

    /// <summary>
    /// String-data form of the byte-array Load above, also defaulting encrypted to false.
    /// </summary>
    public static void Load(string remoteRoot, string indexPath, Lib.VarTable globalStates, string data, Action<NovelManager> onAwake, Action onStart) {
        Load(remoteRoot, indexPath, false, globalStates, data, onAwake, onStart);
    }

    public static void Load(string remoteRoot, string indexPath, bool encrypted, Lib.VarTable globalStates, string data, Action<NovelManager> onAwake, Action onStart) {
        var novel = Prefab<NovelManager>.Create ("NovelManager");
        novel.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), false, encrypted, ()=>{
            novel.NormalResolution = novel.index.Resolution;
            novel.globalStates = globalStates;
            onAwake.Call(novel);
            novel.Load(data, onStart);
        });
    }
    #endregion

}
