/*
 * Resolves Windows known-folder paths through the shell API and caches both the folder objects and
 * their paths. KnownFolders.Downloads asks GetInstance for an object, and GetInstance keeps one
 * KnownFolder per folder type. On its first read, KnownFolder.Path calls GetPath, which asks
 * Shell32 for the path by the type's GUID, copies the native string and frees it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Workstation.Model.Enums;

namespace Workstation.Model.Domain.Local
{
    public static class KnownFolders
    {
        /// <summary>
        /// Created on the first lookup and never emptied, so each folder type maps to one instance
        /// for the life of the process.
        /// </summary>
        static Dictionary<KnownFolderType, KnownFolder> _knownFolderInstances;

        public static KnownFolder Downloads
        {
            get
            {
                return GetInstance(KnownFolderType.Downloads);
            }
        }

        /// <summary>
        /// Returns the stored instance for the type, or builds and stores one on the first request
        /// for that type.
        /// </summary>
        private static KnownFolder GetInstance(KnownFolderType type)
        {
            if (_knownFolderInstances == null)
            {
                _knownFolderInstances = new Dictionary<KnownFolderType, KnownFolder>();
            }
            KnownFolder knownFolder = null;
            if(!_knownFolderInstances.TryGetValue(type, out knownFolder))
            {
                knownFolder = new KnownFolder(type);
                _knownFolderInstances.Add(type, knownFolder);
            }
            return knownFolder;
        }
    }

    public sealed class KnownFolder
    {
        [DllImport("Shell32.dll")]
        private static extern int SHGetKnownFolderPath(
            [MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

        [Flags]
        private enum KnownFolderFlags : uint
        {
            DefaultPath = 0x00000400,
            DontVerify = 0x00004000,
        }

        private string _path;

        public KnownFolder(KnownFolderType type)
        {
            Type = type;
        }

        public KnownFolderType Type
        {
            get;
            private set;
        }

        public string Path
        {
            get
            {
                // If GetPath throws, _path stays null, so the next read tries the shell call
                // again.
                if (_path == null)
                {
                    // DontVerify returns the path even when the folder does not exist on disk.
                    _path = GetPath(KnownFolderFlags.DontVerify);
                }
                return _path;
            }
        }

        private string GetPath(KnownFolderFlags flags)
        {
            IntPtr pszPath;
            // The zero token asks for the folder of the calling user.
            int num = SHGetKnownFolderPath(Type.GetGuid(), (uint)flags, new IntPtr(0), out pszPath);

            // A negative HRESULT is a failure. Zero or above means the shell allocated a path
            // string.
            if (num >= 0)
            {
                var result = Marshal.PtrToStringUni(pszPath);
                // The shell allocates the string with the COM task allocator, so it is freed once
                // it has been copied into a managed string.
                Marshal.FreeCoTaskMem(pszPath);
                return result;
            }

            // The failing HRESULT is kept as the exception's error code.
            throw new ExternalException("Cannot get the known folder path. It may not be available on this system.", num);
        }
    }
}
