/*
 * Declares a managed layout of the shell's file information structure for platform calls, with
 * fixed-size inline string buffers.
 */
using System;
using System.Runtime.InteropServices;


namespace ZALNOMEX.Windows.WIN32API.Shell32
{
    public class Shell32
    {
        public const int MAX_PATH = 260;
        protected struct structSHFILEINFO
        {
            public IntPtr hIcon;
            public Int16 iIcon;
            public int dwAttributes;
            /// <summary>
            /// With no StructLayout attribute the struct is sequential with ANSI characters, so
            /// this buffer marshals as MAX_PATH single-byte characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };
    }
}
