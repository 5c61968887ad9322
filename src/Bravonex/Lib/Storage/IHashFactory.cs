/*
 * Produces a hash as bytes from a byte array or a Stream.
 */
using System.IO;

namespace Bravonex.Lib.Storage
{
	public interface IHashFactory
	{
		int Size { get; }
		byte[] Create(byte[] data);
		byte[] Create(Stream stream);
	}
}
