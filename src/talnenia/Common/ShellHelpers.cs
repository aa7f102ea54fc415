/*
 * Opens Explorer windows on given paths with the items selected, using shell item identifier lists
 * (PIDLs) parsed from the desktop folder, and runs a hidden command-line process. Paths are
 * checked against the file system and grouped by parent directory. Each group becomes one
 * SHOpenFolderAndSelectItems call on a folder PIDL, with child PIDLs parsed relative to that
 * folder. PIDLs created by the ShowFileProperties overloads are released with CoTaskMemFree in
 * finally blocks once the shell call returns. RunCommand drains the process output and reports
 * success by exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace talnenia.Common
{
    public static class ShellHelpers
    {
        #region Variables
        /// <summary>
        /// The IShellFolder interface GUID is passed by ref to BindToObject so the shell returns
        /// that interface; it has to be a field because a ref argument needs a variable.
        /// </summary>
        internal static Guid ShellFolderIID = typeof(NativeMethods.IShellFolder).GUID;
        #endregion

        internal static IntPtr ParseDisplayName(NativeMethods.IShellFolder shellFolder, string name)
        {
            uint cchEaten;
            uint pdwAttributes = 0;
            IntPtr pidl;
            // The caller owns the PIDL written to pidl and must release it with CoTaskMemFree, as
            // the ShowFileProperties overloads do.
            shellFolder.ParseDisplayName(IntPtr.Zero, null, name, out cchEaten, out pidl, ref pdwAttributes);
            return pidl;
        }

        internal static IntPtr ParseDisplayName(string name)
        {
            return ParseDisplayName(NativeMethods.SHGetDesktopFolder(), name);
        }

        internal static NativeMethods.IShellFolder BindToObject(NativeMethods.IShellFolder shellFolder, IntPtr pidl)
        {
            NativeMethods.IShellFolder newFolder;
            // A failing HRESULT becomes a .NET exception here, so newFolder is returned only on
            // success.
            Marshal.ThrowExceptionForHR(shellFolder.BindToObject(pidl, null, ref ShellFolderIID, out newFolder));
            return newFolder;
        }

        internal static NativeMethods.IShellFolder BindToObject(IntPtr pidl)
        {
            return BindToObject(NativeMethods.SHGetDesktopFolder(), pidl);
        }

        internal static void OpenFolderAndSelectItems(IntPtr pidl, IntPtr[] pidls, bool edit)
        {
            // The flag maps to the native value 1 or 0; 1 asks the shell to open the selection for
            // editing instead of plainly selecting it.
            NativeMethods.SHOpenFolderAndSelectItems(pidl, pidls, edit ? 1 : 0);
        }

        internal static void ShowFileProperties(string file, bool open = false)
        {
            if (file == null)
            {
                throw new ArgumentNullException(global::A.KP.V(41724));
            }

            // The full path is parsed from the desktop, giving an absolute PIDL; with no child
            // array, the shell opens the containing folder and selects that item.
            IntPtr pidl = ParseDisplayName(file);

            try
            {
                OpenFolderAndSelectItems(pidl, null, open);
            }
            finally
            {
                NativeMethods.CoTaskMemFree(pidl);
            }
        }

        internal static IEnumerable<FileSystemInfo> GetFileSystemInfos(IEnumerable<string> paths)
        {
            foreach (var item in paths)
            {
                var path = item;

                // A trailing separator is trimmed so "C:\dir\" and "C:\dir" both resolve to the
                // same directory; a drive root such as "C:\" keeps it.
                if ((path.EndsWith(Path.DirectorySeparatorChar.ToString()) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString())) && path.Length > Path.GetPathRoot(path).Length)
                {
                    // For "C:\dir\" the root "C:\" is 3 characters long and the path 7, so the
                    // last character is dropped; for "C:\" both lengths are 3 and nothing is
                    // removed.
                    path = path.Remove(path.Length - 1);
                }

                if (Directory.Exists(path))
                {
                    yield return new DirectoryInfo(path);
                }
                else if (File.Exists(path))
                {
                    yield return new FileInfo(path);
                }
                else
                {
                    // The method is an iterator, so this exception is raised only when the caller
                    // enumerates as far as the missing path, not when the method is called.
                    throw new FileNotFoundException(string.Format(global::A.KP.V(41802), path), path);
                }
            }
        }

        internal static void ShowFileProperties(string directory, ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException(global::A.KP.V(41733));
            }
            if (files.Count == 0)
            {
                return;
            }

            IntPtr pidl = ParseDisplayName(directory);

            try
            {
                var shellFolder = BindToObject(pidl);
                // Each name is parsed by the bound folder, so names are relative to directory and
                // the resulting PIDLs are children of pidl, which is the form the native call
                // needs.
                var pidls = files.Select(file => ParseDisplayName(shellFolder, file)).ToArray();
                try
                {
                    OpenFolderAndSelectItems(pidl, pidls, false);
                }
                finally
                {
                    // Child PIDLs are freed even if the shell call throws; the folder PIDL is
                    // freed afterwards in the outer finally.
                    foreach (var item in pidls)
                    {
                        NativeMethods.CoTaskMemFree(item);
                    }
                }
            }
            finally
            {
                NativeMethods.CoTaskMemFree(pidl);
            }
        }

        internal static void ShowFileProperties(params string[] paths)
        {
            // The cast routes the array to the IEnumerable<string> overload; without it, overload
            // resolution would pick this params method again and recurse forever.
            ShowFileProperties((IEnumerable<string>)paths);
        }

        internal static void ShowFileProperties(IEnumerable<string> paths)
        {
            if (paths == null)
            {
                throw new ArgumentNullException(global::A.KP.V(41752));
            }

            ShowFileProperties(GetFileSystemInfos(paths));
        }

        internal static void ShowFileProperties(IEnumerable<FileSystemInfo> entries)
        {
            if (entries == null)
            {
                throw new ArgumentNullException(global::A.KP.V(41752));
            }

            // ToArray runs GetFileSystemInfos to completion, so a single missing path throws
            // before any Explorer window opens.
            var entriesArray = entries.ToArray();

            if (entriesArray.Count() == 0)
            {
                return;
            }

            // Entries are grouped by parent directory: C:\a\x.txt, C:\a\y.txt and C:\b\z.txt give
            // one call for C:\a with x.txt and y.txt, and one for C:\b with z.txt.
            foreach (var group in entriesArray.GroupBy(entry => Path.GetDirectoryName(entry.FullName)))
            {
                ShowFileProperties(Path.GetDirectoryName(group.First().FullName), group.Select(entry => entry.Name).ToList());
            }
        }

        internal static bool RunCommand(string path, bool isAdmin)
        {
            bool bOk = false;
            try
            {
                // isAdmin chooses between two stored strings. The chosen one is placed in the
                // argument string, and the path is then inserted between two copies of another
                // stored piece.
                string tok = global::A.KP.V(4114);

                if (!isAdmin)
                {
                    tok = global::A.KP.V(41763);
                }
                string eParams = global::A.KP.V(41772) + tok + global::A.KP.V(3144) + path + global::A.KP.V(3144);

                Process cmdProc = new Process();

                cmdProc.StartInfo.FileName = global::A.KP.V(41777);
                cmdProc.StartInfo.Arguments = eParams;
                cmdProc.StartInfo.UseShellExecute = false;
                cmdProc.StartInfo.CreateNoWindow = true;
                cmdProc.StartInfo.RedirectStandardOutput = true;
                cmdProc.Start();
                // The output is read to its end first, so a full pipe cannot stall the process
                // while this waits for it to end.
                cmdProc.StandardOutput.ReadToEnd();
                cmdProc.WaitForExit();
                // Any exception, including a failed Start, leaves bOk false, so false means either
                // a nonzero exit code or no completed run.
                bOk = (cmdProc.ExitCode == 0);
                cmdProc.Close();
            }
            catch
            {
            }

            return bOk;
        }
    }
}
