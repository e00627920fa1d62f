/*
 * Writes lists of files into ZIP archives with SharpZipLib. SaveOutdatedFiles keeps one archive
 * per dictionary key under the user's Documents folder and reports which files were new to an
 * existing archive. SaveAllFiles packs every list into one archive, storing each file under its
 * key plus its path without the root. If a file equals the given root file, that path is also
 * recorded in the archive comment. Progress text goes to subscribers of OnUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.SharpZipLib.Zip;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    public class ZipAddOnV2
    {
        // event use to write information to the caller
        public event Action<string>? OnUpdate;

        public ZipAddOnV2()
        {

        }

        /// <summary>
        /// Returns a map from key to lines like "[+] dir\file.txt" for files missing from that
        /// key's existing archive. It returns null when no archive gained a new file. For a newly
        /// created or empty archive, nothing is reported for that key.
        /// </summary>
        public Dictionary<string, List<string>>? SaveOutdatedFiles(Dictionary<string, List<string>> a_tabOutdatedFiles, string a_SubDirDoc)
        {
            sendUpdate("backup outdated files ...");

            string strDocPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string strLocalDir = Path.Combine(strDocPath, a_SubDirDoc);

            if (!Directory.Exists(strLocalDir))
            {
                Directory.CreateDirectory(strLocalDir);
            }

            // The delta map is rebuilt on each call, so results from an earlier call are
            // discarded.
            m_dicDelta = new Dictionary<string, List<string>>();

            foreach (KeyValuePair<string, List<string>> entry in a_tabOutdatedFiles)
            {
                // read existing file
                Dictionary<string, object>? dates = null;

                if (!m_dicDelta.ContainsKey(entry.Key))
                    m_dicDelta.Add(entry.Key, new List<string>());

                string fileTarget = Path.Combine(strLocalDir, entry.Key + ".zip");
                ZipFile zf;

                if (!File.Exists(fileTarget))
                {
                    // create new archive file
                    zf = ZipFile.Create(fileTarget);
                }
                else
                {
                    zf = new ZipFile(fileTarget);
                    IEnumerator z = zf.GetEnumerator();
                    while (z.MoveNext())
                    {
                        ZipEntry? y = z.Current as ZipEntry;
                        if (y != null)
                        {
                            if (dates == null)
                                dates = new Dictionary<string, object>();

                            // Entry names use '/', so they are converted before they are compared
                            // with the root-stripped local paths.
                            string strFile = ConvertPathFromZipEntry(y.Name);
                            if (!dates.ContainsKey(strFile))
                                dates.Add(strFile, y);
                        }
                    }
                }

                foreach (string file in entry.Value)
                {
                    // Local paths are compared without their root, so "C:\dir\f.txt" is looked up
                    // as "dir\f.txt".
                    string fileWithoutRoot = PathWithoutRoot(file);
                    if (dates != null)
                    {
                        if (!dates.ContainsKey(fileWithoutRoot))
                        {
                            m_dicDelta[entry.Key].Add("[+] " + fileWithoutRoot);
                        }
                    }
                }

                sendUpdate(" update " + entry.Key + ".zip (" + entry.Value.Count + " file(s))");
                // add all file and write to zip file
                zf.BeginUpdate();
                foreach (string file in entry.Value)
                {
                    zf.Add(file);
                }
                zf.CommitUpdate();
                zf.Close();

                // No modify, remove key
                if (m_dicDelta[entry.Key].Count <= 0)
                    m_dicDelta.Remove(entry.Key);

                // Sent once for each archive processed, not once for the whole call.
                sendUpdate("backup outdated files - completed");
            }

            if (m_dicDelta.Count <= 0)
                return null;

            return m_dicDelta;
        }

        /// <summary>
        /// Each file is stored as key plus its path without the root. With key "A", "C:\dir\f.txt"
        /// becomes "A\dir\f.txt" and "\\srv\share\f.txt" becomes "A\share\f.txt". It always returns
        /// true once the update is committed.
        /// </summary>
        public bool SaveAllFiles(Dictionary<string, List<string>> a_tabFiles, string a_strFileName, string a_strRootFile)
        {
            ZipFile zf;

            if (!File.Exists(a_strFileName))
            {
                // create new archive file
                zf = ZipFile.Create(a_strFileName);
            }
            else
            {
                zf = new ZipFile(a_strFileName);
            }

            zf.BeginUpdate();

            foreach (KeyValuePair<string, List<string>> entry in a_tabFiles)
            {
                foreach (string file in entry.Value)
                {
                    string? root = GetPathRoot(file);
                    string fileWithoutRoot = entry.Key + file.Replace(root, string.Empty);
                    if (file == a_strRootFile)
                    {
                        // The comment holds the root file's stored path, for example
                        // "ROOT=A\dir\f.txt". It is built the same way as the entry name.
                        zf.SetComment("ROOT=" + Path.Combine(entry.Key, PathWithoutRoot(a_strRootFile)));
                    }
                    zf.Add(file, fileWithoutRoot);
                }
            }

            zf.CommitUpdate();
            zf.Close();

            return true;
        }

        /// <summary>
        /// Returns the text before the first directory separator, skipping a leading "\\". So
        /// "C:\a\b" gives "C:" and "\\srv\share" gives "\\srv". It returns "" when there is no
        /// separator after the start.
        /// </summary>
        protected string? GetPathRoot(string a_strFile)
        {
            int iStart = 0;
            if (a_strFile.StartsWith(@"\\"))
                iStart += 2;

            int iIdx = a_strFile.IndexOf(Path.DirectorySeparatorChar, iStart);
            if (iIdx > 0)
            {
                return a_strFile.Substring(0, iIdx);
            }
            return "";
        }

        /// <summary>
        /// Removes a leading "\\" and then everything up to and including the first separator. So
        /// "C:\a\b" gives "a\b" and "\\srv\share\f" gives "share\f". A path with no separator, or
        /// one starting with a separator, keeps its remaining text.
        /// </summary>
        protected string PathWithoutRoot(string a_strFile)
        {
            string file = a_strFile;
            if (file.StartsWith(@"\\"))
                file = file.Substring(2);
            int iIdx = file.IndexOf(Path.DirectorySeparatorChar);
            if (iIdx > 0)
            {
                file = file.Substring(iIdx + 1);
            }
            return file;
        }

        /// <summary>
        /// ZIP entry names use '/', which this replaces with the platform separator, so "dir/f.txt"
        /// becomes "dir\f.txt" on Windows.
        /// </summary>
        protected string ConvertPathFromZipEntry(string a_strFile)
        {
            return a_strFile.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Virtual so subclasses can redirect the messages. With no subscriber, the message is
        /// dropped.
        /// </summary>
        protected virtual void sendUpdate(string strMessage)
        {
            if (OnUpdate != null)
                OnUpdate(strMessage);

        }

        private Dictionary<string, List<string>>? m_dicDelta;
    }
}
