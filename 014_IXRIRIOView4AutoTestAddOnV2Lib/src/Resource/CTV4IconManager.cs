/*
 * Loads an icon image from the module directory built from the database's module name and current
 * version name, returning null on any failure unless the caller asks for exceptions.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4SettingsManager;
using System;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Resource
{
  class CTV4IconManager
  {
    public static ImageSource getImage(String a_strFileName, Boolean a_bThrowsException, IBaseDatabase a_Database)
    { 
       try
       {
         return CIconManager.getImage(a_strFileName, CSettingsManager.getModuleDirectory(a_Database.moduleName + "\\" + a_Database.versionTable.currentVersionName, false));
       }
       catch (Exception) when (!a_bThrowsException)
       {
         return null;
       }
    }
  }
}
