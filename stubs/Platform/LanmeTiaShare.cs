// Stand-in for the sharing plug-in, written for this repository and built with the game like a
// plug-in script: each share is recorded as "Type: text"; nothing is posted.
using System.Collections.Generic;
using DalreVan;

public static class LanmeTiaShare
{
	public static readonly List<string> Shared = new List<string>();

	public static void ShareText(string text, ShareType type)
	{
		Shared.Add(type + ": " + text);
	}
}
