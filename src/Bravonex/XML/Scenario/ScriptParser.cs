/*
 * Loads a script's XML once and turns it into pre-processes and content batches that it keeps and
 * sends to subscribers. Load starts the fetch, and a later CreateProcedure or Download subscribes
 * and is first replayed everything parsed so far. Parsing runs through ThreadQueue.Exec and hands
 * results back with ThreadQueue.Sync. Every onFinish passed to Load, and the procedure's
 * completion, wait on one shared Callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario {
	using Bravonex.Scenario;

	public class ScriptParser {
		private Class.ScriptTable.Script script;
		private Class.ConstantValueTable table;
		private NovelManager manager;
		private StepProcedure step;

		private List<XContent> parsedXContents;
		private List<PreProcess.IPreProcess> parsedPreProcess;

		public ScriptParser(Class.ScriptTable.Script script, Class.ConstantValueTable table, NovelManager manager) {
			this.script = script;
			this.table = table;
			this.manager = manager;

			parsedXContents = new List<XContent>();
			parsedPreProcess = new List<PreProcess.IPreProcess>();

			// These first handlers store every result, which is what lets late subscribers be
			// replayed.
			contentCallback = (xcontents) => {
				parsedXContents.AddRange(xcontents);
			};

			preProcessCallback = (preProcess) => {
				parsedPreProcess.Add(preProcess);
			};

			callback = new Helper.Callback();
			loading = false;
		}

		private event Action<IEnumerable<XContent>> contentCallback;
		private event Action<XML.PreProcess.IPreProcess> preProcessCallback;
		private event Action<IEnumerable<XContent>> ContentCallback {
			add {
				// Replays everything parsed so far as one batch before subscribing, so a
				// subscriber added during or after loading still receives all contents in order.
				value(parsedXContents);
				contentCallback += value;
			}
			remove { contentCallback -= value; }
		}
		private event Action<XML.PreProcess.IPreProcess> PreProcessCallback {
			add {
				foreach (var o in parsedPreProcess) {
					value(o);
				}
				preProcessCallback += value;
			}
			remove { preProcessCallback -= value; }
		}
		
		public Class.ScriptTable.Scenario Scenario { get { return script.Scenario; } }
		public Class.ConstantValueTable Table { get { return table; } }
		public string Id { get { return script.Id; } }
		/// <summary>
		/// For example, script id "ch1" gives "Script:ch1".
		/// </summary>
		public string Key { get { return "Script:" + script.Id; } }

		public void Download(int nest) {
			Load(nest, () => {
				Bravonex.Lib.Thread.MainThreadQueue.Instance.AddCoroutine(DownloadCoroutine());
			});
		}

		/// <summary>
		/// Has no yield before the loop, so every parsed content's DownloadWrapper runs in the
		/// first step of the coroutine.
		/// </summary>
		public System.Collections.IEnumerator DownloadCoroutine() {
			foreach (var content in parsedXContents) {
				content.DownloadWrapper(manager, table);
			}
			yield break;
		}

		public StepProcedure Procedure { get { return step; } }
		public StepProcedure CreateProcedure(Record.State state) {
			step = new StepProcedure(state, manager, table);

			// Pre-processes already parsed are evaluated at once here, and later ones are
			// evaluated when they arrive.
			PreProcessCallback += (preProcess) => {
				preProcess.Eval(table, manager.RemoteRoot, null);
			};

			ContentCallback += (xcontents) => {
				step.Push(xcontents.Cast<IContent>());
			};

			// Marks the procedure complete when the shared callback fires at the end of loading.
			callback.AddAction(() => {
				step.IsCompleted = true;
			});

			manager.ScenarioStart(script);
			return step;
		}
		
		Helper.Callback callback;
		bool loading;
		public void Load(int nest, System.Action onFinish) {
			// A negative nest finishes at once and does not load or queue anything.
			if (nest < 0) {
				onFinish.Call();
				return;
			}
			callback.AddAction(onFinish);

			// Only the first call starts a fetch. Later calls only queue their onFinish.
			if (loading) return;
			loading = true;

			var strategy = Asset.CreateStreamXML.New(
					manager.RemoteRoot
					, script.Src
					, script.Encrypted
			);
			var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(strategy);
			var instance = factory.Create();
			instance.AddLoadCallback(xml => {
				instance.Release();
				Bravonex.Lib.Thread.ThreadQueue.Exec(()=>{
					try {
						var capacity = 64;
						var id = 0;
						var xcommands = new List<XContent>(capacity);
						foreach (var e in xml) {
							var pre = PreProcess.PreProcessParser.Parse(e);
							// Pre-processes skip batching and go out at once, so they can arrive
							// before contents that came earlier in the XML but are still waiting
							// in the current batch.
							if (pre != null) {
								Lib.Thread.ThreadQueue.Sync(() => {
									preProcessCallback(pre);
								});
								continue;
							}
							
							// Batches grow by doubling. For example, 200 contents go out as 64,
							// then 128, then the remaining 8 after the loop.
							if (xcommands.Count >= capacity) {
								// The lambda captures the variable, not the list, so the copy
								// keeps the full batch from being swapped for the new empty list.
								var _xcommands = xcommands;
								xcommands = new List<XContent>(capacity*=2);
								Lib.Thread.ThreadQueue.Sync(() => {
									contentCallback(_xcommands);
								});
							}

							var c = Factory.CreateContent(e);
							if (c == null) continue;
							// Ids count only non-null contents, so they stay consecutive across
							// skipped tags.
							c.ContentId = id++;
							xcommands.Add(c);
						}

						if (xcommands.Count > 0) {
							Lib.Thread.ThreadQueue.Sync(() => {
								contentCallback(xcommands);
							});
						}
					} catch (Exception exp) {
						Lib.Thread.ThreadQueue.Sync(() => {
							UnityEngine.Debug.LogException(exp);
						});
					}
					// The queued callbacks run even when parsing threw, so waiters are released
					// with whatever was parsed.
					return () => {
						callback.Call();
					};
				});
			});
		}
	}
}
