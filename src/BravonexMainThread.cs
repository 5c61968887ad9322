/*
 * Runs the main script of a scenario and keeps the playback history as a list of recorded Scenario
 * entries, each holding nodes for the scripts played. SetScenario either opens a new history entry
 * or appends a node to the newest one, then builds a step procedure and plays it through
 * IterativeStepPlay. JumpTo replaces the whole history and rebuilds playback from the state
 * recorded for its last node. A lock flag gates CallBacklog, which disables this component while a
 * BacklogManager reads the history, until CloseBacklog.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.XML.Scenario;
using Save = Bravonex.Record.Save;

public class BravonexMainThread : BravonexThread, Bravonex.Prefabable {

    // Scenarioはソース，
    // recordScenarioはそれを元に履歴情報を保管するスタックとなる
    private ScriptParser            scriptParser;
    private List<Scenario>          recordScenario;

    private bool                    isBacklogLocked;
    private StepProcedure           step;

    public override string Name {
        get { return Utility.MainThreadName; }
    }

    /// <summary>
    /// Writes to the newest node of the newest history entry. Last() throws on an empty list, so a
    /// scenario must have been set or jumped to first.
    /// </summary>
    public Point Terminal {
        set {
            recordScenario.Last().LastNode.Terminal = value;
        }
    }

    public ScriptParser Script {
        get { return scriptParser; }
    }

    public void LockBacklog() {
        isBacklogLocked = true;
    }

    public void UnlockBacklog() {
        isBacklogLocked = false;
    }

    //　Scenario setter
    public void SetScenario(ScriptParser scriptParser) {

        // Sub-threads are skipped to their end rather than destroyed outright before the new
        // script starts.
        foreach(var subthread in GetComponents<BravonexSubThread>()){
            subthread.Skip();
        }

        Script script;
        
        // A new history entry starts when nothing is loaded or the scenario Id differs. For
        // example, switching from scenario 3 to scenario 4 records a Save at point (4, parser Id,
        // 0), while another script inside scenario 3 is appended as a node.
        if (this.scriptParser == null || this.scriptParser.Scenario.Id != scriptParser.Scenario.Id) {
            var point = new Point (scriptParser.Scenario.Id, scriptParser.Id, 0);
            var save  = new Save (point, Manager.State);
            var ns    = new Scenario(save);
            recordScenario.Add(ns);
            script    = ns.FirstNode;
        }
        else {
            script = new Script (scriptParser.Id);
            recordScenario.Last ().AddNode(script);
        }

        this.scriptParser = scriptParser;

        // The running play is interrupted before it is replaced, and the new procedure is built
        // from the current Manager.State.
        if (PlayAction != null) PlayAction.Interrupt();
        step       = this.scriptParser.CreateProcedure(Manager.State);
        PlayAction = new IterativeStepPlay (step);
        this.scriptParser.Load(1, null);
    }

    /// <summary>
    /// The passed list becomes the history itself, not a copy, so later SetScenario or Clear calls
    /// change the caller's list.
    /// </summary>
    public void JumpTo(List<Scenario> recordScenario, int contentId, Action onFinish) {

        foreach(var subthread in GetComponents<BravonexSubThread>()){
            Destroy(subthread);
        }

        this.recordScenario = recordScenario;
        var recordScript    = recordScenario.Last().LastNode;
        // The initial state is requested for the last node index, NodesCount - 1. All rebuilding
        // happens inside this callback.
        Manager.GetInitialState(recordScenario.Last(), recordScenario.Last().NodesCount - 1, (table, initState) => {
            scriptParser        = table.FindScenarioScript(recordScript.Id, Manager);
            step                = scriptParser.CreateProcedure(initState);
            PlayAction          = new IterativeStepPlay (step);
            // StepTo runs only after loading finishes. Then the backlog is unlocked and the
            // manager state is set, with onFinish passed on to SetState.
            scriptParser.Load(1, () => {
                step.StepTo (contentId);
                isBacklogLocked = false;

                Manager.SetState(step.State, scriptParser.Table, onFinish);
            });
        });


    }

    /// <summary>
    /// Yields one element per history entry, produced lazily by Select.
    /// </summary>
    public IEnumerable<System.Xml.Linq.XElement> XMLWrite() {
        return recordScenario.Select(nodeGroup => nodeGroup.Write());
    }

    public void Clear() {
        scriptParser = null;
        isBacklogLocked = false;
        // Each sub-thread is renamed and disabled before Destroy, which Unity defers to the end of
        // the frame. This stops it updating at once and keeps FindThread from matching its old
        // name.
        foreach (var child in GetComponents<BravonexSubThread>()){
            child.SetName("__transhed__");
            child.enabled = false;
            Destroy(child);
        }
        recordScenario.Clear();
    }


    public void Play() {
        gameObject.SetActive(true);
    }

    public void Pause() {
        // GetComponents<BravonexThread> returns this main thread as well as every sub-thread.
        foreach(var thread in GetComponents<BravonexThread>()){
            if (thread.PlayAction != null) thread.PlayAction.Interrupt();
        }
        gameObject.SetActive(false);
    }

    private Bravonex.BacklogManager backlog;

     public Bravonex.BacklogManager Backlog {
        get { return backlog; }
    }

    public Bravonex.BacklogManager CallBacklog() {
        // Returns null while the backlog is locked, so only one backlog is opened at a time.
        if (isBacklogLocked) return null;

        LockBacklog();
        // Disabling stops Unity from calling Update, so the main play action freezes while the
        // backlog is open.
        enabled = false;

        return backlog = new Bravonex.BacklogManager(Manager, recordScenario, step);
    }

    public void CloseBacklog() {
        backlog = null;
        enabled = true;
        UnlockBacklog();
    }

    void Awake() {
        recordScenario = new List<Scenario>();

        isBacklogLocked = false;
    }

    public void OnCreate() {}
}
