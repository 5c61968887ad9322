using UnityEngine;

namespace Bravonex.Helper
{
	/// <summary>
	/// Helpers on Unity types. The Assign* methods change only the named parts of the local
	/// transform, so a 2D position or scale keeps the z the object has.
	/// </summary>
	public static class UnityExtension
	{
		public static void AssignPosition(this Transform transform, Vector2 position)
		{
			transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
		}

		public static void AssignScale(this Transform transform, Vector2 scale)
		{
			transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
		}

		public static void AssignZ(this Transform transform, float z)
		{
			var p = transform.localPosition;
			transform.localPosition = new Vector3(p.x, p.y, z);
		}

		/// <summary>
		/// Bytes the texture takes in memory, counted as 4 per pixel.
		/// </summary>
		public static long LoadSize(this Texture2D texture)
		{
			return (long)texture.width * texture.height * 4;
		}

		/// <summary>
		/// Pixels per world unit of the sprite.
		/// </summary>
		public static float PixelsToUnits(this Sprite sprite)
		{
			return sprite.rect.width / sprite.bounds.size.x;
		}

		/// <summary>
		/// The sprite's bounds in pixels, around its pivot.
		/// </summary>
		public static Rect Area(this Sprite sprite)
		{
			var ptu = sprite.PixelsToUnits();
			var b = sprite.bounds;
			return new Rect(b.min.x * ptu, b.min.y * ptu, b.size.x * ptu, b.size.y * ptu);
		}
	}
}
