/*
 * Holds one message window. Its position and transform come from a counted ActionVariables
 * registered with this component as setter, and its text layout comes from a MessageGenerator
 * built from the window style. Add allocates message components through the current iterator and
 * returns the actions that show them, grouped. Clear destroys the child objects and restarts the
 * iterator, and ClearIf skips the clear on its first call. OnCreate must run before Variables is
 * used, and Style must be set before Add or Clear.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using ObjectModel;

using Bravonex.Record;
using Bravonex.Helper;
using Bravonex.Class;

public class BravonexTextContainer : BravonexBehaviour, ActionVariables.Setter, Bravonex.Prefabable {

    private IWindowStyle                      style;
    private Rect                              area;
    private RefCounter<ActionVariables>       variables;
    private bool                              clearNext = false;

    private AnimeMessage                      waitAnime;

    private MessageGenerator                  generator;
    private MessageGenerator.MessageIterator  iterator;

    public void DestroySelf() {
        if (this != null) {
            name = "__trashed__";
            BravonexBehaviour.Destroy(gameObject);
        }
    }
    
    public IEnumerable<ActionBehaviour> Add(IEnumerable<IMessageComponentArray> array) {
        // The wait animation is appended after the given components. It stays null unless a style
        // with a WaitImage has been set.
        var a = iterator.AllocateMessages(array.Concat(new [] {waitAnime} ));
        return generator.CreateActionByGroup(a, gameObject, Manager.MessageDuration);
    }

    // Prefabable
    public void OnCreate() {
        variables = new RefCounter<ActionVariables>();
        Variables = new ActionVariables(name);
    }

    void OnDestroy() {
        variables.Item = null;
    }
    
    public IWindowStyle Style {
        set {
            Vector2 origin;
            // The window position is scaled by 0.01 here, the inverse of the factor of 100 that
            // SetPosition applies.
            Variables.AddPosition("__window__", out origin).Call(value.Position * 0.01f);
            Variables.Refresh();

            area = value.Message.GetRect();
            generator = new MessageGenerator(area, value.MaxLines);
            iterator = generator.CreateIterator();
            
            // Without a WaitImage, the previous wait animation is kept.
            if (value.WaitImage != null) {
                AnimeSprite sprite = new AnimeSprite(value.WaitImage, Manager);
                waitAnime = new AnimeMessage(sprite, value.WaitPosition);
            }
        }
    }

    public bool WindowVisible {
        set {
            var texts = GetComponentsInChildren<BravonexText>();
            foreach (var text in texts) {
                text.WindowVisible = value;
            }
            
            var animes = GetComponentsInChildren<BravonexTextAnime>();
            foreach (var anime in animes) {
                anime.WindowVisible = value;
            }
        }
    }

    public void Clear() {
        foreach (Transform child in transform) {
            child.name = "__destroy__";
            // Children are renamed because Destroy takes effect only at the end of the frame.
            Destroy(child.gameObject);
        }
        iterator = generator.CreateIterator();
    }

    /// <summary>
    /// The first call only sets the flag, and every later call clears the window, until ClearNext
    /// sets the flag to false again.
    /// </summary>
    public void ClearIf() {
        if (clearNext) Clear();
        clearNext = true;
    }

    public void EnableText(int groupId) {
        foreach (Transform t in transform) {
            // Shows only the child named after the group: groupId 3 keeps the child named "3"
            // active and deactivates the rest.
            t.gameObject.SetActive(t.name == groupId.ToString());
        }
    }

    public bool ClearNext {
        set { clearNext = value; }
    }

    public int Identifier { get { return GetInstanceID(); } }

    public virtual ActionVariables Variables {
        get {
            return variables.Item;
        }
        set {
            variables.Item = value;
            Variables.SetCallback(this);
            Variables.Refresh();
        }
    }

    /// <summary>
    /// Positions arrive in scaled units and are multiplied by 100 before assignment. This and the
    /// other Set methods always return false.
    /// </summary>
    public bool SetPosition(Vector2 pos) {
        transform.AssignPosition(pos * 100);
        return false;
    }

    public bool SetScale(Vector2 size) {
        transform.AssignScale(size);
        return false;
    }

    public bool SetRotate(Vector3 angle) {
        var rot = Quaternion.identity;
        rot.eulerAngles = angle;
        transform.localRotation = rot;
        return false;
    }

    public bool SetColor(Color col) {
        return false;
    }

    public bool SetIndex(int index) {
        return false;
    }

    public void OnVariablesUpdate() {}
}
