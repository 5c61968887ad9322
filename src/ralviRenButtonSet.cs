/*
 * Acts as a one-of-many selector over the child Buttons: the button at index Value is
 * non-interactable and all others are interactable. A click sets Value and then raises
 * OnUserValueChanged; setting Value from code does not raise it.
 */
using UnityEngine;

public class ralviRenButtonSet : MonoBehaviour
{
    private int _value;
    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            SetButton();
        }
    }
    public System.Action<int> OnUserValueChanged;

    // Use this for initialization
    void Awake()
    {
        SetButton();
        var i = 0;
        foreach(var b in GetComponentsInChildren<UnityEngine.UI.Button>())
        {
            // A fresh copy on each pass, so each listener keeps its own index instead of the final
            // value of i.
            var j = i;
            b.onClick.AddListener(() =>
            {
                this.Value = j;
                if(OnUserValueChanged != null)
                {
                    OnUserValueChanged(j);
                }
            });
            i++;
        }
    }
    void SetButton()
    {
        var i = 0;
        foreach (var b in base.GetComponentsInChildren<UnityEngine.UI.Button>())
        {
            // Example: with three buttons, Value 1 disables the second; a Value outside 0..2
            // leaves all three enabled.
            if(this._value == i)
            {
                b.interactable = false;
            }
            else
            {
                b.interactable = true;
            }
            i++;
        }
    }
}
