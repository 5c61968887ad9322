// Stand-in for the mobile movie texture plug-in, written for this repository and built with the
// game like a plug-in script: it keeps what it is told to play; no movie is decoded or drawn.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public string Path { get; set; }
		public bool AbsolutePath { get; set; }
		public int LoopCount { get; set; }
		public bool PlayAutomatically { get; set; }
		public Material[] MovieMaterial { get; set; }
	}
}
