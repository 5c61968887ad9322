/*
 * Fixed palette of twenty colours: ten basic colours and ten variants with the suffix "2". Each is
 * exposed as a static property and also as an array in a fixed order. ColorKind gives the array's
 * length.
 */
using UnityEngine;

public class NicoCommentColor {
	public static Color White {
		get { return Color.white; }
	}
	
	public static Color Red {
		get { return Color.red; }
	}
	
	public static Color Pink {
		get { return new Color(1f, 0.5f, 0.5f); }
	}
	
	public static Color Orange {
		get { return new Color(1f, 0.75f, 0.5f); }
	}
	
	public static Color Yellow {
		get { return Color.yellow; }
	}
	
	public static Color Green {
		get { return Color.green; }
	}
	
	public static Color Cyan {
		get { return Color.cyan; }
	}
	
	public static Color Blue {
		get { return Color.blue; }
	}
	
	public static Color Purple {
		get { return new Color(0.75f, 0f, 1f); }
	} 
	
	public static Color Black {
		get { return Color.black; }	
	}
	
	public static Color White2 {
		// The components are written as byte values divided by 255 to fit Unity's 0 to 1 range.
		get { return new Color(204/255f, 204/255f, 153/255f); }
	}
	
	public static Color Red2 {
		get { return new Color(1f, 0f, 0.2f); }
	}
	
	public static Color Pink2 {
		get { return new Color(1f, 0.4f, 0f); }
	}
	
	public static Color Orange2 {
		get { return new Color(1f, 0.6f, 0f); }
	}
	
	public static Color Yellow2 {
		get { return new Color(0.6f, 0.6f, 0f); }
	}
	
	public static Color Green2 {
		get { return new Color(0f, 1f, 0.4f); }
	}
	
	public static Color Cyan2 {
		get { return new Color(0f, 0.8f, 0.8f); }
	}
	
	public static Color Blue2 {
		get { return new Color(0.2f, 0.6f, 1f); }
	}
	
	public static Color Purple2 {
		get { return new Color(0.4f, 0.2f, 0.8f); }
	}
	
	public static Color Black2 {
		get { return new Color(0.27f, 0.27f, 0.27f); }
	}
	
	/// <summary>
	/// The order sets the indices: 0 to 9 are the basic colours and 10 to 19 the "2" variants, so
	/// NicoColor[11] is Red2.
	/// </summary>
	private static readonly Color[] nicoColor = {
		White,
		Red,
		Pink,
		Orange,
		Yellow,
		Green,
		Cyan,
		Blue,
		Purple,
		Black,
		White2,
		Red2,
		Pink2,
		Orange2,
		Yellow2,
		Green2,
		Cyan2,
		Blue2,
		Purple2,
		Black2
	};
	
	/// <summary>
	/// Returns the same array every time, so a write through it changes the palette for all
	/// callers.
	/// </summary>
	public static Color[] NicoColor { get { return nicoColor; } }
	/// <summary>
	/// This must stay below nicoColor, because static initializers run in textual order and an
	/// earlier read would find the array still null.
	/// </summary>
	public static int ColorKind = nicoColor.Length;
}
