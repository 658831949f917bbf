/*
 * Declares P/Invoke bindings to user32.dll for the desktop window handle, a window's device
 * context and its screen rectangle.
 */
using System;
using System.Runtime.InteropServices;

namespace GallaVia
{
	public class User32
	{
		/// <summary>
		/// Sequential layout keeps the fields in the native RECT order: left, top, right, bottom.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		/// <summary>
		/// Releases a device context obtained from GetWindowDC.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);
	}
}
