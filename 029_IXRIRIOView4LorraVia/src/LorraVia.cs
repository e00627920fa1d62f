/*
 * Serves as the add-on entry point the host talks to. setDatabase reads any /LorraVia command-line
 * argument and keeps the shared language manager in step with the database language. It then
 * builds the single dockable LorraViaWindow, which addOnWindows hands to the host. The menu,
 * toolbar and list-view column lists are all null.
 */
namespace IXRIRIO.View4.LorraVia;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.Common;
using IXRIRIO.Common.Security;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Views;

public class LorraVia : ITV4AddOn
{
    /// <summary>
    /// The array is built from m_window on each read, so setDatabase must run first; until then it
    /// holds a single null entry.
    /// </summary>
    public IList<IAddOnWindow> addOnWindows => new IAddOnWindow[] { this.m_window };
    public IList<IAddOnMenuItem> addOnMenuItems => null;
    public IList<IAddOnToolBarItem> addOnToolBarItems => null;
    public IList<IAddOnListViewColumn> addOnListViewColumns => null;
    public void setDatabase(IBaseDatabase a_baseDatabase)
    {
        // Parse returns null when no "/LorraVia" argument is present, and the window then opens
        // with no serial number and no automatic export.
        var addOnCommandLineArguments = LorraViaCommandLineArguments.Parse(Environment.GetCommandLineArgs());

        LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);
        // This handler is added before the LorraViaWindow below is constructed, so it is
        // registered before the window's own language handler.
        a_baseDatabase.languageChangedEvent += (sender, e) =>
        {
            LorraViaResources.LanguageManager.setLanguage(a_baseDatabase.language);
        };

        this.m_window = new LorraViaWindow(a_baseDatabase, addOnCommandLineArguments);
    }
    
    public void setOtherSettings(Dictionary<string, string> a_otherSettings) { }
    public void startAddOn() { }
    public void startAddOnsCompleted() { }
    public int executeNonGUIOperations()
    {
        return 0;
    }

    public static System.Version AddOnVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;
    public static string GetAddOnVersionText(int a_fieldCount = 3) => $"v.{AddOnVersion.ToString(a_fieldCount)}";

    private LorraViaWindow m_window;
}
