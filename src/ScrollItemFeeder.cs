/*
 * Base class that fills a container with one prefab instance per data item. AddItem instantiates
 * ItemPrefab under Container, stores the instance with its item and fills it. SetValues copies
 * each public string or Texture2D field into the child Text or Image looked up by that field's
 * name. Subclasses can override InitPrefab to change how an instance is filled, and UpdateItems
 * re-applies it to every stored instance.
 */
using UnityEngine;
using System.Collections.Generic;
using LanmeTia.Reflection;
using LanmeTia.GameObjects;

public abstract class ScrollItemFeeder<T> : MonoBehaviour
{
    public GameObject ItemPrefab;
    public MonoBehaviour Container;

    protected struct Data
    {
        public T content;
        public GameObject instance;

        public Data(T content, GameObject instance)
        {
            this.content = content;
            this.instance = instance;
        }
    }

    /// <summary>
    /// Kept in add order; it is the only record of which instances Clear must destroy.
    /// </summary>
    protected List<Data> Items = new List<Data>();

    public void Clear()
    {
        foreach(var item in Items)
        {
            Destroy(item.instance);
        }
        // Destroy takes effect at the end of the frame, but the list is emptied at once.
        Items.Clear();
    }

    public void UpdateItems()
    {
        foreach(var item in Items)
        {
            InitPrefab(item.instance, item.content);
        }
    }

    protected virtual void InitPrefab(GameObject target, T item)
    {
        SetValues(target, item);
    }

    public void AddItems(IEnumerable<T> items)
    {
        foreach(var item in items)
        {
            AddItem(item);
        }
    }

    public void AddItem(T item)
    {
        var instance = ralviRen.ralviRenTools.AddChild(Container.gameObject, ItemPrefab);
        Items.Add(new Data(item, instance));
        InitPrefab(instance, item);
    }

    protected void SetValues(GameObject target, T item)
    {
        // Only public fields are read; fields of any type other than string or Texture2D are
        // skipped.
        foreach(var field in item.LUGetType().GetFields())
        {
            var key = field.Name;
            // stringならtextにキーをあわせてラベルをセット
            if(field.FieldType == typeof(string))
            {
                var value = field.GetValue(item) as string;
                SetString(target, key, value);
            }
            // Texture2DならImage.SpriteにセットしてImageに表示
            else if(field.FieldType == typeof(Texture2D))
            {
                var value = field.GetValue(item) as Texture2D;
                SetTexture(target, key, value);
            }
        }
    }

    protected void SetTexture(GameObject target, string key, Texture2D value)
    {
        if(string.IsNullOrEmpty(key) == false && value != null)
        {
            var image = target.GetComponentInChildren<UnityEngine.UI.Image>(key);
            // Builds a new Sprite that covers the whole texture with a centered pivot; a 256x128
            // texture gives Rect(0, 0, 256, 128).
            image.sprite = Sprite.Create(value, new Rect(0, 0, value.width, value.height), new Vector2(0.5f, 0.5f));
        }
    }

    protected void SetString(GameObject target, string key, string value)
    {
        // Null or empty strings are skipped, so the label keeps its previous text.
        if(string.IsNullOrEmpty(value) == false && string.IsNullOrEmpty(key) == false)
        {
            var label = target.GetComponentInChildren<UnityEngine.UI.Text>(key);
            if(label)
            {
                label.text = value;
            }
        }
    }
}
