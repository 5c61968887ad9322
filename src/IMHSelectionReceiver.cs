/*
 * Shows the choice panel for a selection. In scenario co2_005 only, it disables two of three
 * options based on the mediator's chosen route, leaving just one.
 */
using Bravonex.Scenario;
using NovelData;
using ralviRen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IMHSelectionReceiver : BaseSelectionReceiver
{
	protected override void OnSelection(IEnumerable<Option> options)
	{
		// While skipping, a press is passed to the gatekeeper before the panel appears.
		if (this.novelController.Novel.IsSkipping) NovelProceedingGatekeeper.Instance.OnPress();

		var selectionPanel = this.novelController.gameObject.AddChild(this.selectionPanelPrefab);
		selectionPanel.GetComponent<SelectionPanel>().CreateSelection(options);

		if (this.novelController.ScenarioID == "co2_005")
		{
			switch (IMHEventMediator.Instance.SelectedRoute)
			{
				// Route 0 leaves option 1, and route 2 leaves option 0. Any other value, including
				// -1 when no route is set, leaves option 2.
				case 0:
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(0);
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(2);
					break;
				case 2:
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(1);
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(2);
					break;
				default:
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(0);
					selectionPanel.GetComponent<SelectionPanel>().DisableSelection(1);
					break;
			}
		}
	}
}
