/*
 * Configures the root logger of the default log4net repository in code, with no config file. A
 * pattern layout is built and activated first, then handed to a size-based rolling file appender
 * that writes to the given path; an in-memory appender is added beside it. The root threshold is
 * then set to Info, and the repository is marked as configured. Each call adds two more appenders
 * to the root, so calling it again duplicates output.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
  public static class CLog4NetLogger
  {
    public static void Setup(string filePath)
    {
      Hierarchy hRoot = (Hierarchy)LogManager.GetRepository();

      #region File Appender Layout
      PatternLayout patternLayout = new PatternLayout();
      patternLayout.ConversionPattern = "%date [%thread] %-5level %c - %message%newline";
      patternLayout.ActivateOptions();
      #endregion

      #region Rolling File Appender
      RollingFileAppender appenderRollingFile = new RollingFileAppender();
      // false truncates any existing file at the path when the appender activates, so each run
      // starts a fresh log.
      appenderRollingFile.AppendToFile = false;
      appenderRollingFile.File = filePath;
      appenderRollingFile.Layout = patternLayout;
      // In Size mode, a file that passes 1GB rolls over, and at most 5 numbered backups are kept;
      // StaticLogFileName keeps the live log under filePath itself.
      appenderRollingFile.MaxSizeRollBackups = 5;
      appenderRollingFile.MaximumFileSize = "1GB";
      appenderRollingFile.RollingStyle = RollingFileAppender.RollingMode.Size;
      appenderRollingFile.StaticLogFileName = true;
      appenderRollingFile.ActivateOptions();
      hRoot.Root.AddAppender(appenderRollingFile);
      #endregion

      #region Memory appender
      MemoryAppender memoryAppender = new MemoryAppender();
      memoryAppender.ActivateOptions();
      hRoot.Root.AddAppender(memoryAppender);
      #endregion

      // Info threshold drops Debug events on both appenders.
      hRoot.Root.Level = Level.Info;
      hRoot.Configured = true;
    }
  }
}
