using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Bravonex.Lib
{
	/// <summary>
	/// Outside Unity there is no "webpdecoder" plug-in: WebPDecoder's imports go to the system's
	/// libwebp (Debian package libwebp7), which has the same functions.
	/// </summary>
	static class WebPLibrary
	{
		[ModuleInitializer]
		internal static void Register()
		{
			NativeLibrary.SetDllImportResolver(typeof(WebPLibrary).Assembly, (name, assembly, path) =>
				name == "webpdecoder" ? NativeLibrary.Load("libwebp.so.7") : IntPtr.Zero);
		}
	}
}
