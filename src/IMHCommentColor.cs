/*
 * Supplies a fixed palette of eleven comment colours. It mixes the Nico white, yellow and black
 * with eight RGB colours defined here as static properties.
 */
using UnityEngine;

public class IMHCommentColor : CommentColorBase
{
	/// <summary>
	/// The static initializer reads each property once, and the array order is the palette order.
	/// commentColors returns this same array instance on every call, so a caller that writes into
	/// it changes the palette everywhere.
	/// </summary>
	private static Color[] colors =
	{
		NicoCommentColor.White, NicoCommentColor.Yellow, Orange,
		Red, Pink, Purple, Sky, Blue, Green, Brown, NicoCommentColor.Black
	};

	public override Color[] commentColors()
	{
		return colors;
	}

	public static Color Orange
	{
		get
		{
			return new Color(0.945f, 0.569f, 0.286f);
		}
	}

	public static Color Red
	{
		get
		{
			return new Color(0.9f, 0f, 0.07f);
		}
	}

	public static Color Pink
	{
		get
		{
			return new Color(0.92f, 0.408f, 0.47f);
		}
	}

	public static Color Purple
	{
		get
		{
			return new Color(0.682f, 0.365f, 0.631f);
		}
	}

	public static Color Sky
	{
		get
		{
			return new Color(0.533f, 0.671f, 0.855f);
		}
	}

	public static Color Blue
	{
		get
		{
			return new Color(0.113f, 0.125f, 0.533f);
		}
	}

	public static Color Green
	{
		get
		{
			return new Color(0.196f, 0.694f, 0.424f);
		}
	}

	public static Color Brown
	{
		get
		{
			return new Color(0.416f, 0.224f, 0.024f);
		}
	}
}
