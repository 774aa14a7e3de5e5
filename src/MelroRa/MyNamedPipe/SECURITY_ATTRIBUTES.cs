/*
 * Declares sequential layouts of the Win32 security attributes and security descriptor structures,
 * for use in native calls.
 */
using System.Security;
using System.Security.Permissions;
using System;

namespace MelroRa.MyNamedPipe
{
    public struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// Per Win32 convention, this holds the structure's size in bytes.
        /// </summary>
        public int nLength;
        public System.IntPtr lpSecurityDescriptor;
        public bool bInheritHandle;
    }
    public struct SECURITY_DESCRIPTOR
    {
        byte revision;
        byte sbz1;
        ushort control;
        IntPtr owner;
        IntPtr group;
        IntPtr sacl;
        IntPtr dacl;
    }
}
