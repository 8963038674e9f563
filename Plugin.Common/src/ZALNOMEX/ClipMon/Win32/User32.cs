/*
 * Declares the User32.dll entry points a window needs to join the clipboard viewer chain, leave it
 * again and pass messages on to the next window.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALNOMEX.ClipMon.Win32 {
	public class User32 {
		// The SetClipboardViewer function adds the specified window to the chain of clipboard viewers. 
		// Clipboard viewer windows receive a WM_DRAWCLIPBOARD message whenever the content of the 
		// clipboard changes. This function is used for backward compatibility with earlier versions 
		// of Windows. 
		// 
		// hWndNewViewer == Handle of the window to be added to the clipboard chain
		// Return is value if used. Handle is operation was success 
		[DllImport("User32.dll"
			,CharSet=CharSet.Auto) 
		] 
		public static extern IntPtr SetClipboardViewer(IntPtr hWnd);

		/// <summary>
		/// Removes hWndRemove from the viewer chain and links its predecessor to hWndNewNext, the
		/// handle SetClipboardViewer returned when hWndRemove joined.
		/// </summary>
		[DllImport("User32.dll"
			,CharSet=CharSet.Auto) 
		] 
		public static extern Boolean ChangeClipboardChain(IntPtr hWndRemove,  IntPtr hWndNewNext);

		/// <summary>
		/// Sends a message synchronously and returns the receiver's result, as a viewer does to
		/// forward clipboard messages down the chain.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
	}
}
