/*
 * Signature for a Win32 window procedure callback, with all arguments pointer-sized.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;


namespace ZALNOMEX.ClipMon.Win32
{
    public delegate Int32 WindowProcDelegate(IntPtr hw, IntPtr uMsg, IntPtr wParam, IntPtr lParam);
}
