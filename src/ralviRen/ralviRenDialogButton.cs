/*
 * Instantiates a button prefab under the parent, routes its click to onClick and sets the label of
 * its first child Text. Returns the prefab's ralviRenDialogButton component, which is null if the
 * prefab lacks one.
 */
using UnityEngine;
using ralviRen;
using System;
using UnityEngine.UI;

namespace ralviRen
{
    public class ralviRenDialogButton : MonoBehaviour
    {
        public static ralviRenDialogButton Create(GameObject parentObject, GameObject prefab, string title, Action onClick)
        {
            var obj = ralviRenTools.AddChild(parentObject, prefab);
            var button = obj.GetComponent<Button>();
            button.onClick.AddListener(() => onClick());
            button.GetComponentInChildren<Text>().text = title;
            return obj.GetComponent<ralviRenDialogButton>();
       }
    }
}
