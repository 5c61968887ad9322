/*
 * While novel is set, each frame computes where this object sits inside the root RectTransform and
 * stores it in prevRect. Width, height and position are given as fractions of the root's size. The
 * scale ratio between the two objects is taken into account.
 */
using UnityEngine;

namespace LanmeTia.Novel.GUI
{
	class NovelTexture : MonoBehaviour
	{
		private NovelManager novel;
		private static NovelTexture _instance = null;
		
		[SerializeField] private GameObject root;
		
		private Rect prevRect;
		
		public static NovelTexture Instance {
			get {
				// Looked up through Singleton on first access, and again on any later access while
				// the cached value is null.
				if (_instance == null)
					_instance = Singleton<NovelTexture>.Instance;
				return _instance;
			}
		}
		
		public bool adjust { get; set; }
		
		void Awake() {
			adjust = false;
		}
		
		public NovelManager Novel {
			get { return novel; }
			set { }
		}
		
		private void Update() {
			if (novel) {
				var newRect = new Rect();
				
				// sprite scale
				float spriteWidthScale  = transform.lossyScale.x / root.transform.lossyScale.x;
				float spriteHeightScale = transform.lossyScale.y / root.transform.lossyScale.y;
				
				var rect = root.GetComponent<RectTransform>();
				// Own size times the scale ratio, over the root size: a width of 200 at equal
				// scales inside a root of 800 gives 0.25.
				newRect.width  = GetComponent<RectTransform>().rect.width  * spriteWidthScale  / rect.rect.width;
				newRect.height = GetComponent<RectTransform>().rect.height * spriteHeightScale / rect.rect.height;
				
				var rootRelPos = root.transform.InverseTransformPoint(transform.position);
				
				newRect.x = rootRelPos.x / rect.rect.width;
				newRect.y = rootRelPos.y / rect.rect.height;
				
				// Adds half the unused fraction to each axis: with a local position of 0 and a
				// width of 0.25, x becomes 0.375.
				newRect.x += (1 - newRect.width) / 2;
				newRect.y += (1 - newRect.height) / 2;
				
				prevRect = newRect;
			}
		}
	}
}
