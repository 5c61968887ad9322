/// <summary>
/// Converts a comment style to and from "color,size,locationStyle" text; color 0, size 1, location
/// 2 becomes "0,1,2". TranslateFrom throws on missing or non-numeric parts, which
/// CommentPanel.ParseStyle catches.
/// </summary>
public class CommentStyleTranslation
{
	public int color;
	public int size;
	public int locationStyle;

	private static readonly char splitChar = ',';
	public static CommentStyleTranslation TranslateFrom(string receivedCommentStyle)
	{
		string[] values = receivedCommentStyle.Split(splitChar);
		return new CommentStyleTranslation()
		{
			color = int.Parse(values[0]),
			size = int.Parse(values[1]),
			locationStyle = int.Parse(values[2])
		};
	}

	public string TranslateToString()
	{
		return this.color.ToString() + CommentStyleTranslation.splitChar + this.size.ToString() + CommentStyleTranslation.splitChar + this.locationStyle.ToString();
	}
}
