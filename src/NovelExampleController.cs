/*
 * Runs a scenario through NovelManager in a Unity scene. Awake rebuilds the variable table from
 * global.xml in persistent data. Start has NovelManager create or load a novel, and the shared
 * loadingFinished callback then stores it, fits the canvas camera to the screen and wires the
 * choice and scene-switch callbacks. Update maps mouse and keys to paging, skipping, window,
 * auto-play, save/load and choice calls, and waits until the novel field is set. Variables are
 * written back to global.xml on a scene switch and on quit, and game saves go to test.dat.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using Bravonex.Scenario;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Option = Bravonex.Scenario.Option;

// NovelManager のサンプルスクリプトです。
public class NovelExampleController : MonoBehaviour
{
  // シナリオが置かれている場所の URL
  [SerializeField]
  private string remoteRoot = "http://localhost";

  // index.xml への URL
  [SerializeField]
  private string indexPath = "index.xml";

  // 暗号化シナリオ再生を利用するなら true にします。
  [SerializeField]
  private bool encrypted;

  // 保存データを使って開始したい場合利用します。
  [SerializeField]
  private bool loadFromFile;

  // 全てのキャッシュを初期化して始めたいときに利用します。
  [SerializeField]
  private bool deleteCache;

  // 開始スクリプト
  [SerializeField]
  private string startScript = string.Empty;

  // タップでスキップするモードのためのフラグ
  [SerializeField]
  private bool tapToSkipMode;

  // ノベルマネージャー
  private NovelManager novel;

  // 選択肢選択用デリゲート
  private List<System.Action> choose;

  // 通常変数を取り扱うテーブル
  private VarTable variables;

  // バックログを管理するオブジェクト
  private BacklogManager backlog;

  /// <summary>
  /// Letterboxes the novel: it fits the largest rectangle with the aspect of SaturatedScreenSize
  /// into the screen and centres it. It needs novel to be set, so it is only called from
  /// loadingFinished.
  /// </summary>
  private void AdjustSize()
  {
    var saturatedScreenSize = novel.SaturatedScreenSize;
    Rect assetBroadcastRect;

    // True when the screen is taller than the target aspect. For example, with a 1080x1920 screen
    // and a 16x9 target, 1920*16 - 1080*9 = 21000 > 0, so y = 21000*0.5/16 = 656.25 and height =
    // 1080*9/16 = 607.5, leaving equal bands of 656.25 above and below.
    if (Screen.height * saturatedScreenSize.x - Screen.width * saturatedScreenSize.y > 0)
    {
      // 画面が縦長の場合は、横幅に合わせて上下に余白を取り、中央に寄せるよ。
      assetBroadcastRect
        = new Rect(
            0,
            (Screen.height * saturatedScreenSize.x - Screen.width * saturatedScreenSize.y) * 0.5f / saturatedScreenSize.x,
            Screen.width,
            Screen.width * saturatedScreenSize.y / saturatedScreenSize.x);
    }
    else
    {
      // 画面が横長の場合は、高さに合わせて左右に余白を取り、中央に寄せるよ。
      assetBroadcastRect
        = new Rect(
            (Screen.width * saturatedScreenSize.y - Screen.height * saturatedScreenSize.x) * 0.5f / saturatedScreenSize.y,
            0,
            Screen.height * saturatedScreenSize.x / saturatedScreenSize.y,
            Screen.height);
    }

    // 増減後の大きさを画面相対の座標系に変換して設定し直すよ。
    assetBroadcastRect.x /= Screen.width;
    // Camera.rect takes viewport values from 0 to 1. For the example above, y becomes 656.25/1920,
    // which is about 0.342.
    assetBroadcastRect.y /= Screen.height;
    assetBroadcastRect.width /= Screen.width;
    assetBroadcastRect.height /= Screen.height;

    // The canvas camera, which shows the novel on the screen, draws into that part of it.
    novel.MainCanvas.Camera.rect = assetBroadcastRect;
  }

  private void Awake()
  {
    // Created here, before any loading, so that Update can read choose.Count while novel is still
    // null.
    choose = new List<Action>();

    // シナリオファイルで利用する変数を初期化
    var vartablepath = Application.persistentDataPath + "/global.xml";
    // With no saved file, the scenario starts from an empty variable table.
    if (FileUtils.Exists(vartablepath))
    {
      byte[] varBytes = FileUtils.ReadAllBytes(vartablepath);
      variables = new VarTable(varBytes);
    }
    else
    {
      variables = new VarTable();
    }

    // Runs in Awake, so the cache is cleared before Start asks NovelManager to fetch anything.
    if (deleteCache) NovelManager.DeleteCache();
  }

  private void Start()
  {
    // Shared by all three loading paths. The novel field stays null until this callback runs.
    Action<NovelManager> loadingFinished = novelManager =>
    {

      novel = novelManager;

      // 画面に適合するように画像全体のレイアウトを調整します。
      AdjustSize();

      // 適当なタイミングでスクリプトのテキストスピードを変更できます。
      novel.MessageDuration = 0.03f;

      // 適当なタイミングでウィンドウの透明度を下げられます
      novel.WindowOpacity = 0.7f;

      // 文章中の変数を適当な文章に置き換えます。
      novel.Replace("foo", "Kokoro Pyon Pyon");

      // Each new selection replaces the list, so index i always refers to the current options and
      // maps to key Alpha(i+1) in Update.
      novel.OnSelectStart = options =>
      {
        Debug.Log("select detected.");

        // 選択肢をオブジェクトに登録します。
        choose.Clear();
        foreach (var op in options)
        {
          Debug.Log(op.Text);
          choose.Add(op.Call);
        }
      };

      novel.OnWaitAssetDownload = () => Debug.Log("wait");
      novel.OnResumeGame = () => Debug.Log("resume");

      // Variables are saved before the level loads, so the next scene's Awake can read them back
      // from global.xml.
      novel.OnSwitchScene = name =>
      {
        byte[] varbin = variables.ToBytes();
        FileUtils.WriteAllBytes(Application.persistentDataPath + "/global.xml", varbin);
        Application.LoadLevel(name);
      };
    };

    // Resumes from test.dat, the file the F1 key writes. That file has to exist already.
    if (loadFromFile)
    {
      var data = FileUtils.ReadAllBytes(Application.persistentDataPath + "/test.dat");
      NovelManager.Load(remoteRoot, indexPath, encrypted, variables, data, loadingFinished, null);
    }
    else
    {
      // The callback ignores defaultStartScript and returns the configured startScript, which
      // overrides the entry point given by the index.
      if (startScript.Length != 0)
      {
        // リモートにあるシナリオを指定のスクリプトから再生する場合
        NovelManager.New(
            remoteRoot,
            indexPath,
            encrypted,
            variables,
            (_novelManager, defaultStartScript) =>
            {
              loadingFinished(_novelManager);
              return startScript;
            },
            null);
      }
      else
      {
        // リモートにあるシナリオを再生する場合
        NovelManager.New(
            remoteRoot,
            indexPath,
            encrypted,
            variables,
            loadingFinished,
            null);
      }
    }
  }

  // ページめくり
  private void OnTap()
  {
    // Pages forward only once the novel exists and only while MainThread.Backlog is null.
    if (novel != null && novel.MainThread.Backlog == null)
    {
      novel.Next();
    }
  }

  private void Update()
  {
    // In this mode, holding the button skips and releasing it stops. Otherwise a click pages
    // forward.
    if (tapToSkipMode)
    {
      if (Input.GetMouseButtonDown(0))
      {
        if (novel != null && !novel.IsSkipping)
        {
          novel.Skip();
        }
      }
      if (Input.GetMouseButtonUp(0))
      {
        if (novel != null && novel.IsSkipping)
        {
          novel.StopSkip();
        }
      }
    }
    else
    {
      // タッチにも反応して欲しいならデバイス使ってもっと拡張するのが吉
      if (Input.GetMouseButtonDown(0))
      {
        OnTap();
      }
    }

    // The keys below act on the novel, which exists only once loading has finished.
    if (novel == null) return;

    // ウィンドウ透明度を下げたい場合
    if (Input.GetKeyDown(KeyCode.Alpha8))
    {
      // No clamping is done here. Any range limit is left to the WindowOpacity setter.
      novel.WindowOpacity -= 0.1f;
    }

    // ウィンドウ透明度を上げたい場合
    if (Input.GetKeyDown(KeyCode.Alpha9))
    {
      novel.WindowOpacity += 0.1f;
    }

    // ウィンドウを表示/非表示にしたい場合
    if (Input.GetKeyDown(KeyCode.Space))
    {
      novel.WindowVisible = !novel.WindowVisible;
    }

    if (Input.GetKeyDown(KeyCode.F7))
    {
      // Toggles the window through HideWindow and ShowWindow instead of flipping WindowVisible as
      // Space does.
      if (novel.WindowVisible)
      {
        novel.HideWindow();
        Debug.Log("hide window");
      }
      else
      {
        novel.ShowWindow();
        Debug.Log("show window");
      }
    }

    if (Input.GetKeyDown(KeyCode.F8))
    {
      if (novel.IsAutoPlaying)
      {
        novel.StopAuto();
        Debug.Log("stop auto");
      }
      else
      {
        novel.AutoPlay();
        Debug.Log("start auto");
      }
    }


    if (Input.GetKeyDown(KeyCode.F1))
    {
      // Overwrites the single save slot that F2 and loadFromFile read.
      var data = novel.SaveByte();
      FileUtils.WriteAllBytes(Application.persistentDataPath + "/test.dat", data);
      Debug.Log("saved");
    }

    // ロードテスト
    if (Input.GetKeyDown(KeyCode.F2))
    {
      var data = FileUtils.ReadAllBytes(Application.persistentDataPath + "/test.dat");
      novel.Load(data, () => Debug.Log("loaded"));
    }

    // 選択肢テスト
    KeyCode[] optionKeys_ = {
      KeyCode.Alpha1,
      KeyCode.Alpha2,
      KeyCode.Alpha3,
      KeyCode.Alpha4,
      KeyCode.Alpha5,
    };
    // At most five options can be chosen from the keyboard, and the i < choose.Count check ignores
    // keys that have no option.
    for (int i = 0; i < optionKeys_.Length; ++i)
    {
      if (i < choose.Count && Input.GetKeyDown(optionKeys_[i]))
      {
        choose[i].Call();
      }
    }

    // 左 Ctrl を押され始めたらスキップを開始します。押しっぱなしにしていればずっとスキップし続けます。
    if (Input.GetKeyDown(KeyCode.LeftControl))
    {
      // Works like tapToSkipMode, but is driven by holding left Ctrl.
      if (novel != null && !novel.IsSkipping)
      {
        novel.Skip();
      }
    }

    // 左 Ctrl を押しおわったらスキップを抜けます。
    if (Input.GetKeyUp(KeyCode.LeftControl))
    {
      if (novel != null && novel.IsSkipping)
      {
        novel.StopSkip();
      }
    }
  }

  private void OnApplicationQuit()
  {
    // Writes the same file that the scene-switch callback writes, so variables survive between
    // sessions.
    byte[] varbin = variables.ToBytes();
    FileUtils.WriteAllBytes(Application.persistentDataPath + "/global.xml", varbin);
  }
}
