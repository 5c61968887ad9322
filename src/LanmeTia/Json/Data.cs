/*
 * Shapes that NovelAPI deserializes the server's JSON answers into, one Data class per call, with
 * the empty DataDefault for calls whose answer has nothing to read.
 */
namespace LanmeTia.Json
{
	/// <summary>
	/// The server's JSON answers; field names are the server's own.
	/// </summary>
	public class DataDefault
	{
	}

	public class DataRegister : DataDefault
	{
		public bool first;
		public bool update;
	}

	public class DataStart : DataDefault
	{
		public bool update;
		public int progress_limit;
		public News[] news;
	}

	public class News
	{
		// Unix time in seconds.
		public long published;
		public string name;
		public string message;
		public string link;
		public string icon_link;
	}

	public class DataPurchase : DataDefault
	{
		public PurchaseItem[] items;
	}

	public class PurchaseItem
	{
		public string product_id;
		public string item_type;
		public int discount;
		public bool status;
	}

	public class DataComment : DataDefault
	{
		/// <summary>
		/// Field names must match the answer's keys, so renaming a field leaves it unfilled.
		/// </summary>
		public Comment[] comment;
	}

	public class Comment
	{
		public int comment_id;
		/// <summary>
		/// The same word id that SendRead and SendComment send.
		/// </summary>
		public int word_id;
		public string body;
		public string style;
	}

	public class DataSpecial : DataDefault
	{
		public Special[] special;
	}

	public class Special
	{
		public string name;
		public string link;
		public string icon;
	}
}
