using UnityEngine;

/// <summary>
/// 親オブジェクトに、Modal機能付きのキャンバスがついているのが前提。
///
/// モーダルパネルの基底クラスです。
/// このクラスを継承させることで、どんなタイプのウインドウでも
/// モーダルパネル化させる事ができます。
///
/// 基本的にインスペクタ上でコンポーネントを
/// ウインドウにアタッチして利用してください。
/// </summary>
public class ModalPanelBase : MonoBehaviour
{
    /// <summary>
    /// Runs from OnDestroy, whichever way the panel is destroyed.
    /// </summary>
    public System.Action OnClose { get; set; }

    /// <summary>
    /// Overrides must call enableInteractAct, or the block screen stays forever.
    /// </summary>
    protected virtual void OnAwake(System.Action enableInteractAct)
    {
        // ウィンドウが操作可能になるまで
        // モーダルパネルを機能させます
        enableInteractAct();
    }

    // 子クラスで継承可能
    protected virtual void OnDying(System.Action destroyAct)
    {
        // ウィンドウ破棄
        destroyAct();
    }

    public void Close()
    {
        OnDying(() => Destroy(gameObject));
    }

    public void Close(System.Action onFinished)
    {
        OnDying(() =>
        {
            onFinished();
            Destroy(gameObject);
        });
    }

    void OnDestroy()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }

    // ウィンドウ開始初期化(GameObject.Instancieしたあと)
    void Awake()
    {
        // Needs a ralviRenRoot in the scene, or Block throws.
        var block = ralviRenTouchBlockScreen.Block();
        // ウィンドウが完全に開き終わるまで、ブロックスクリーンを表示
        OnAwake(() =>
        {
            Destroy(block);
        });
    }
}
