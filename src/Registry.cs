/*
 * Opens a registry subkey in an explicitly chosen 32-bit or 64-bit registry view. OpenSubKey reads
 * the parent key's native handle from RegistryKey's private hkey field. It passes that handle to
 * RegOpenKeyEx, adding the view flag to the access mask. The new native handle is then wrapped
 * back into a RegistryKey through non-public constructors found by reflection.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;
using System.Reflection;

namespace HelpLibManagerLauncher
{
    public class Registry
    {
        /// <summary>
        /// These are Win32 samDesired flags that get ORed into the access mask; None adds no flag.
        /// </summary>
        public enum RegWow64Options
        {
            None = 0,
            KEY_WOW64_64KEY = 0x100,
            KEY_WOW64_32KEY = 0x200
        }

        private enum RegistryRights
        {
            ReadKey = 131097,
            WriteKey = 131078
        }

        /// <summary>
        /// Reads the private hkey SafeHandle by reflection; if the runtime has no such field,
        /// GetField returns null and the GetValue call throws.
        /// </summary>
        private static IntPtr GetRegistryKeyHandle(RegistryKey RegisteryKey)
        {
            FieldInfo FieldInfo;
            SafeHandle SafeHandle;
            Type KeyType = Type.GetType("Microsoft.Win32.RegistryKey");
            FieldInfo = KeyType.GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
            SafeHandle = (SafeHandle)FieldInfo.GetValue(RegisteryKey);
            return SafeHandle.DangerousGetHandle();
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int RegOpenKeyEx(
            IntPtr hKey,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSubKey,
            int ulOptions,
            int samDesired,
            ref IntPtr phkResult);

        public static RegistryKey OpenSubKey(
            RegistryKey ParentKey,
            string SubKeyName,
            bool Writeable,
            RegWow64Options Options)
        {
            if (ParentKey == null || GetRegistryKeyHandle(ParentKey).Equals(IntPtr.Zero))
            {
                throw new Exception("OpenSubKey: Parent key is not open");
            }
            int RetVal;
            // Writeable swaps ReadKey for WriteKey rather than combining them; for example, a read
            // in the 64-bit view asks for 131097 | 0x100 = 131353.
            int Access = (int)RegistryRights.ReadKey;
            if (Writeable) Access = (int)RegistryRights.WriteKey;
            IntPtr SubKeyHandle = IntPtr.Zero;
            RetVal = RegOpenKeyEx(GetRegistryKeyHandle(ParentKey), ref SubKeyName, 0, Access | (int)Options, ref SubKeyHandle);
            if (RetVal != 0)
            {
                // RegOpenKeyEx returns its error code rather than setting the last Win32 error.
                throw new Exception("OpenSubKey: Exception encountered opening key", new Win32Exception(RetVal));
            }
            // The returned key owns the opened handle, so disposing it closes the handle.
            return PointerToRegistryKey(SubKeyHandle, Writeable, true);
        }

        /// <summary>
        /// Builds SafeRegistryHandle(hKey, ownsHandle) and then RegistryKey(handle, writable), both
        /// through non-public constructors; if either constructor is not found, GetConstructor
        /// returns null and Invoke throws.
        /// </summary>
        private static RegistryKey PointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            System.Reflection.ConstructorInfo SafeRegistryHandleConstructor;
            System.Reflection.ConstructorInfo RegistryKeyConstructor;
            object RegistryKeyHandle;
            const BindingFlags InstanceFlags = BindingFlags.NonPublic | BindingFlags.Instance;

            // SafeRegistryHandle is looked up in the same assembly that defines
            // SafeHandleZeroOrMinusOneIsInvalid.
            SafeRegistryHandleConstructor =
                    typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType(
                            "Microsoft.Win32.SafeHandles.SafeRegistryHandle").GetConstructor(
                                    InstanceFlags, null, new Type[] { typeof(IntPtr), typeof(bool) }, null);
            RegistryKeyHandle = SafeRegistryHandleConstructor.Invoke(new object[] { hKey, ownsHandle });
            RegistryKeyConstructor = typeof(Microsoft.Win32.RegistryKey).GetConstructor(
                    InstanceFlags, null, new Type[] { RegistryKeyHandle.GetType(), typeof(bool) }, null);
            return (Microsoft.Win32.RegistryKey)RegistryKeyConstructor.Invoke(new object[] { RegistryKeyHandle, writable });
        }
    }
}
