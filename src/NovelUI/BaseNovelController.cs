/*
 * Starts the novel through NovelManager, choosing between restoring a save slot, starting at a
 * jump target, or starting fresh, based on static flags set before this object starts. Once the
 * manager reports it is awake, the callback stores it, applies config values, registers as a
 * config observer and routes the manager's events to virtual handlers. Those handlers mark words
 * as read, autosave, show a dialog on storage errors, and forward scenario starts, word ends and
 * scene switches to subscriber lists. Config changes later go through the same formulas as the
 * initial setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanmeTia.Novel.GUI;
using Bravonex;
using NovelData;
using NovelUI;
using Bravonex.Lib.Xkomachi;
using Bravonex.Scenario;
using ralviRen;

namespace NovelUI {
	public class BaseNovelController : MonoBehaviour, INovelController, IConfigObserver {
		
		/// <summary>
		/// One-shot request to restore SaveSlot; it is reset only when the slot actually has data.
		/// </summary>
		public static bool Load = false;
		public static int SaveSlot;

		/// <summary>
		/// One-shot request to start at JumpScenarioName; it is reset when used.
		/// </summary>
		public static bool Jump = false;
		private static string jumpScenarioName;
		public static string JumpScenarioName { 
			get {
				return jumpScenarioName;
			}
			set {
				Debug.Log(value);
				jumpScenarioName = value;
			}
		}
		
		/// <summary>
		/// Copy of SaveManager's global table; the generator set in LoadNovel serializes this copy,
		/// so changes made during play are what get saved.
		/// </summary>
		private VarTable globalVarTable;
        
        public int WordID {
            get { return this.Novel.WordId; }
        }

        public string ScenarioID {
            get { return this.Novel.ScenarioId; }
        }

        public NovelManager Novel { get; protected set; }

        protected string currentScenario;

		private void Start() {
			LoadNovel("index.xml", "http://localhost", null);
		}

		protected void LoadNovel(string indexPath, string remoteRoot, System.Action OnLoadComplete) {
			NovelTexture nt = this.GetComponent<NovelTexture>();

			// awakeCallBack
			var _onAwake = new System.Action<NovelManager>((NovelManager novelManager) => {
				this.Novel = novelManager;

				this.InitConfig();
				ConfigCenter.Instance.AddObserver(this);
				
				novelManager.OnEventCall = this.OnEventCall;

				novelManager.OnWordEnd = this.OnWordEnd;
				novelManager.OnWordWait = this.OnWordWait;
				novelManager.OnWordStart = this.OnWordStart;
				novelManager.OnWordEnd = this.OnWordEnd;

				novelManager.OnWordReserve = this.OnWordReserve;

				novelManager.OnAutoSave = this.OnAutoSave;

				novelManager.OnSelectStart = this.OnSelectStart;

				novelManager.OnResumeGame = this.OnResumeGame;

				novelManager.OnScenarioStart = this.OnScenarioStart;
				novelManager.OnSwitchScene = this.OnJumpScene;

				novelManager.OnWaitAssetDownload = this.OnWaitAssetDownload;

				novelManager.OnWindowClose = this.OnWindowClose;
				novelManager.OnWindowOpen = this.OnWindowOpen;

				novelManager.OnCatchIOException += this.OnStorageException;

				// Fills the "myname" placeholder with the configured user name;
				// OnStringValueChange keeps it current.
				novelManager.Replace("myname", ConfigCenter.Instance.GetStringField(ConfigCenter.UserName));

				if (OnLoadComplete != null) OnLoadComplete.Invoke();
			});

			// jumpCallback
			System.Func<NovelManager, string, string> _onAwakeJumpTarget = ((NovelManager novelManager, string initialScript) => {
				_onAwake(novelManager);
				return BaseNovelController.JumpScenarioName;
			});


			// ロード中
			if (SaveManager.Instance.GlobalVarTable == null) {
				this.globalVarTable = new VarTable();
			} else {
				this.globalVarTable = new VarTable(SaveManager.Instance.GlobalVarTable);
			}

			SaveManager.Instance.GlobalVarTableGenerator = () => {
				return this.globalVarTable.ToBytes();
			};

			// If Load is set but the slot has no data, Load stays true and the jump or fresh-start
			// path runs.
			if (Load == true && SaveManager.Instance.IsIndividualDataExist(SaveSlot)) {
				
				Load = false;
				Debug.Log(SaveManager.Instance.LoadData(SaveSlot));
				NovelManager.Load(
					remoteRoot, 
					indexPath, 
					true, 
					this.globalVarTable, 
					SaveManager.Instance.LoadData(SaveSlot),
					_onAwake, null
				);

			} else if (Jump == true) {
				
				Jump = false;
				NovelManager.New(
					remoteRoot, 
					indexPath, 
					true, 
					this.globalVarTable, 
					_onAwakeJumpTarget, null
				);

			} else {

				NovelManager.New(
					remoteRoot, 
					indexPath, 
					true,
					this.globalVarTable,
					_onAwake, null
				);
			}
		}

		private void OnDestroy() {
			ConfigCenter.Instance.RemoveObserver(this);
		}

		private void InitConfig() {
			if (!this.Novel) return;
			
			// A speed of 0 gives an AutoDuration of 5, 0.5 gives 3 and 1 gives 1; a message speed
			// of 0 gives a MessageDuration of 0.5 and 1 gives 0.
			this.Novel.AutoDuration = 1f + 4f * (1f - ConfigCenter.Instance.GetFloatField(ConfigCenter.AutoPlaySpeed));
			this.Novel.VoiceVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.VoiceVolume);
			this.Novel.SEVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.SEVolume);
			this.Novel.BGMVolume = ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume);
			this.Novel.WindowOpacity = ConfigCenter.Instance.GetFloatField(ConfigCenter.WindowOpacity);
			this.Novel.MessageDuration = (1f - ConfigCenter.Instance.GetFloatField(ConfigCenter.MessageSpeed)) * 0.5f;	
		}

		/// <summary>
		/// Each field maps to the same setting and formula as InitConfig; unknown fields are
		/// ignored.
		/// </summary>
		public void OnFloatValueChange(string field, float value) {
			if (field == ConfigCenter.AutoPlaySpeed) {
				this.Novel.AutoDuration =  1f + 4f * (1f - value);
			} else if (field == ConfigCenter.VoiceVolume) {
				this.Novel.VoiceVolume = value;
			} else if (field == ConfigCenter.SEVolume) {
				this.Novel.SEVolume = value;
			} else if (field == ConfigCenter.BGMVolume) {
				this.Novel.BGMVolume = value;
			} else if (field == ConfigCenter.WindowOpacity) {
				this.Novel.WindowOpacity = value;
			} else if (field == ConfigCenter.MessageSpeed) {
				this.Novel.MessageDuration = (1f - value) * 0.5f;	
			}
		}

		public void OnBoolValueChange(string field, bool value) {
			
		}

		public void OnStringValueChange(string field, string value) {
			if (field == ConfigCenter.UserName && this.Novel != null) {
				this.Novel.Replace("myname", value);
			}
		}

		/// <summary>
		/// Centres the target size along the axis with less spare room, then normalizes to screen
		/// fractions and halves the size: on 1920x1080 with a 1600x1000 target, the spare is 320
		/// against 80, so x is 160 and y is 0.
		/// </summary>
		private void AdjustSize(NovelManager novel) {
			
			Vector2 targetScreenSize = novel.SaturatedScreenSize;
			Rect rect;
				
			if (Screen.width - targetScreenSize.x < Screen.height - targetScreenSize.y) { 
				rect = new Rect(0, (Screen.height - targetScreenSize.y) * 0.5f, targetScreenSize.x, targetScreenSize.y);
			} else {
				rect = new Rect((Screen.width - targetScreenSize.x) * 0.5f, 0, targetScreenSize.x, targetScreenSize.y);		
			}
				
			rect.x /= Screen.width;
			rect.y /= Screen.height;
			rect.width /= Screen.width;
			rect.height /= Screen.height;	

			rect.width *= 0.5f;
			rect.height *= 0.5f;
		}
        
		public Texture NovelTexture { get; protected set; }

		protected virtual void OnWindowOpen(float obj) {} 

		protected virtual void OnWindowClose(float obj) {} 

		protected virtual void OnWaitAssetDownload() {

		}

		/// <summary>
		/// Storage errors show a localized error dialog whose only button is OK.
		/// </summary>
		protected virtual void OnStorageException(System.Exception exception) {
			new ralviRenDialogBuilder().SetTitle(Language.Current.LocalizedText("Error")).SetBody(Language.Current.LocalizedText("dialog_storageerror_body")).AddCancelButton(Language.Current.LocalizedText("OK")).Build();
		}
		
		protected List<System.Action<string, string>> onScenarioStart = new List<System.Action<string, string>>();
		public void AddOnScenarioStart(System.Action<string, string> act) {
			this.onScenarioStart.Add(act);
		}
		protected virtual void OnScenarioStart(string scenarioID, string caption) {
            Debug.Log(scenarioID);
            
            // Set before the subscribers run so that OnWordStart and OnWordEnd report the new
            // scenario.
            this.currentScenario = scenarioID;
            
            foreach (var act in this.onScenarioStart) {
                act(scenarioID, caption);
            }
		}

		protected List<System.Action<string>> onJumpScene = new List<System.Action<string>>();
		public void AddOnJumpScene(System.Action<string> act) {
			this.onJumpScene.Add(act);
		}
		protected List<System.Action<string, int>> onWordEnd = new List<System.Action<string, int>>();
		public void AddOnWordEnd(System.Action<string, int> act) {
			this.onWordEnd.Add(act);
		}
		/// <summary>
		/// Subscribers receive the current scenario along with the word id.
		/// </summary>
		protected virtual void OnWordEnd(int wordId) {
			foreach (var act in this.onWordEnd) {
				act(this.currentScenario, wordId);
			}
		}
		protected virtual void OnJumpScene(string sceneName) {
			foreach (var act in this.onJumpScene) {
				act(sceneName);
			}
		}

        protected virtual void OnResumeGame() {}

		protected virtual void OnEventCall(IDictionary<string, string> attr) {

		}	

		/// <summary>
		/// Both arguments are ignored; the manager's serialized state is handed to SaveManager.
		/// </summary>
		protected virtual void OnAutoSave(string a, string b) {
			string saveData = this.Novel.Save();
			SaveManager.Instance.AutoSave(saveData);
		}

		protected virtual void OnSelectStart(IEnumerable<Option> options) {
			
		}
		
		protected virtual void OnWordStart(int wordID, string attr) {
            // Marks the word as read under the current scenario.
            SaveManager.Instance.ReadDone(this.currentScenario, wordID);
		}

		protected virtual void OnWordWait(int wordID) {
			
		}

		protected virtual void OnWordReserve(int wordID) {
            
		}
		
		/// <summary>
		/// Pause and StartReading need Novel to be set, which happens only after the awake callback
		/// has run.
		/// </summary>
		public virtual void Pause() {
			this.Novel.Pause();
		}
		
		public virtual void StartReading() {
			this.Novel.Play();
		}

		public virtual void SetTemporaryOnClick(System.Action OnClick) {
		}

		public virtual void RemoveTemporaryOnClickAction() {
		}
	}
}
