/*
 * Debug detail levels from None to RawData, numbered upward from zero in declaration order.
 */
using System.IO;

using FileMode = System.IO.FileMode;
using GallaVia.Debug;

namespace GallaVia
{
	public enum eDebugLevel
	{
		None,
		Exceptions,
		Errors,
		Warnings,
		Messages,
		QuickDebug,
		DeepDebug,
		RawData,
	}
}
