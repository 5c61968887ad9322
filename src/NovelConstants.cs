using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game server's address, the novel's id and version and the root of the novel's files, read
/// once from Resources/settings.
/// </summary>
public class NovelConstants
{
	static NovelConstants _instance;

	public string APIBaseUrl;
	public string NovelId;
	public string Version;
	public string NovelResourceRemoteRoot;

	public static NovelConstants Instance
	{
		get
		{
			if (_instance == null)
			{
				var settings = XElement.Parse(Resources.Load<TextAsset>("settings").text);
				_instance = new NovelConstants
				{
					APIBaseUrl = (string)settings.Element("apibaseurl"),
					NovelId = (string)settings.Element("novelid"),
					Version = (string)settings.Element("version"),
					NovelResourceRemoteRoot = (string)settings.Element("remoteroot")
				};
			}
			return _instance;
		}
	}
}
