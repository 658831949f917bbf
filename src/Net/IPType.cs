/*
 * Maps IP version choices onto AddressFamily values so each member converts to and from
 * AddressFamily by a plain cast.
 */
using System.Net.Sockets;

namespace GallaVia.Net
{
	public enum IPType
	{
		Any = AddressFamily.Unspecified,
		IPV4 = AddressFamily.InterNetwork,
		IPV6 = AddressFamily.InterNetworkV6
	}
}
