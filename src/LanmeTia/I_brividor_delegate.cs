using System;

namespace LanmeTia
{
	/// <summary>
	/// The custom event handler.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="a">Event arguments.</param>
	public delegate void CustomEventHandler<T> (System.Object sender, CustomEventArgs<T> a);
}
