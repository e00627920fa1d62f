using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

#nullable enable

namespace IXRIRIO.Trovis5006_TV4;

/// <summary>
/// Static entry points for the edit actions. Each one reads and writes the module's parameter list
/// purely by position, so every index below must match the order in which the parameters are passed
/// to the action.
/// </summary>
public class CAction
{
    //--------------------------------------------------------
    // Converts the data-storage path '...\IXRIRIO AG\TROVIS-VIEW\5006\xxx.xml' to CTurboDataSet or vice versa.
    //--------------------------------------------------------

    // Generate pathname for XML file for loading/saving the data from MyDocuments
    private const string STR_PATH_APPDATA_COMPANY = "IXRIRIO AG";
    private const string STR_PATH_APPDATA_APPLICATION = "TROVIS-VIEW";
    private const string STR_PATH_APPDATA_MODULE = "5006";

    private const string STR_DB_FILENAME_POSTFIX = "_data";
    private const string STR_DB_FILENAME_EXTENSION = ".xml";

    private const string STR_DB_TABLE_TANK = "Tank";
    private const string STR_DB_TABLE_GAS = "Gas";

    /// <summary>
    /// Builds MyDocuments\&lt;company&gt;\TROVIS-VIEW\5006\&lt;ModuleKey&gt;_data.xml, falling
    /// back to &lt;ModuleDirectory&gt;\&lt;ModuleKey&gt;_data.xml. For a module named "X", the
    /// file name is "X_data.xml".
    /// </summary>
    private static string getPathnameDB(IApplicationInfo a_applicationInfo)
    {
        // The same file name is used in both folders, so the module directory copy is found only
        // when nothing with that name exists under MyDocuments.
        string fileName = a_applicationInfo.getAdditionalValue("ModuleKey").ToString() + STR_DB_FILENAME_POSTFIX + STR_DB_FILENAME_EXTENSION;
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), STR_PATH_APPDATA_COMPANY, STR_PATH_APPDATA_APPLICATION, STR_PATH_APPDATA_MODULE);
        string pathnameData = Path.Combine(path, fileName);

        // The MyDocuments copy always wins when it exists. Otherwise the module-directory path is
        // returned even if that file does not exist either, and the save actions later write to
        // that same returned path.
        if (!System.IO.File.Exists(pathnameData))  //if data file isn't found in MyDocuments, search in module directory
            pathnameData = Path.Combine(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), fileName);

        return pathnameData;
    }


    //--------------------------------------------------------
    // Load data from database functions
    //--------------------------------------------------------

    public static CSimpleEditActionResult DB_Tank_Load(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Create the window
        var tankDataWindow = new CTankDataWindow(a_applicationInfo);
        // Setting Owner makes the dialog modal to the main window.
        tankDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        // The language was set at the top of the method, so the title is looked up in the current
        // language.
        tankDataWindow.Title = CStaticLanguage.rm.getString("strCTankDataLoadTitle");
        tankDataWindow.isLoadingData = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // The file is read before any window is shown, so a missing or unreadable file ends
            // the action before the user sees the dialog.
            turboDataSet.readXml(pathnameData);
            // Fill window content with loaded data
            tankDataWindow.dataTable = turboDataSet.getTable(STR_DB_TABLE_TANK);
            // Display window
            if ((tankDataWindow.dataTable != null && tankDataWindow.dataTable.getRowCount() > 0) == true)  // of database is empty, show a message and don't display the window
            {
                // ShowDialog returns a nullable bool. Its value becomes the action result, so
                // cancelling returns false and leaves the parameters untouched.
                result = tankDataWindow.ShowDialog().Value;
                // If return value is True, all entered values are copied to the module
                if (result == true)
                {
                    // Nine parameters are written in fixed order: name, filling level, bottom,
                    // diameter, length, angle, the constant at index 6, bottom radius, corner
                    // radius. Inserting or reordering a parameter shifts every later slot.
                    int paramterIndex = 0;
                    a_params[paramterIndex].Value = tankDataWindow.displayName; paramterIndex++;
                    a_params[paramterIndex].Value = tankDataWindow.fillingLevel; paramterIndex++;
                    a_params[paramterIndex].intValue = tankDataWindow.bottom; paramterIndex++;
                    a_params[paramterIndex].Value = tankDataWindow.diameter; paramterIndex++;
                    a_params[paramterIndex].Value = tankDataWindow.length; paramterIndex++;
                    a_params[paramterIndex].Value = tankDataWindow.angle; paramterIndex++;
                    // Slot 6 is not taken from the window. It is always forced to 2 whenever a
                    // tank record is loaded.
                    a_params[paramterIndex].intValue = 2; paramterIndex++;           // always use 'Other' for 'Lagerpolstermittel'
                    a_params[paramterIndex].Value = tankDataWindow.bottomRadius; paramterIndex++;
                    a_params[paramterIndex].Value = tankDataWindow.cornerRadius; paramterIndex++;
                }
            }
            else
            {
                // Show message
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // The message box provider comes from the application info. The cast assumes the
                // entry exists and implements IMessageBoxProvider.
                messageBox.Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    // function to load data of medium from database
    public static CSimpleEditActionResult DB_Gas_Load(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from modul and extract needed data
        CObject5006_200 myModul = new CObject5006_200();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        // extractData advances paramterIndex past the container parameters. The medium index is
        // therefore the first slot after them, and the medium's own data follows it.
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium myMedium = myModul.getMedium(medium_index);
        // The medium's parameters start right after the medium index. This call must come after
        // the index increment, or the medium reads the wrong slots.
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Create the window
        var mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
        mediumDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
        mediumDataWindow.isLoadingData = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // The gas actions use the same data file as the tank actions, reading and writing only
            // the "Gas" table.
            turboDataSet.readXml(pathnameData);
            // Fill window content with loaded data
            mediumDataWindow.dataTable = turboDataSet.getTable(STR_DB_TABLE_GAS);
            // Display window
            if ((mediumDataWindow.dataTable != null && mediumDataWindow.dataTable.getRowCount() > 0) == true)  // of database is empty, show a message and don't display the window
            {
                // A cancelled selection returns false, and the module parameters stay unchanged.
                result = mediumDataWindow.ShowDialog().Value;
                // If return value is True, the selected values are copied to the module
                if (result == true)
                {
                    // Copy values to module
                    myMedium.gasName = mediumDataWindow.displayName;
                    // Only these seven fields are taken from the selected database row. All other
                    // medium fields keep the values extracted from the parameters.
                    myMedium.rPressure = mediumDataWindow.tankPressure;
                    myMedium.RRho_FL = mediumDataWindow.liquidDensity;
                    myMedium.RRho_FL_mix = mediumDataWindow.mixingDensity;
                    myMedium.RRho_GN = mediumDataWindow.gasDensity;
                    myMedium.RRho_GB = mediumDataWindow.tankGasDensity;
                    myMedium.RRho_GL = mediumDataWindow.lineGasDensity;
                    // Update data of container and of medium
                    paramterIndex = 0;
                    myModul.container.updateData(a_params, ref paramterIndex);
                    myModul.updateMediumData(a_params, ref paramterIndex);
                    // Update additional Results
                    a_params[paramterIndex].doubleValue = myMedium.RRho_GN;
                    paramterIndex++;
                }
            }
            else
            {
                // Show message
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBox.Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    //--------------------------------------------------------
    // Load data from database to datatable function
    //--------------------------------------------------------

    public static CSimpleEditActionResult DB_Gas_Load_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from modul and extract needed data
        CObject5006_300 myModul = new CObject5006_300();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        // Same layout as the 200 variant: container parameters, then the medium index, then the
        // medium data.
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium300 myMedium = myModul.getMedium300(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Create the window
        var mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
        mediumDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
        mediumDataWindow.isLoadingData = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // Reads the same data file that the tank and 200 gas actions use.
            turboDataSet.readXml(pathnameData);
            // Fill window content with loaded data
            mediumDataWindow.dataTable = turboDataSet.getTable(STR_DB_TABLE_GAS);
            // Display window
            if ((mediumDataWindow.dataTable != null && mediumDataWindow.dataTable.getRowCount() > 0) == true)  // of database is empty, show a message and don't display the window
            {
                result = mediumDataWindow.ShowDialog().Value;
                // If return value is True, the selected values are copied to the module
                if (result == true)
                {
                    // Copy values to module
                    myMedium.gasName = mediumDataWindow.displayName;
                    myMedium.rPressure = mediumDataWindow.tankPressure;
                    myMedium.RRho_FL = mediumDataWindow.liquidDensity;
                    myMedium.RRho_FL_mix = mediumDataWindow.mixingDensity;
                    myMedium.RRho_GN = mediumDataWindow.gasDensity;
                    myMedium.RRho_GB = mediumDataWindow.tankGasDensity;
                    myMedium.RRho_GL = mediumDataWindow.lineGasDensity;
                    // Update data of container and of medium
                    paramterIndex = 0;
                    myModul.container.updateData(a_params, ref paramterIndex);
                    // updateMediumData must write exactly the block that ExtractData read, so that
                    // the density slot that follows lands at the right position.
                    myModul.updateMediumData(a_params, ref paramterIndex);
                    // Update additional Results
                    a_params[paramterIndex].doubleValue = myMedium.RRho_GN;
                    paramterIndex++;
                }
            }
            else
            {
                // Show message
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                // An empty gas table shows a message and still returns true.
                messageBox.Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    //--------------------------------------------------------
    // Save data to database functions
    //--------------------------------------------------------

    public static CSimpleEditActionResult DB_Tank_Save(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Create the window
        var tankDataWindow = new CTankDataWindow(a_applicationInfo);
        tankDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        tankDataWindow.Title = CStaticLanguage.rm.getString("strCTankDataSaveTitle");
        tankDataWindow.isLoadingData = false;

        // Fill window content with module data
        int paramterIndex = 0;
        // The save window is filled from eight parameters in this order: name, filling level,
        // bottom, diameter, length, angle, bottom radius, corner radius.
        tankDataWindow.nameID = a_params[paramterIndex].Value; paramterIndex++;
        // The display name starts as a copy of the stored name ID, so an unedited save keeps the
        // same name.
        tankDataWindow.displayName = tankDataWindow.nameID;
        tankDataWindow.fillingLevel = a_params[paramterIndex].Value; paramterIndex++;
        tankDataWindow.bottom = a_params[paramterIndex].intValue; paramterIndex++;
        tankDataWindow.diameter = a_params[paramterIndex].Value; paramterIndex++;
        tankDataWindow.length = a_params[paramterIndex].Value; paramterIndex++;
        tankDataWindow.angle = a_params[paramterIndex].Value; paramterIndex++;
        tankDataWindow.bottomRadius = a_params[paramterIndex].Value; paramterIndex++;
        tankDataWindow.cornerRadius = a_params[paramterIndex].Value; paramterIndex++;

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // The existing file is loaded first so that the new row is added to the existing
            // tables and the other table is not overwritten when the data set is saved back.
            turboDataSet.readXml(pathnameData);
            // Display window
            result = tankDataWindow.ShowDialog().Value;
            // If return value is True, all entered or editted values were stored in a row of the database
            if (result == true)
            {
                // Try to get data table, create it if there isn't one...
                CTurboDataTable turboDataTable = turboDataSet.getTable(STR_DB_TABLE_TANK);
                // A file without a "Tank" table, or a freshly created empty data set, gets the
                // table created here so that saveDataRow always receives a table.
                if (turboDataTable == null)
                {
                    turboDataTable = new CTurboDataTable(STR_DB_TABLE_TANK);
                    turboDataSet.addTable(turboDataTable);
                }
                // Save to XML-File-Database
                if (tankDataWindow.saveDataRow(turboDataTable) == true)
                    turboDataSet.saveXml(pathnameData);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        // Returns the dialog result. A failed read or write still returns true after the message
        // is shown.
        return result;
    }

    // function to save medium to database
    public static CSimpleEditActionResult DB_Gas_Save(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Create the window
        var mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
        mediumDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataSaveTitle");
        mediumDataWindow.isLoadingData = false;

        // Read data from modul and extract needed data
        CObject5006_200 myModul = new CObject5006_200();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium myMedium = myModul.getMedium(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Fill window content with module data
        mediumDataWindow.nameID = myMedium.gasName;
        mediumDataWindow.displayName = mediumDataWindow.nameID;
        // New gas records are always saved with the manufacturer ID "Standard".
        mediumDataWindow.manufacturerID = "Standard";
        mediumDataWindow.tankPressure = myMedium.rPressure;
        mediumDataWindow.liquidDensity = myMedium.RRho_FL;
        mediumDataWindow.mixingDensity = myMedium.RRho_FL_mix;
        mediumDataWindow.gasDensity = myMedium.RRho_GN;
        mediumDataWindow.tankGasDensity = myMedium.RRho_GB;
        mediumDataWindow.lineGasDensity = myMedium.RRho_GL;

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // Reading first keeps the tank table and the existing gas rows when the whole data set
            // is saved back.
            turboDataSet.readXml(pathnameData);
            // Display window
            result = mediumDataWindow.ShowDialog().Value;
            // If return value is True, all entered or editted values were stored in a row of the database
            if (result == true)
            {
                // Try to get data table, create it if there isn't one...
                CTurboDataTable turboDataTable = turboDataSet.getTable(STR_DB_TABLE_GAS);
                // Creates the "Gas" table when the file has none yet, for example a file that so
                // far holds only tank records.
                if (turboDataTable == null)
                {
                    turboDataTable = new CTurboDataTable(STR_DB_TABLE_GAS);
                    turboDataSet.addTable(turboDataTable);
                }
                // Save to XML-File-Database
                if (mediumDataWindow.saveDataRow(turboDataTable) == true)
                    turboDataSet.saveXml(pathnameData);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    //--------------------------------------------------------
    // Save data from datatable to database function
    //--------------------------------------------------------
    public static CSimpleEditActionResult DB_Gas_Save_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Create the window
        var mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
        mediumDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataSaveTitle");
        mediumDataWindow.isLoadingData = false;

        // Read data from modul and extract needed data
        CObject5006_300 myModul = new CObject5006_300();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium300 myMedium = myModul.getMedium300(medium_index);
        // Same positional layout as the 300 load action, so both must stay in sync with the
        // module's parameter order.
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Fill window content with module data
        mediumDataWindow.nameID = myMedium.gasName;
        mediumDataWindow.displayName = mediumDataWindow.nameID;
        mediumDataWindow.manufacturerID = "Standard";
        mediumDataWindow.tankPressure = myMedium.rPressure;
        mediumDataWindow.liquidDensity = myMedium.RRho_FL;
        mediumDataWindow.mixingDensity = myMedium.RRho_FL_mix;
        mediumDataWindow.gasDensity = myMedium.RRho_GN;
        mediumDataWindow.tankGasDensity = myMedium.RRho_GB;
        mediumDataWindow.lineGasDensity = myMedium.RRho_GL;

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // The file is read before the dialog opens, so an IOException ends the action with no
            // window shown.
            turboDataSet.readXml(pathnameData);
            // Display window
            result = mediumDataWindow.ShowDialog().Value;
            // If return value is True, all entered or editted values were stored in a row of the database
            if (result == true)
            {
                // Try to get data table, create it if there isn't one...
                CTurboDataTable turboDataTable = turboDataSet.getTable(STR_DB_TABLE_GAS);
                // A missing gas table is added here so that the save path works on a file created
                // by the tank actions.
                if (turboDataTable == null)
                {
                    turboDataTable = new CTurboDataTable(STR_DB_TABLE_GAS);
                    turboDataSet.addTable(turboDataTable);
                }
                // Save to XML-File-Database
                if (mediumDataWindow.saveDataRow(turboDataTable) == true)
                    turboDataSet.saveXml(pathnameData);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    //--------------------------------------------------------
    // Load data from database to datatable function 310
    //--------------------------------------------------------
    public static CSimpleEditActionResult DB_Gas_Load_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Default value for CSimpleEditActionResult
        bool result = true;

        // Read data from modul and extract needed data
        CObject5006_310 myModul = new CObject5006_310();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        // Container parameters come first, then the medium index, and the 310 medium data follows.
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium310 myMedium = myModul.getMedium310(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Create the window
        CMediumDataWindow mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
        mediumDataWindow.Owner = System.Windows.Application.Current.MainWindow;
        mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
        mediumDataWindow.isLoadingData = true;

        // Read data from XML-File-Database
        try
        {
            // Generate pathname for XML file
            string pathnameData = getPathnameDB(a_applicationInfo);
            // Read database
            CTurboDataSet turboDataSet = new CTurboDataSet();
            // A missing "Gas" table returns whatever getTable yields for an absent name, and the
            // row count is checked only when a table is returned.
            turboDataSet.readXml(pathnameData);
            // Fill window content with loaded data
            mediumDataWindow.dataTable = turboDataSet.getTable(STR_DB_TABLE_GAS);
            // Display window
            if ((mediumDataWindow.dataTable != null && mediumDataWindow.dataTable.getRowCount() > 0) == true)  // of database is empty, show a message and don't display the window
            {
                result = mediumDataWindow.ShowDialog().Value;
                // If return value is True, the selected values are copied to the module
                if (result == true)
                {
                    // Copy values to module
                    myMedium.gasName = mediumDataWindow.displayName;
                    myMedium.rPressure = mediumDataWindow.tankPressure;
                    myMedium.RRho_FL = mediumDataWindow.liquidDensity;
                    myMedium.RRho_FL_mix = mediumDataWindow.mixingDensity;
                    myMedium.RRho_GN = mediumDataWindow.gasDensity;
                    myMedium.RRho_GB = mediumDataWindow.tankGasDensity;
                    myMedium.RRho_GL = mediumDataWindow.lineGasDensity;
                    // Update data of container and of medium
                    paramterIndex = 0;
                    myModul.container.updateData(a_params, ref paramterIndex);
                    // Rewrites the container and medium parameters from slot 0 in extraction
                    // order. The density result goes into the next free slot.
                    myModul.updateMediumData(a_params, ref paramterIndex);
                    // Update additional Results
                    a_params[paramterIndex].doubleValue = myMedium.RRho_GN;
                    paramterIndex++;
                }
            }
            else
            {
                // Show message
                IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
                messageBox.Show(CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
            }
        }
        catch (IOException ex)
        {
            // Show message
            IMessageBoxProvider messageBox = (IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider");
            messageBox.Show(ex.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
        }

        return result;
    }

    /// <summary>
    /// Show table with the liquid levels and their quantities.
    /// </summary>
    /// <param name="a_params"> params with used parameters </param>
    /// <param name="a_applicationInfo"> generic application info of TV4 </param>
    /// <param name="a_delayedOperations"> delayed operations of TV4 </param>
    /// <returns>action result</returns>
    public static CSimpleEditActionResult FillLevelTable(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Read data from modul and extract needed data
        CObject5006_200 myModul = new CObject5006_200();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        // Only extracts data for the table. Nothing is written back to the parameters.
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium myMedium = myModul.getMedium(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Create the window
        CFillLevelTableWindow fillLevelTableWindow = new CFillLevelTableWindow(myModul.container, myMedium, myModul.container.Hmark);
        fillLevelTableWindow.Owner = Application.Current.MainWindow;

        // The dialog result is ignored. The action always returns true because the table only
        // displays values.
        bool result = fillLevelTableWindow.ShowDialog().Value;

        // Always reports success to the caller.
        return true;
    }

    /// <summary>
    /// Show table with the height profile of the container including additional height from profile and their quantities
    /// </summary>
    /// <param name="a_params"></param>
    /// <param name="a_applicationInfo"></param>
    /// <param name="a_delayedOperations"></param>
    /// <returns></returns>
    public static CSimpleEditActionResult FillLevelTable_300(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Read data from modul and extract needed data
        CObject5006_300 myModul = new CObject5006_300();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium300 myMedium = (CMedium300)myModul.getMedium(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Create the window
        CFillLevelTableWindow fillLevelTableWindow = new CFillLevelTableWindow(myModul.container300, myMedium, myModul.container.Hmark);
        fillLevelTableWindow.Owner = Application.Current.MainWindow;
        // Hs must be set after construction and before ShowDialog for the window to take it into
        // account.
        fillLevelTableWindow.containerHs = myModul.container300.Hs;

        bool result = fillLevelTableWindow.ShowDialog().Value;

        // Always reports success to the caller.
        return true;
    }

    /// <summary>
    /// Show table with the height profile of the container including additional height from profile and their quantities
    /// </summary>
    /// <param name="a_params"></param>
    /// <param name="a_applicationInfo"></param>
    /// <param name="a_delayedOperations"></param>
    /// <returns></returns>
    public static CSimpleEditActionResult FillLevelTable_310(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Set language
        CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

        // Read data from modul and extract needed data
        CObject5006_310 myModul = new CObject5006_310();

        // Use medium_index in order to get the correct medium
        int paramterIndex = 0;
        myModul.container.extractData(a_params, ref paramterIndex);
        int medium_index = a_params[paramterIndex].intValue;
        paramterIndex++;

        // Get medium of actual index
        CMedium300 myMedium = (CMedium300)myModul.getMedium(medium_index);
        myMedium.ExtractData(a_params, ref paramterIndex);

        // Hmark is the default reference point and is kept only when IsMCN is true.
        double referencePoint = myModul.container.Hmark; // Massbezugspunkt H_M

        // For other containers, the reference height depends on the selected medium index.
        if (!myModul.container.IsMCN())
        {
            referencePoint = myModul.getReferenceHeight(medium_index);
        }

        // Create the window
        CFillLevelTableWindow fillLevelTableWindow = new CFillLevelTableWindow(myModul.container300, myMedium, referencePoint);
        fillLevelTableWindow.Owner = Application.Current.MainWindow;
        // Set before ShowDialog, like the 300 variant.
        fillLevelTableWindow.containerHs = myModul.container300.Hs;

        // The result is unused and true is always returned, since the table makes no change to the
        // parameters.
        bool result = fillLevelTableWindow.ShowDialog().Value;

        // Always reports success to the caller.
        return true;
    }
}
