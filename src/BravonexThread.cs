/*
 * Runs step players as components on one GameObject. BravonexThread ticks its current player every
 * frame, and BravonexSubThread adds a queue so that players set later run in turn. AddThread and
 * FindThread create and look up sibling thread components by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Bravonex.Scenario;

public class BravonexSubThread : BravonexThread {

    private string _name;
    public override string Name {
        get { return _name; }
    }

    private Queue<IStepPlayer> actionQueue;

    /// <summary>
    /// Only the first assignment starts playing, and every later one is queued. OnEnd pulls the
    /// next player when the current one ends.
    /// </summary>
    public override IStepPlayer PlayAction {
        get { return base.PlayAction; }
        set {
            if (actionQueue == null) {
                actionQueue = new Queue<IStepPlayer>();
                base.PlayAction = value;
                base.PlayAction.AddCallBack(OnEnd);
            }
            else {
                actionQueue.Enqueue(value);
            }
        }
    }

    public void SetName(string _name) {
        this._name = _name;
    }

    /// <summary>
    /// Repeats until PlayAction is null, which OnEnd sets once the queue is empty.
    /// </summary>
    public void Skip() {
        while (base.PlayAction != null) {
            base.PlayAction.Skip();
        }
    }

    void OnEnd() {
        if (actionQueue.Count > 0) {
            base.PlayAction = actionQueue.Dequeue();
            base.PlayAction.AddCallBack(OnEnd);
        }
        else{
            base.PlayAction = null;
            // With the queue empty, the sub-thread destroys itself.
            Destroy(this);
            _name = "__Destroyed__";
        }
    }
}

public abstract class BravonexThread : BravonexBehaviour  {

    private IStepPlayer playAction;

    public abstract string Name { get; }

    public virtual IStepPlayer PlayAction {
        get { return playAction; }
        set { playAction = value; }
    }

    public int Index {
        get { return playAction.RecordIndex; }
    }

    public BravonexThread AddThread(string _name) {
        var thread = gameObject.AddComponent<BravonexSubThread>();
        thread.SetName(_name);
        return thread;
    }

    public BravonexThread FindThread(string _name) {
        var threads = gameObject.GetComponents<BravonexThread>();
        return threads.FirstOrDefault(thread => thread.Name == _name);
    }

    void Update() {
        try {
            if (playAction != null) playAction.Update();
        }
        catch (Exception e) {
            Debug.LogException(e);
            enabled = false;
        }

    }

}
