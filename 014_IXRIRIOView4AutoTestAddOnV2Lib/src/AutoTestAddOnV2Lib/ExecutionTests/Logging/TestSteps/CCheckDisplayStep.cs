/*
 * Compares a display read from a device with the reference data stored on the current execution
 * parameter. The constructor opens the display source, by COM port for SPI or by a joined address
 * list for SSP. Run reads the screen through readDisplayData, decodes the read data and the
 * reference into pixel bitmaps, and passes both to DisplayCheckHasToBeenDoneManually. That helper
 * decides whether the configured areas differ, and Run turns a difference into Error, or into
 * Warning when a matching ignore entry exists. Each outcome is reported by helpers that append
 * entries to the parameter's LogEntries.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System.Windows;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;
/// <summary>
/// Class <c>CCheckDisplayStep</c> which includes all needed execution commands for 
/// <see cref="CAutoTestBasisDisplayCheckExecution"/> models.
/// </summary>
public class CCheckDisplayStep : CTestStepBase {
  /// <summary>
  /// Display source opened in the constructor; it stays null when display tests are off, the method
  /// is neither SPI nor SSP, or opening throws, and Run then returns Error at once.
  /// </summary>
  private CDisplayData m_myDisplayData;
  /// <summary>
  /// Holds both screens and the test file name of the last command-line mismatch; SaveDisplayScreen
  /// replaces it on each call.
  /// </summary>
  private CFailedDisplayObject m_failedScreens;

  /// <summary>
  /// Reads the display settings from the test's config header and opens the display source that Run
  /// reads from.
  /// </summary>
  public CCheckDisplayStep( CExecutionContainerTest a_ExecutionContainerBase,
          IEnumerable<CExecutionParameterBase> a_ExecutionParameters ) : base( a_ExecutionContainerBase, a_ExecutionParameters ) {

    bool isDisplayActivatedBool = a_ExecutionContainerBase.Test.ConfigHeader.DisplayTestsActivated;
    string howToCheckDisplay = a_ExecutionContainerBase.Test.ConfigHeader.HowToCheckDisplay;
    string comPort = a_ExecutionContainerBase.Test.ConfigHeader.DisplayComPort;
    List<int> sspAdresses = a_ExecutionContainerBase.Test.ConfigHeader.SSPDisplayAdresses;


    // The method string is compared exactly, so "spi" matches neither branch; an open failure is
    // logged and swallowed so the step can still be built.
    if ( isDisplayActivatedBool && howToCheckDisplay == "SPI" ) {
      // Open Display Port
      try {
        m_myDisplayData = new CDisplayData( a_ExecutionContainerBase.TestExecutionControlUnit, comPort );
      }
      catch ( Exception e ) {
        addLogMessageErrorOpenDisplayPort( CurrentExecutionParameter, comPort );
      }
    }
    else if ( isDisplayActivatedBool && howToCheckDisplay == "SSP" ) {
      try {
        // For SSP the source is the address list joined with semicolons, e.g. [3, 5] becomes
        // "3;5".
        m_myDisplayData = new CDisplayData( a_ExecutionContainerBase.TestExecutionControlUnit, String.Join( ";", sspAdresses ) );
      }
      catch ( Exception e ) {
        addLogMessageErrorOpenDisplaySsp( CurrentExecutionParameter );
      }
    }
  }

  public CAutoTestBasisParameter ExecutionParameterBase => CurrentExecutionParameter.ParameterItem;



  /// <summary>
  /// Compares the display read from the device with the saved display data and, 
  /// unless started by command line, shows the actual screen on the screen.
  /// A display that cannot be read is logged like one that cannot be opened and gives Error.
  /// </summary>
  public override EExecutionStatus Run( object? a_runConfig = null ) {

    if ( m_myDisplayData == null )
      return EExecutionStatus.Error;
    // The method is read again at run time; it picks both the read path and the setup message that
    // a read failure logs.
    string howToCheckDisplay = CurrentExecutionParameter.ExecutionContainerTest.Test.ConfigHeader.HowToCheckDisplay;
    try {
      readDisplayData( null, howToCheckDisplay );
    }
    catch ( Exception e ) {
      if ( howToCheckDisplay == "SPI" )
        addLogMessageErrorOpenDisplayPort( CurrentExecutionParameter, m_myDisplayData.Source );
      else
        addLogMessageErrorOpenDisplaySsp( CurrentExecutionParameter );
      return EExecutionStatus.Error;
    }
    // The reference is stored as a list of hex chunks, so they are concatenated before decoding;
    // the read data is converted as a list of byte arrays, the reference as a single array.
    var strDisplayData = string.Join( "", CurrentExecutionParameter.ParameterItem.displayData );
    var actualScreenBitmapSaved = CConvertByteArrayToWiteableBitmapWithPixels
        .FlexPosBytesAsListOfByteArrays( m_myDisplayData.DisplayData );
    var savedScreenBitmapSaved = CConvertByteArrayToWiteableBitmapWithPixels
        .FlexPosBytesAsByteArray( CHexEncoding.getBytes( strDisplayData ) );

    // isSuccess is true when a difference was found, so the true branch below is the failing one.
    var (isSuccess, helperFunctionExecutionStatus) = DisplayCheckHasToBeenDoneManually(
        actualScreenBitmapSaved,
        savedScreenBitmapSaved,
        CurrentExecutionParameter.ParameterItem.displayArea );

    if ( isSuccess ) {
      EExecutionStatus executionStatus;
      // An ignore entry of type Display_VerifyError lowers the mismatch to a logged warning and a
      // Warning status; without it the step ends with Error.
      if ( CurrentExecutionParameter.ParameterItem.IgnoreDisplayErrors
          .FirstOrDefault( e => e.IgnoreErrorType == CIgnoreError.EIgnoreErrorType.Display_VerifyError ) != null ) {
        addLogMessageDisplayError( CurrentExecutionParameter, logLevel: ELogLevel.WARNING );
        executionStatus = EExecutionStatus.Warning;
      }
      else {
        addLogMessageDisplayError( CurrentExecutionParameter, logLevel: ELogLevel.ERROR );
        executionStatus = EExecutionStatus.Error;
      }
      // Interactive runs show the read screen in a modal dialog; only a true result stores the
      // read data, formatted for the upper-cased method, as the new reference, and that choice
      // does not change the returned status.
      if ( !CurrentExecutionParameter.ExecutionContainerTest.TestExecutionControlUnit.StartedTestsByCommandLine ) {
        var checkpopup = new CDisplayScreenWindow( actualScreenBitmapSaved.Screen ).ShowDialog();
        if ( checkpopup != null && checkpopup != false ) {
          saveDisplayDataToXML( m_myDisplayData.getDisplayDataString( CurrentExecutionParameter.ExecutionContainerTest
                           .Test.ConfigHeader.HowToCheckDisplay.ToUpper() ) );
        }
      }
      else {

        // Without a dialog, the checked areas are highlighted on both bitmaps, which are then kept
        // through SaveDisplayScreen.
        addLogMessageDisplayError( CurrentExecutionParameter, logLevel: ELogLevel.ERROR );
        actualScreenBitmapSaved.highlightAreasToCheck( CurrentExecutionParameter.ParameterItem.displayArea );
        savedScreenBitmapSaved.highlightAreasToCheck( CurrentExecutionParameter.ParameterItem.displayArea );
        SaveDisplayScreen( actualScreenBitmapSaved, savedScreenBitmapSaved );
      }
      return executionStatus;
    }
    else {

      // No difference was found, so the helper's status is returned: Success for equal screens,
      // NotRun when no range was given, or the Warning or Error of a rejected range.
      return helperFunctionExecutionStatus;
    }

  }

  /// <summary>
  /// Not implemented, test not cancelable.
  /// </summary>
  public override void Cancel() {

  }

  /// <summary>
  /// Run passes a null callback. SSP reads pass a fixed list of eight values, and a method other
  /// than SSP or SPI reads nothing.
  /// </summary>
  private void readDisplayData( Action a_Callback, string? a_strHowToGetDisplayData ) {
    if ( m_myDisplayData == null )
      return;
    if ( a_strHowToGetDisplayData == "SSP" ) {
      m_myDisplayData.getDisplayDataViaSSP( a_Callback, new List<int> { 173, 174, 175, 176, 177, 178, 179, 180 } );
    }
    else if ( a_strHowToGetDisplayData == "SPI" ) {
      m_myDisplayData.getDisplayDataViaSPI( a_Callback );
    }
  }

  /// <summary>
  /// Returns isSuccess true with Success when the screens differ within the areas to check;
  /// isSuccess false means they are equal or the areas could not be evaluated, and the status then
  /// carries Success, Warning, Error or NotRun.
  /// </summary>
  private ( bool isSuccess, EExecutionStatus helperFunctionExecutionStatus ) DisplayCheckHasToBeenDoneManually(
      CWriteableBitmapWithPixelsSavedInArray a_OldScreen, CWriteableBitmapWithPixelsSavedInArray a_ActualScreen,
      List<string> a_AreasToCheck ) {
    int checker1, checker2;
    // A single empty entry selects the whole screen: a size mismatch counts as a difference at
    // once; otherwise the ScreenPixels entries are compared in order until the first difference.
    if ( a_AreasToCheck.Count() == 1 && a_AreasToCheck[0] == "" ) {
      if ( a_OldScreen.Screen.PixelWidth != a_ActualScreen.Screen.PixelWidth ||
          a_OldScreen.Screen.PixelHeight != a_ActualScreen.Screen.PixelHeight ) {
        return ( isSuccess: true,
            helperFunctionExecutionStatus: EExecutionStatus.Success );
      }
      for ( int i = 0; i < a_ActualScreen.ScreenPixels.Count(); i++ ) {
        if ( a_OldScreen.ScreenPixels[i] != a_ActualScreen.ScreenPixels[i] ) {
          return ( isSuccess: true,
              helperFunctionExecutionStatus: EExecutionStatus.Success );
        }
      }
      return ( isSuccess: false,
          helperFunctionExecutionStatus: EExecutionStatus.Success );
    }
    checker1 = 0;
    checker2 = 0;
    // Entries without ".." are skipped, and the first entry with ".." decides the result because
    // every path through it returns; a list without such an entry, including an empty list, ends
    // in NotRun.
    for ( int i = 0; i < a_AreasToCheck.Count(); i++ ) {
      if ( a_AreasToCheck[i].Contains( ".." ) ) {
        var a_userInputs = a_AreasToCheck[i].Split( ".." );
        // A range holds inclusive pixel indices with four ScreenPixels entries per pixel: "2..3"
        // compares entries 8 to 15 and needs at least (3 + 1) * 4 = 16 entries, and the start must
        // be zero or more and not above the end.
        if ( a_userInputs.Count() == 2 && Int32.TryParse( a_userInputs[0], out checker1 ) && Int32.TryParse( a_userInputs[1], out checker2 ) && checker1 >= 0 && checker1 <= checker2 && ( checker2 + 1 ) * 4 <= a_ActualScreen.ScreenPixels.Count() ) {
          for ( int j = checker1; j <= checker2; j++ ) {
            for ( int l = 0; l < 4; l++ ) {
              if ( a_OldScreen.ScreenPixels[j * 4 + l] != a_ActualScreen.ScreenPixels[j * 4 + l] ) {
                return ( isSuccess: true,
                    helperFunctionExecutionStatus: EExecutionStatus.Success );
              }
            }
          }
          return ( isSuccess: false,
              helperFunctionExecutionStatus: EExecutionStatus.Success );
        }
        else {
          // Bounds are checked before input errors: "0..1000" on a 400-entry screen is out of
          // bounds (4004 > 400), and a Display_ReadError ignore entry lowers it to Warning.
          if ( ( checker2 + 1 ) * 4 > a_ActualScreen.ScreenPixels.Count() ) {
            if ( CurrentExecutionParameter.ParameterItem.IgnoreDisplayErrors
              .FirstOrDefault( e => e.IgnoreErrorType == CIgnoreError.EIgnoreErrorType.Display_ReadError ) != null ) {
              addLogMessageDisplayOutOfBounds( CurrentExecutionParameter, logLevel: ELogLevel.WARNING );
              return ( isSuccess: false,
                  helperFunctionExecutionStatus: EExecutionStatus.Warning );
            }
            else {
              addLogMessageDisplayOutOfBounds( CurrentExecutionParameter, logLevel: ELogLevel.ERROR );
              return ( isSuccess: false,
                  helperFunctionExecutionStatus: EExecutionStatus.Error );
            }
          }
          // Anything else, such as "5..2", "a..3" or "1..2..3", is reported as a user input error.
          addLogMessageDisplayUserInputError( CurrentExecutionParameter, logLevel: ELogLevel.ERROR );
          return ( isSuccess: false,
              helperFunctionExecutionStatus: EExecutionStatus.Error );

        }
      }
    }
    return ( isSuccess: false,
        helperFunctionExecutionStatus: EExecutionStatus.NotRun );
  }

  /// <summary>
  /// Replaces the parameter item's reference with the semicolon-separated chunks, which Run later
  /// joins back without separators before decoding.
  /// </summary>
  private void saveDisplayDataToXML( string a_strDisplayData ) {
    CurrentExecutionParameter.ParameterItem.displayData = a_strDisplayData.Split( ";" ).ToList();
  }

  private void SaveDisplayScreen( CWriteableBitmapWithPixelsSavedInArray a_actualScreen,
      CWriteableBitmapWithPixelsSavedInArray a_savedScreen ) {
    // A new object is created on each call, so only the latest mismatch is kept; the file name
    // loses its extension, e.g. "Test.xml" gives "Test".
    m_failedScreens = new CFailedDisplayObject();
    m_failedScreens.m_ActualScreen = a_actualScreen;
    m_failedScreens.m_SavedScreen = a_savedScreen;
    m_failedScreens.TestFileName = Path.GetFileNameWithoutExtension( CurrentExecutionParameter.ExecutionContainerTest
            .Test.FileName );
  }

  /* some helper functions ... */

  protected void addLogMessageErrorOpenDisplayPort( CExecutionParameterBase a_ExecutionParameterBase, string comPort ) {
    // Each helper appends one CLogEntryParameter stamped with DateTime.Now and passes the language
    // keys as enum names; this one also passes the port under "comPort".
    a_ExecutionParameterBase.LogEntries.Add(
        new CLogEntryParameter( ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
            ELogLanguageKeys.LogExpected_Error_DisplaySetup.ToString(), ELogLanguageKeys.LogActual_Error_DisplaySetup
                .ToString(),
            ELogLanguageKeys.LogTitle_Error_DisplaySetup.ToString(), ELogLanguageKeys.LogMessage_Error_OpenDisplayPort
                .ToString(),
            null,
            new Dictionary<string, string>() { { "comPort", comPort } } ) );
  }


  protected void addLogMessageErrorOpenDisplaySsp( CExecutionParameterBase a_ExecutionParameterBase ) {
    a_ExecutionParameterBase.LogEntries.Add(
        new CLogEntryParameter( ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
            ELogLanguageKeys.LogExpected_Error_DisplaySetup.ToString(), ELogLanguageKeys.LogActual_Error_DisplaySetup
                .ToString(),
            ELogLanguageKeys.LogTitle_Error_DisplaySetup.ToString(), ELogLanguageKeys.LogMessage_Error_SSP.ToString(),
            null,
            null ) );
  }
  /// <summary>
  /// Adds the parameter's ParameterType under "parameterType"; the caller chooses the level.
  /// </summary>
  protected void addLogMessageDisplayError( CExecutionParameterBase a_ExecutionParameterBase, ELogLevel logLevel = ELogLevel.ERROR ) {
    a_ExecutionParameterBase.LogEntries.Add(
        new CLogEntryParameter( logLevel, DateTime.Now, a_ExecutionParameterBase,
            ELogLanguageKeys.LogExpected_Error_DisplayImages.ToString(), ELogLanguageKeys
                .LogActual_Error_DisplayImages
                .ToString(), ELogLanguageKeys.LogTitle_Error_DisplayImages.ToString(),
            ELogLanguageKeys.LogMessage_Error_DisplayImages.ToString(),
            null,
            new Dictionary<string, string>() { { "parameterType", a_ExecutionParameterBase.ParameterItem.ParameterType } } ) );
  }

  /// <summary>
  /// Logged when a range end lies past the read screen.
  /// </summary>
  protected void addLogMessageDisplayOutOfBounds( CExecutionParameterBase a_ExecutionParameterBase, ELogLevel logLevel = ELogLevel.ERROR ) {
    a_ExecutionParameterBase.LogEntries.Add(
        new CLogEntryParameter( logLevel, DateTime.Now, a_ExecutionParameterBase,
            ELogLanguageKeys.LogExpected_Error_DisplayImages.ToString(), ELogLanguageKeys
                .LogActual_Error_DisplayImages
                .ToString(), ELogLanguageKeys.LogTitle_Error_DisplayOutOfBounds.ToString(),
            ELogLanguageKeys.LogMessage_Error_DisplayOutOfBounds.ToString(),
            null,
            null ) );
  }

  /// <summary>
  /// Logged for a range that is malformed, unparsable or reversed.
  /// </summary>
  protected void addLogMessageDisplayUserInputError( CExecutionParameterBase a_ExecutionParameterBase, ELogLevel logLevel = ELogLevel.ERROR ) {
    a_ExecutionParameterBase.LogEntries.Add(
        new CLogEntryParameter( logLevel, DateTime.Now, a_ExecutionParameterBase,
            ELogLanguageKeys.LogExpected_Error_DisplayImages.ToString(), ELogLanguageKeys
                .LogActual_Error_DisplayImages
                .ToString(), ELogLanguageKeys.LogTitle_Error_DisplayUserInput.ToString(),
            ELogLanguageKeys.LogMessage_Error_DisplayUserInput.ToString(),
            null,
            null ) );
  }

}
