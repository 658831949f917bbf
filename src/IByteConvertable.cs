/*
 * Exposes an object's byte size and a method that returns its bytes as an array.
 */
namespace GallaVia
{
	public interface IByteConvertable
	{
		int BytesSize { get; }
		byte[] GetBytes();
	}
}
