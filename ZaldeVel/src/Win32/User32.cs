using System;
using System.Runtime.InteropServices;

namespace ZaldeVel.Win32
{
	// Various methods and classes required to access functionality provided by user32.dll
	public static class User32
	{
		/// <summary>
		/// Sequential layout keeps field order matching the native LASTINPUTINFO structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct LASTINPUTINFO
		{
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 cbSize;
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 dwTime;

			/// <summary>
			/// cbSize must be set to this size before calling GetLastInputInfo, or the call fails.
			/// </summary>
			public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
		}

		/// <summary>
		/// Returns false on failure; on success dwTime holds the tick count of the last input
		/// event.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
	}
}
