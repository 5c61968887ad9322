/*
 * Supplies the color palette that comment style indexes select from; subclasses can override
 * commentColors.
 */
using UnityEngine;

public class CommentColorBase : MonoBehaviour
{
	public virtual Color[] commentColors()
	{
		return NicoCommentColor.NicoColor;
	}
}
