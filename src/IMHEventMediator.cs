/*
 * Holds the chosen route and exposes the latest instance as a static singleton. On awake it hooks
 * save-slot loading and saving, so the route is stored with each individual save. It also takes a
 * route that Cache left in PlayerPrefs. On start it reacts to scenario starts: it sends a read
 * report and a progress step, and when there is an entering event it pauses, shows the update
 * panel and sets a one-time flag. It also reacts to scene jumps. OnDestroy detaches the save
 * hooks.
 */
using LanmeTia.Networking;
using NovelData;
using ralviRen;
using UnityEngine;

public class IMHEventMediator : MonoBehaviour
{
	[SerializeField] private GameObject waitForUpdatePanelPrefab;
	[SerializeField] private GameObject routeSelectPanelPrefab;

	private bool loaded;
	/// <summary>
	/// Stays -1 until a route is read from PlayerPrefs or from an individual save.
	/// </summary>
	private int selectedRoute = -1;
	public int SelectedRoute { get { return this.selectedRoute; } }

	public static IMHEventMediator Instance { get; private set; }
	public static bool skipCO002 = false;

	void Awake()
	{
		IMHEventMediator.Instance = this;
		OnAwake();
	}

	public static void Cache(int route)
	{
		PlayerPrefs.SetInt("selectedroute", route);
	}

	private void OnAwake()
	{
		SaveManager.Instance.OnIndividualLoad = number =>
		{
			loaded = true;
			SaveManager.Instance.GetAdditionalDataInIndividual(number, reader =>
			{
				// Saves without the tag leave the current route unchanged.
				if (reader.TagExists("selectedroute")) selectedRoute = reader.Read<int>("selectedroute");
			});
		};
		SaveManager.Instance.OnIndividualSave = number =>
		{
			SaveManager.Instance.AddDataToIndividual(number, writer =>
			{
				writer.Write<int>(selectedRoute, "selectedroute");
			});
		};

		if (PlayerPrefs.HasKey("selectedroute"))
		{
			this.selectedRoute = PlayerPrefs.GetInt("selectedroute");
			// Deleting the key means a cached route is applied only by the next mediator that
			// wakes.
			PlayerPrefs.DeleteKey("selectedroute");
		}
	}

	void Start()
	{
		MultiLanguageNovelController.Instance.AddOnScenarioStart((scenarioId, label) =>
		{
			NovelAPI.SendRead(scenarioId, 0, null, null);
			IMHProgressUtil.StepIn(MultiLanguageNovelController.Instance.ScenarioID);

			string evnt = ScenarioProgressGatekeeper.Instance.ScenarioEnteringEvent(scenarioId);
			if (!string.IsNullOrEmpty(evnt))
			{
				NovelProceedingGatekeeper.Instance.Pause();
				MultiLanguageNovelController.Instance.Novel.BGMVolume = 0f;

				ralviRenTools.AddChild(ralviRenRoot.Root, waitForUpdatePanelPrefab).GetComponent<WaitForUpdatePanel>().showRouteSelectButton = true;

				var vt = new Bravonex.Lib.Xkomachi.VarTable(SaveManager.Instance.GlobalVarTable);
				// A value of 0 marks the first time. Setting it to 1 and autosaving with the
				// updated global table makes this dialog appear only once.
				if ((vt["小鳥ルートクリアフラグ"] as Bravonex.Lib.Xkomachi.IIntType).ToInt() == 0)
				{
					vt["小鳥ルートクリアフラグ"] = new Bravonex.Lib.Xkomachi.IntType(1);
					SaveManager.Instance.GlobalVarTableGenerator = () => vt.ToBytes();
					SaveManager.Instance.AutoSave(MultiLanguageNovelController.Instance.Novel.Save());
					new ralviRenDialogBuilder()
						.SetBody(Language.Current.LocalizedText("amane_event"))
						.AddCancelButton("OK").Build();
				}
			}
		});

		MultiLanguageNovelController.Instance.AddOnJumpScene(scene =>
		{
			if (scene == "Title")
			{
				SaveManager.Instance.SaveGeneralData();

				ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white)
					.SkipOnClick()
					.OnFadingFinish(() => Application.LoadLevel("Title"))
					.FadeOut(1f);
				// Returning here keeps the Title jump from also pausing and opening the update
				// panel.
				return;
			}

			NovelProceedingGatekeeper.Instance.Pause();
			MultiLanguageNovelController.Instance.Novel.BGMVolume = 0f;
			ralviRenTools.AddChild(ralviRenRoot.Root, waitForUpdatePanelPrefab).GetComponent<WaitForUpdatePanel>().showRouteSelectButton = true;
		});
	}

	void OnDestroy()
	{
		// No-op handlers keep later loads and saves from writing into this destroyed instance.
		SaveManager.Instance.OnIndividualLoad = (i) => { };
		SaveManager.Instance.OnIndividualSave = (i) => { };
	}
}
