using UnityEngine;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// A file of the asset host: fetched from root/path, with one slash whether or not the root
	/// ends in one, and kept at persistentDataPath/cache/path.
	/// </summary>
	public class RemoteLocation : Location
	{
		string root;
		string path;

		public RemoteLocation(string root, string path)
		{
			this.root = root;
			this.path = path;
		}

		public string SourceURL
		{
			get { return root.TrimEnd('/') + "/" + path; }
		}

		public string LocalPath
		{
			get { return Application.persistentDataPath + "/cache/" + path; }
		}
	}
}
