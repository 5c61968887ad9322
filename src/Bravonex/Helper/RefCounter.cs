namespace Bravonex.Helper
{
	/// <summary>
	/// Holds a counted reference: setting Item counts the new item up and the old one down, and an
	/// item whose count falls to 0 is freed. Setting null lets go of the item.
	/// </summary>
	public class RefCounter<T> where T : RefItem
	{
		private T item;
		private bool weak;

		public T Item
		{
			get { return this.item; }
			set
			{
				// The new item is counted first, so setting the same item again never frees it.
				if(!this.weak)
				{
					if(value != null) value.RefCount++;
					this.Release();
				}
				this.item = value;
			}
		}

		/// <summary>
		/// Gives up this holder's count but keeps the item readable; from then on Item no longer
		/// counts, because another holder owns it.
		/// </summary>
		public void SetToBeWeak()
		{
			if(!this.weak) this.Release();
			this.weak = true;
		}

		private void Release()
		{
			if(this.item != null && --this.item.RefCount == 0) this.item.OnFree();
		}
	}
}
