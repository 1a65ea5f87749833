/*
 * Creates Windows shortcut (.lnk) files through the WScript.Shell COM object. The shell is reached
 * by late binding: CreateShortcut is invoked by name, its result is cast to the declared
 * IWshShortcut interface, its properties are set and Save writes the file. The shell type and
 * object are created once, by the static initializers, on first use of the class. If the ProgID
 * cannot be resolved, GetTypeFromProgID yields null, Activator.CreateInstance throws, and the
 * class fails to initialize. CreateProgTV3 is a fixed use of Create for the program's desktop
 * shortcut.
 */
using System;
using System.IO;
using System.Reflection;
using Tools;
using TALSALIA.Engines;
using UIC;
using ProgSharedRes;
using TALSALIA.Managers;
using System.Runtime.InteropServices;

namespace CommonWin32
{
    public class Shortcut
    {
        /// <summary>
        /// Declared as a dual COM interface (TypeLibType 0x1040). Its members must keep this order,
        /// these DispIds and this GUID, because calls through the cast go to the COM object's
        /// interface layout; RelativePath can only be set.
        /// </summary>
        [ComImport]
        [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
        [TypeLibType((short)0x1040)]
        interface IWshShortcut
        {
            [DispId(0)]
            string FullName { [return: MarshalAs(UnmanagedType.BStr)]get; }
            [DispId(1000)]
            string Arguments { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1001)]
            string Description { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1002)]
            string Hotkey { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1003)]
            string IconLocation { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1004)]
            string RelativePath { [param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1005)]
            string TargetPath { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [DispId(1006)]
            int WindowStyle { get;[param: In]set; }
            [DispId(1007)]
            string WorkingDirectory { [return: MarshalAs(UnmanagedType.BStr)]get;[param: In][param: MarshalAs(UnmanagedType.BStr)]set; }
            [TypeLibFunc((short)0x0040)]
            [DispId(2000)]
            void Load([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
            [DispId(2001)]
            void Save();
        }

        /// <summary>
        /// Static fields initialize in text order, so m_type is set before m_shell uses it.
        /// </summary>
        private static Type m_type = Type.GetTypeFromProgID("WScript.Shell");
        private static object m_shell = Activator.CreateInstance(m_type);

        public static void Create(string fileName, string targetPath, string arguments, string workingDirectory, string description, string hotkey, string iconPath)
        {
            // CreateShortcut only builds the shortcut object in memory; nothing is written until
            // Save below.
            var shortcut = (IWshShortcut)m_type.InvokeMember("CreateShortcut",
                BindingFlags.InvokeMethod, null, m_shell, new object[] { fileName });

            shortcut.Description = description;
            shortcut.Hotkey = hotkey;
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = workingDirectory;
            shortcut.Arguments = arguments;

            // With no icon path, IconLocation is left as the shell sets it.
            if(!String.IsNullOrEmpty(iconPath))
                shortcut.IconLocation = iconPath;

            shortcut.Save();

        }

        /// <summary>
        /// Puts ProgTV.lnk on the current user's desktop. It points to ProgTV.exe in the
        /// application folder and starts in that folder, with no arguments, hotkey or icon.
        /// </summary>
        public static void CreateProgTV3()
        {
            string exe = "ProgTV";
            string root = MyFolders.GetApplicationPath().GetPath();
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), exe + ".lnk"); // filename is the shortcut
            string targetPath = Path.Combine(root, exe + ".exe"); // application to be launched

            Create(fileName, targetPath, "", root, "ProgTV 3", "", "");
        }
    }
}
