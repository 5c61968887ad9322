/*
 * Helpers for instantiating UI children under a parent and for parsing hex color codes.
 */
using UnityEngine;

namespace ralviRen
{
	public static class ralviRenTools
	{
		/// <summary>
		/// 子のオブジェクト生成と、共通設定
		/// </summary>
		/// <returns>The child.</returns>
		/// <param name="parentObject">Parent object.</param>
		/// <param name="prefab">Prefab.</param>
		public static GameObject AddChild(this GameObject parentObject, GameObject prefab)
		{
			// 生成
			var child = UnityEngine.Object.Instantiate(prefab);
			
			// 親設定
			child.transform.SetParent(parentObject.transform);
			
			// uLUUIのトランスフォーム調整
			// rectTransformならスクリーン座標固定、違えばローカル座標固定
			if (child.GetComponent<RectTransform>() != null)
			{
				// SetParent keeps the world position, which changes local values under a scaled or
				// offset parent, so position, size and scale are copied back from the prefab
				// afterwards.
				child.GetComponent<RectTransform>().anchoredPosition = prefab.GetComponent<RectTransform>().anchoredPosition;
				child.GetComponent<RectTransform>().sizeDelta = prefab.GetComponent<RectTransform>().sizeDelta;
			}
			else
			{
				child.transform.localPosition = prefab.transform.localPosition;
			}
			// 大きさは共通
			child.transform.localScale = prefab.transform.localScale;
			
			// 返却
			return child;
		}

        public static Color ColorWithCode(string code)
        {
            string stringColor;
            // A leading '#' is dropped and the next six characters are read; "#FF8000" gives red
            // 1, green 0.502, blue 0 and alpha 1. An empty code throws at code[0].
            if (code[0] == '#')
            {
                stringColor = code.Substring(1, 6);
            }
            else
            {
                stringColor = code;
            }
            return new Color(ColorRate(stringColor.Substring(0, 2)), ColorRate(stringColor.Substring(2, 2)), ColorRate(stringColor.Substring(4, 2)));
        }

        private static float ColorRate(string originalStr)
        {
            // Parses two hex digits, 00 to FF, and scales 0..255 to 0..1; non-hex text throws a
            // FormatException.
            return System.Convert.ToInt32(originalStr, 16) / 255f;
        }
	}
}
