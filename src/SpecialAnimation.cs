/*
 * Base for animations that can be told to skip; SpecialAnimation accepts the call and does
 * nothing.
 */
using UnityEngine;

using uLU = ralviRen.ralviRenTools;

public abstract class SpecialAnimationBase : MonoBehaviour
{
	public abstract void SetSkip(bool isSkip);
}

public class SpecialAnimation : SpecialAnimationBase
{
	public override void SetSkip(bool isSkip)
	{
	}
}
