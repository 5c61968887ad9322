/*
 * Reads the three button sets into a CommentStyleTranslation. Awake selects color 0, size 1 and
 * position 1, so an untouched form yields "0,1,1", which CommentPanel shows in the middle lane.
 */
using ralviRen;
using UnityEngine;

public class CommentStyleView : MonoBehaviour
{
	[SerializeField]
	private ralviRenButtonSet colorSeletion;
	[SerializeField]
	private ralviRenButtonSet sizeSelection;
	[SerializeField]
	private ralviRenButtonSet positionSelection;

	void Awake()
	{
		this.colorSeletion.Value = 0;
		this.sizeSelection.Value = 1;
		this.positionSelection.Value = 1;
	}

	public CommentStyleTranslation Translation()
	{
		return new CommentStyleTranslation
		{
			color = this.colorSeletion.Value,
			size = this.sizeSelection.Value,
			locationStyle = this.positionSelection.Value
		};
	}
}
