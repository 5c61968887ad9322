/*
 * Rebuilds a navigable backlog from recorded scenario nodes. The current node is replayed to its
 * end, older nodes are rebuilt lazily on request, and newer nodes are produced by following goto
 * contents. Each older node needs the terminal state of the node before it, so loading one
 * backward part can chain loads further back, and parts already built are cached. Forward parts
 * append records to the scenario list through delegates that the manager installs on the current
 * part and that are passed along the chain. Every part turns its contents into backlog items whose
 * load and jump actions replay or jump to that content.
 */
namespace Bravonex
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	
	using Bravonex.Helper;
	using Bravonex.Scenario;
	using Bravonex.Record;
	using Bravonex.Class;
	using Bravonex.XML.Scenario;
	using Save = Bravonex.Record.Save;
	
	public class BacklogManager
	{
		private NovelManager novel;
		private ConstantValueTable table;
		private List<Record.Scenario> scenarios;
		
		/// <summary>
		/// For each scenario, the number of backward nodes it and all later scenarios hold: the
		/// node count summed from the end, minus one for the current node. Entries of zero or less
		/// are dropped, which can only trim the tail, so the remaining entries still line up with
		/// scenarios by index.
		/// </summary>
		private List<int> nodeCounts;
		/// <summary>
		/// Total nodes minus one, i.e. how many parts precede the current one; part indices run
		/// from 0 for the oldest node up to this value for the current part.
		/// </summary>
		private int backwardCount;
		/// <summary>
		/// Indexed by backward distance, 0 being the node just before the current one; slots not
		/// yet loaded hold null.
		/// </summary>
		private List<_BackwardLog> backwardLogList;
		
		private _CurrentLog currentPart;
		
		/// <summary>
		/// Forward parts in the order LoadNext created them.
		/// </summary>
		private List<_ForwardLog> forwardLogList;
		
		public BacklogManager(
			NovelManager novel,
			List<Record.Scenario> _scenario,
			StepProcedure step)
		{
			this.novel = novel;
			this.scenarios = new List<Record.Scenario>(_scenario);
			
			// 最後に追加した内容から逆順に調べる。
			
			backwardCount = -1;
			// The Select mutates backwardCount and only runs when ToList enumerates it, so
			// backwardCount is final only after this statement. Example: node counts [2, 3] give
			// running values 2 then 4, so nodeCounts is [4, 2] and backwardCount is 4.
			this.nodeCounts = _scenario
				.Reverse<Record.Scenario>()
				.Select(group => backwardCount += group.NodesCount)
				.Where(c => c > 0)
				.Reverse()
				.ToList();
			
			this.backwardLogList = new List<_BackwardLog>(backwardCount);
			
			this.forwardLogList = new List<_ForwardLog>();
			
			// One loader slot per backward index, so concurrent requests for the same node share a
			// single load.
			this.backwardLoadFunction = Enumerable.Repeat<LoadBackwardFunction>(null, backwardCount).ToList();
			
			this.table = novel.Index.Table;
			
			Record.Scenario last = scenarios.Last();
			// The current part is the last recorded node of the last scenario and takes the
			// highest part index.
			this.currentPart = new _CurrentLog(
				this,
				backwardCount,
				last.Id,
				last.LastNode,
				step);
			
			currentPart.AddToContainer = (forePart) => {
				forwardLogList.Add(forePart);
			};
			// Called by a forward part when it follows a goto: marks the goto's point as terminal
			// of the latest node, then appends the destination either as a new node of the same
			// scenario or as a new scenario started from the save.
			currentPart.AddRecord = (terminal, save) => {
				scenarios.Last().Scripts.Last().Terminal = terminal;
				
				if(save.Point.ScenarioId == scenarios.Last().Id)
				{
					Script node = new Script(save.Point.ScriptId);
					scenarios.Last().AddNode(node);
					return node;
				}
				else
				{
					Record.Scenario scenario = new Record.Scenario(save);
					scenarios.Add(scenario);
					return scenario.FirstNode;
				}
			};
			
			currentPart.HasPrev = backwardCount > 0;
			if(currentPart.HasPrev)
				currentPart._LoadPrev = (_onFinish) => {
					LoadBackward(0, _onFinish);
				};
		}
		
		public void Close()
		{
			novel.MainThread.CloseBacklog();
		}
		
		public int BackwardCount {
			// Counts list slots, including null placeholders for indexes not loaded yet.
			get { return BackwardLogList.Count(); }
		}
		
		public ICurrentLog CurrentLog {
			get { return currentPart; }
		}
		
		public IEnumerable<IBackwardLog> BackwardLogList {
			get {
				return backwardLogList.Cast<IBackwardLog>();
			}
		}
		
		public IEnumerable<IForwardLog> ForwardLogList {
			get {
				return forwardLogList.Cast<IForwardLog>();
			}
		}
		
		public IEnumerable<ILog> CreateList()
		{
			// Backward parts are stored newest first, so reversing them gives oldest-to-newest
			// order ahead of the current and forward parts.
			return backwardLogList.Cast<ILog>().Reverse()
				.Concat(Enumerable.Repeat(currentPart, 1))
				.Concat(forwardLogList.Cast<ILog>());
		}
		
		public IBackwardLog LastBackwardLog {
			// Falls back to the current part while nothing older has been loaded.
			get { return BackwardLogList.LastOrDefault() ?? currentPart; }
		}
		
		public IForwardLog LastForwardLog {
			get { return ForwardLogList.LastOrDefault() ?? currentPart; }
		}
		
		/// <summary>
		/// Index 0 is the current part and index k maps to backwardLogList[k - 1]; the result is
		/// null when that slot is only a placeholder.
		/// </summary>
		public IBackwardLog BackwardLog(int index)
		{
			if(index < 0 || index - 1 >= backwardLogList.Count)
				throw new IndexOutOfRangeException();
			IBackwardLog inspectee;
			if(index == 0) {
				inspectee = currentPart;
			}
			else
				inspectee = backwardLogList[index - 1];
			return inspectee;
		}
		
		public IForwardLog ForwardLog(int index)
		{
			if(index < 0 || index - 1 >= forwardLogList.Count)
				throw new IndexOutOfRangeException();
			return index == 0
				? currentPart
				: forwardLogList[index - 1];
		}
		
		/// <summary>
		/// Loads the backward part for one fixed index and hands the result to every action added
		/// to its callback.
		/// </summary>
		private class LoadBackwardFunction
		{
			private BacklogManager backlog;
			private int index;
			
			public Callback<_BackwardLog> callback;
			
			public LoadBackwardFunction(BacklogManager backlog, int index)
			{
				this.backlog = backlog;
				this.index = index;
				this.callback = new Callback<_BackwardLog>();
			}
			
			private void CreateBackward(
				string scenarioId,
				Script script,
				StepProcedure step,
				ConstantValueTable table)
			{
				// The part index counts from the oldest node: with backwardCount 4, backward index
				// 0 becomes part 3.
				_BackwardLog log = new _BackwardLog(
					backlog,
					backlog.backwardCount - index - 1,
					scenarioId,
					script,
					step,
					table);
				log.HasPrev = index + 1 < backlog.backwardCount;
				if(log.HasPrev)
					log._LoadPrev = (_onFinish) => {
						backlog.LoadBackward(index + 1, _onFinish);
					};
				callback.Call(log);
			}
			
			public void LoadBackward()
			{
				// Finds the scenario holding this node and its position there. With nodeCounts [4,
				// 2] and scenarios of 2 and 3 nodes, index 0 gives scenario 1, node 1, and index 2
				// gives scenario 0, node 1 (4 - 2 - 1).
				int sIndex = backlog.nodeCounts.FindLastIndex(c => c > index);
				int rIndex = backlog.nodeCounts[sIndex] - index - 1;
				Record.Scenario scenario = backlog.scenarios[sIndex];
				Script script = scenario.Node(rIndex);
				ScriptParser scenarioScript = backlog.table.FindScenarioScript(script.Id, backlog.novel);
					
				// A parser that already has a procedure is used as is. Otherwise the starting
				// state is rebuilt: from the first save when this is the scenario's first node, or
				// else from the terminal state of the next older node, which is loaded first and
				// may chain further back.
				if(scenarioScript.Procedure != null)
				{
					CreateBackward(scenario.Id, script, scenarioScript.Procedure, scenarioScript.Table);
				}
				else if(
					rIndex == 0)
				{
					Save lastSave = script.Saves.FirstOrDefault();
					State initialState =
						script.HasInitial && lastSave != null
							? lastSave.Parse()
							: new State();
					StepProcedure procedure = scenarioScript.CreateProcedure(initialState);
					scenarioScript.Load(-1, () => {
						CreateBackward(scenario.Id, script, procedure, scenarioScript.Table);
					});
				}
				else
				{
					backlog.LoadBackward(index + 1, (backPart) => {
						StepProcedure procedure = scenarioScript.CreateProcedure(backPart.TerminalState);
						scenarioScript.Load(-1, () => {
							CreateBackward(scenario.Id, script, procedure, scenarioScript.Table);
						});
					});
				}
			}
		}
		
		private List<LoadBackwardFunction> backwardLoadFunction;
		
		/// <summary>
		/// Returns null past the oldest node and the cached part when one exists; otherwise it
		/// starts or joins the single loader for that index.
		/// </summary>
		private void LoadBackward(int index, Action<_BackwardLog> onFinish)
		{
			if(index >= backwardCount)
				onFinish.Call(null);
			else if(index < backwardLogList.Count && backwardLogList[index] != null)
				onFinish.Call(backwardLogList[index]);
			else {
				LoadBackwardFunction fcn = backwardLoadFunction[index];
				if(fcn == null) {
					fcn = new LoadBackwardFunction(this, index);
					backwardLoadFunction[index] = fcn;
					fcn.LoadBackward();
					fcn.callback.AddAction((log) => {
						// Pads the list with nulls up to index so it can be assigned by position;
						// with 0 entries and index 2, three nulls are added.
						backwardLogList.AddRange(Enumerable.Repeat<_BackwardLog>(null, Math.Max(index - backwardLogList.Count + 1, 0)));
						backwardLogList[index] = log;
					});
				}
				fcn.callback.AddAction(onFinish);
			}
		}
		
		/// <summary>
		/// index is a global part index counting nodes from the oldest. Truncates the record so
		/// that node becomes the last one, then restarts the main thread from it at contentId.
		/// </summary>
		public void JumpTo(int index, int contentId, Action onFinish)
		{
			int sum = 0;
			List<int> firsts = scenarios.Select(scenario => {
				return (sum += scenario.NodesCount);
			}).ToList();
			// ssi is the scenario containing the node. Example: node counts [2, 3] give firsts [2,
			// 5]; index 3 picks scenario 1, and the loop pops 5 - 1 - 3 = 1 node.
			int ssi = firsts.FindIndex(c => index < c);
			if(ssi + 1 < scenarios.Count)
				scenarios.RemoveRange(ssi + 1, scenarios.Count - ssi - 1);
			for(int i = index; i < firsts[ssi] - 1; i++)
				scenarios.Last().PopNode();
			
			novel.Next();
			novel.MainThread.JumpTo(scenarios, contentId, onFinish);
		}
		
		public class _BackwardLog
			: LogBase,
			  IBackwardLog
		{
			private State terminalState;
			private bool hasPrev;
			private Action<Action<_BackwardLog>> _loadPrev;
			
			public _BackwardLog(
				BacklogManager backlog,
				int partIndex,
				string scenarioId,
				Script script,
				StepProcedure step,
				ConstantValueTable table)
				: base(backlog, partIndex, scenarioId, script, step, table)
			{
				// Stepping one past the terminal content makes the cloned state include that
				// content's effect; this state seeds the rebuild of the next newer node.
				Step.StepTo(script.Terminal.ContentId + 1);
				this.terminalState = this.Step.State.Clone();
				// script.Terminal.ContentId 自身は含めない。
				SetItems(this.Step.BackwardList.Take(script.Terminal.ContentId));
			}
			
			public bool HasPrev {
				get { return hasPrev; }
				set { hasPrev = value; }
			}
			
			public Action<Action<_BackwardLog>> _LoadPrev {
				set { _loadPrev = value; }
			}
			
			public State TerminalState {
				get { return terminalState; }
			}
			
			public void LoadPrev(Action<IBackwardLog> onFinish)
			{
				_loadPrev.Call((backPart) => {
					onFinish.Call(backPart);
				});
			}
			
			Item ILog.Item(int index) {
				return Item(index);
			}
			
			IEnumerable<Item> ILog.Items {
				get { return Items; }
			}
			
			int ILog.Count {
				get { return Count; }
			}
		}
		
		public class _CurrentLog
			: _ForwardLog,
			  ICurrentLog
		{
			private int currentIndex;
			private bool hasPrev;
			private Action<Action<_BackwardLog>> _loadPrev;
			
			public _CurrentLog(
				BacklogManager backlog,
				int partIndex,
				string scenarioId,
				Script script,
				StepProcedure step)
				: base(backlog, partIndex, scenarioId, script, step, backlog.table)
			{
				// The playing content id is read before Load moves the procedure; CurrentIndex is
				// then the last item at or before it, or -1 when there is none.
				int contentId = this.Step.Item(this.Step.PlayIndex).ContentId;
				this.Load();
				this.currentIndex = items.FindLastIndex(item => item.ContentId <= contentId);
			}
			
			public bool HasPrev {
				get { return hasPrev; }
				set { hasPrev = value; }
			}
			
			public Action<Action<_BackwardLog>> _LoadPrev {
				set { _loadPrev = value; }
			}
			
			public int CurrentIndex {
				get { return currentIndex; }
			}
			
			public void LoadPrev(Action<IBackwardLog> onFinish)
			{
				_loadPrev.Call((backPart) => {
					onFinish.Call(backPart);
				});
			}
		}
		
		public class _ForwardLog
			: LogBase,
			  IForwardLog
		{
			private XML.Scenario.IContent terminal;
			private State terminalState;
			private int terminalIndex;
			private XML.Scenario.ScriptParser nextScenarioScript;
			
			private Callback<IForwardLog> callback;
			
			public _ForwardLog(
				BacklogManager backlog,
				int partIndex,
				string scenarioId,
				Script script,
				StepProcedure step,
				ConstantValueTable table)
				: base(backlog, partIndex, scenarioId, script, step, table)
			{
				this.callback = new Callback<IForwardLog>();
			}
			
			public bool HasNext {
				get { return true; }
			}
			
			private Action<_ForwardLog> addToContainer;
			
			public Action<_ForwardLog> AddToContainer {
				set { this.addToContainer = value; }
			}
			
			private Func<Point, Save, Script> addRecord;
			
			public Func<Point, Save, Script> AddRecord {
				set { this.addRecord = value; }
			}
			
			/// <summary>
			/// Works only once, since later calls return while terminal is set. Steps forward from
			/// the record position until a select, or a goto whose jump is taken, then returns the
			/// procedure to where it started.
			/// </summary>
			public void Load()
			{
				if(this.terminal != null)
					return;
				
				int index = this.Step.RecordIndex;
				Step.StepForwardIf((content) => {
					if(content == null)
						return true;
					// 選択肢はブロックする。
					if(content is Bravonex.XML.Scenario.Select)
						return false;
					// goto を見つけたとき、実行して、先に進めない場合は終了。
					if(content is Bravonex.XML.Scenario.Goto)
					{
						Bravonex.XML.Scenario.Goto gotoContent = content as Bravonex.XML.Scenario.Goto;
						// The goto's step is prepared on demand so that DoJump can be evaluated
						// against the current state.
						if(content.Step == null)
							gotoContent.OnStep(backlog.novel, Table);
						return !(gotoContent.Step as XML.Scenario.Goto.StepContent).DoJump(Step.State);
					}
					return true;
				});
				terminal = Step.Item(Step.RecordIndex);
				// A goto terminal is stepped through as well, so terminalState includes it and
				// becomes the starting state of the next part.
				if(terminal != null && terminal is Bravonex.XML.Scenario.Goto)
					Step.StepForwardIf((content) => content.ContentId <= terminal.ContentId);
				
				terminalState = this.Step.State.Clone();
				terminalIndex = Step.RecordIndex;
				
				Step.StepTo(index);
				// Items cover only the contents before terminalIndex.
				SetItems(Step.BackwardList.Take(terminalIndex));
			}
			
			/// <summary>
			/// Every onFinish is queued, but only the first call does work. It builds the next part
			/// only when this part ends in a goto, and the queued actions run once that part's
			/// script has loaded.
			/// </summary>
			public void LoadNext(Action<IForwardLog> onFinish)
			{
				callback.AddAction(onFinish);
				if(this.nextScenarioScript != null)
					return;
				
				if(this.terminal != null && this.terminal is Bravonex.XML.Scenario.Goto)
				{
					Bravonex.XML.Scenario.Goto go = this.terminal as Bravonex.XML.Scenario.Goto;
					
					this.nextScenarioScript = Table.FindScenarioScript(go.ScriptId, backlog.novel);
					
					var me = new Point(this.ScenarioId, Script.Id, go.ContentId);
					var destination = new Point(nextScenarioScript.Scenario.Id, nextScenarioScript.Id, 0);
					var save = new Save(destination, terminalState);
					var newNode = this.addRecord(me, save);
					Bravonex.Scenario.StepProcedure procedure = this.nextScenarioScript.CreateProcedure(terminalState);
					
					_ForwardLog nextLog = new _ForwardLog(
						this.backlog,
						PartIndex + 1,
						this.nextScenarioScript.Scenario.Id,
						newNode,
						procedure,
						this.nextScenarioScript.Table);
					
					nextLog.AddRecord = this.addRecord;
					nextLog.AddToContainer = this.addToContainer;
					
					this.addToContainer.Call(nextLog);
					// The record and container delegates move to the new part, so only the newest
					// forward part holds them.
					this.addRecord = null;
					this.addToContainer = null;
					
					this.nextScenarioScript.Load(0, () => {
						nextLog.Load();
						callback.Call(nextLog);
					});
				}
			}
			
			Item ILog.Item(int index) {
				return Item(index);
			}
			
			IEnumerable<Item> ILog.Items {
				get { return Items; }
			}
			
			int ILog.Count {
				get { return Count; }
			}
		}
		
		/// <summary>
		/// Item whose behaviour is injected through write-only properties; SetItems sets load and
		/// jump.
		/// </summary>
		public class StandardItem
			: Item,
			  MyItem
		{
			public StandardItem()
			{
			}
			
			public string Scenario { get; set; }
			public int ContentId { get; set; }
			public int Word { get; set; }
			public string Text { get; set; }
			public string Speaker { get; set; }
			
			private Action _speak;
			private Action<Action<RenderTexture>> _load;
			private Action<Action> _jump;
			
			public void Speak()
			{
				_speak.Call();
			}
			
			public void Load(Action<RenderTexture> onFinish)
			{
				_load.Call(onFinish);
			}
			
			public void Jump(Action onFinish)
			{
				_jump.Call(onFinish);
			}
			
			public Action speak {
				set {
					this._speak = value;
				}
			}
			
			public Action<Action<RenderTexture>> load {
				set {
					this._load = value;
				}
			}
			
			public Action<Action> jump {
				set {
					this._jump = value;
				}
			}
		}
		
		public class LogBase
		{
			protected BacklogManager backlog;
			private int partIndex;
			private string scenarioId;
			private Script script;
			private StepProcedure step;
			private ConstantValueTable table;
			
			protected List<Item> items;
			
			public LogBase(
				BacklogManager backlog,
				int partIndex,
				string scenarioId,
				Script script,
				StepProcedure step,
				ConstantValueTable table)
			{
				this.backlog = backlog;
				this.partIndex = partIndex;
				this.scenarioId = scenarioId;
				this.script = script;
				this.step = step;
				this.table = table;
				
				this.items = new List<Item>();
			}
			
			protected int PartIndex {
				get { return partIndex; }
			}
			
			protected string ScenarioId {
				get { return scenarioId; }
			}
			
			protected Script Script {
				get { return script; }
			}
			
			protected StepProcedure Step {
				get { return step; }
			}
			
			protected ConstantValueTable Table {
				get { return table; }
			}
			
			/// <summary>
			/// Builds a procedure preloaded with the given contents and marked completed.
			/// </summary>
			protected StepProcedure CreateStepProcedure(List<XML.Scenario.IContent> contents, State state)
			{
				StepProcedure procedure = new StepProcedure(state, backlog.novel, table);
				foreach(var content in contents)
					procedure.Push(content);
				procedure.IsCompleted = true;
				return procedure;
			}
			
			protected void SetItems(IEnumerable<XML.Scenario.IContent> _contents)
			{
				// i is the content's position in the sequence, which matches the step index
				// because the sequences passed in start at the beginning of BackwardList.
				var mapped = _contents.Select((XML.Scenario.IContent content, int i) => {
					MyItem item = content.Step.BacklogItem;
					if(item != null)
					{
						int index = i;
						// Replays the procedure to that content, loads its sounds and snapshots
						// the state into a texture passed to onFinish.
						item.load = (onFinish) => {
							step.StepTo(index);
							backlog.novel.SoundPlayer.Load(step.State.Sounds);
							backlog.novel.SnapState(step.State, table, onFinish);
						};
						// Truncates the record at this part and resumes at the content.
						item.jump = (onFinish) => {
							backlog.JumpTo(partIndex, content.ContentId, onFinish);
						};
					}
					return item;
				});
				
				// Contents without a backlog item are dropped, so item positions need not match
				// content positions.
				items = mapped
					.Where(item => item != null)
					.Cast<Item>()
					.ToList();
			}
			
			public bool IsLoaded {
				get { return items != null; }
			}
			
			public IEnumerable<Item> Items {
				get { return items; }
			}
			
			public Item Item(int index)
			{
				return items[index];
			}
			
			public int Count {
				get { return items.Count; }
			}
		}
		
		public interface ILog
		{
			IEnumerable<Item> Items { get; }
			Item Item(int index);
			int Count { get; }
		}
		
		public interface Item
		{
			string Scenario { get; }
			int ContentId { get; }
			int Word { get; }
			string Text { get; }
			string Speaker { get; }
			void Speak();
			void Load(Action<RenderTexture> onFinish);
			void Jump(Action onFinish);
		}
		
		public interface MyItem
			: Item
		{
			Action speak { set; }
			Action<Action<RenderTexture>> load { set; }
			Action<Action> jump { set; }
		}
		
		public interface IBackwardLog
			: ILog
		{
			bool HasPrev { get; }
			void LoadPrev(Action<IBackwardLog> onFinish);
		}
		
		public interface ICurrentLog
			: IBackwardLog,
			  IForwardLog
		{
			int CurrentIndex { get; }
		}
		
		public interface IForwardLog
			: ILog
		{
			bool HasNext { get; }
			void LoadNext(Action<IForwardLog> onFinish);
		}
	}
}
