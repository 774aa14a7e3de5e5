/*
 * Declares a COM interop binding to a registration component: an interface with two methods and a
 * creatable class that implements it along with MLRegistration. Calls on the class have no managed
 * body and are forwarded by the runtime to the native object. The GUIDs and DispId values must
 * match the registered component exactly.
 */
using System.Runtime.InteropServices;
using METALIBLib;

namespace MelroRa.Zenranix
{

    /// <summary>
    /// Dual and dispatchable, so callers may bind through the vtable or through IDispatch; the
    /// method order here defines the vtable slots.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("AF42E4DF-ACA3-44FF-ACA4-2E96E6C12F74")]
    internal interface IMLRegistration
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1610743808)]
        void SetRegistrationInfo([MarshalAs(UnmanagedType.BStr)] string sRegistrationName, [MarshalAs(UnmanagedType.BStr)] string sRegistrationKey);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1610743809)]
        void DisplayAboutDlg();
    }

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so clients reach the methods
    /// only through the implemented interfaces.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9CCFD6AB-4913-48CF-BA8F-A82AFD870122")]
    [System.Runtime.InteropServices.TypeLibType(TypeLibTypeFlags.FCanCreate)]
    internal class MLRegistrationClass : IMLRegistration, MLRegistration
    {
        /// <summary>
        /// Both methods are extern InternalCall members, and each DispId matches its counterpart in
        /// IMLRegistration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1610743809)]
        public extern virtual void DisplayAboutDlg();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispId(1610743808)]
        public extern virtual void SetRegistrationInfo([MarshalAs(UnmanagedType.BStr)] string sRegistrationName, [MarshalAs(UnmanagedType.BStr)] string sRegistrationKey);
    }

}
