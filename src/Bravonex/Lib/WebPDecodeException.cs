/*
 * Exception type for WebP decoding errors, carrying only a message.
 */
using System;

namespace Bravonex.Lib
{
	public class WebPDecodeException : Exception
	{
		public WebPDecodeException(string message) : base(message)
		{
		}
	}
}
