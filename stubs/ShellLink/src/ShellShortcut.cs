// Stand-in for the MSjogren ShellLink sample wrapper (not available): a Windows shortcut (.lnk)
// file, read and written through the shell link COM object.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace MSjogren.Samples.ShellLink {
  public class ShellShortcut : IDisposable {
    private const int MAX_PATH = 260;
    private const int INFOTIPSIZE = 1024;
    private static readonly Guid CLSID_ShellLink = new Guid("00021401-0000-0000-C000-000000000046");

    private readonly string m_strLinkPath;
    private IShellLinkW m_link;

    public ShellShortcut(string a_strLinkPath) {
      m_strLinkPath = a_strLinkPath;
      m_link = (IShellLinkW)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_ShellLink, true));
      if (File.Exists(a_strLinkPath)) {
        ((IPersistFile)m_link).Load(a_strLinkPath, 0);
      }
    }

    public string Arguments {
      get {
        StringBuilder sb = new StringBuilder(INFOTIPSIZE);
        m_link.GetArguments(sb, sb.Capacity);
        return sb.ToString();
      }
      set { m_link.SetArguments(value); }
    }

    public string Description {
      get {
        StringBuilder sb = new StringBuilder(INFOTIPSIZE);
        m_link.GetDescription(sb, sb.Capacity);
        return sb.ToString();
      }
      set { m_link.SetDescription(value); }
    }

    public string WorkingDirectory {
      get {
        StringBuilder sb = new StringBuilder(MAX_PATH);
        m_link.GetWorkingDirectory(sb, sb.Capacity);
        return sb.ToString();
      }
      set { m_link.SetWorkingDirectory(value); }
    }

    /// <summary>
    /// The file the shortcut starts.
    /// </summary>
    public string Path {
      get {
        StringBuilder sb = new StringBuilder(MAX_PATH);
        m_link.GetPath(sb, sb.Capacity, IntPtr.Zero, 0);
        return sb.ToString();
      }
      set { m_link.SetPath(value); }
    }

    public void Save() {
      ((IPersistFile)m_link).Save(m_strLinkPath, true);
    }

    public void Dispose() {
      if (m_link != null) {
        Marshal.ReleaseComObject(m_link);
        m_link = null;
      }
    }
  }
}
