/*
 * A COM interop view of the Windows Script Host shell that exposes only CreateShortcut, at
 * dispatch id 1002. That method returns the shortcut as an IDispatch object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("f935dc21-1cf0-11d0-adb9-00c04fd58a0b")]
    [TypeIdentifier]
    public interface IWshShell
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In] [MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
