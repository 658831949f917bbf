/*
 * Lets an object append itself to a ByteList and return a ByteList.
 */
namespace GallaVia
{
	public interface IByteListAppendable
	{
		ByteList AppendBytes(ByteList bl);
	}
}
