/*
 * Supplies edit and post-edit hooks for device parameters. Each public method takes a list of tree
 * items, reads values from fixed positions, computes derived values or display flags, and writes
 * them back into the same list. NENNBEREICH5IST, PostEdit5ISTSetFlags and STIFTPOS share one
 * nominal-range calculation. It branches on the lever code and uses HEBELRECHNER with WERT_IN_MM
 * for lever travel, or WERT_IN_GRAD for angles. PostEditInternalCharacteristic fills
 * characteristic points from static eleven-point tables and stores user edits in two of those
 * tables, which persist for the whole process. The other hooks check text, toggle hide and
 * read-only flags, or insert a leading blank, and callers must pass items in the order each method
 * reads them.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.StandardTrovis3730_TV4
{
  /// <summary>
  /// Edit methods.
  /// </summary>
  public class CEdit
  {
    #region private Attributes

    /// <summary>
    /// normierter Hub in % bei benutzerdefinierter Kennlinie
    /// </summary>
    private static double[] m_rUserDefaultX = {0, 17.7, 31.4, 50.2, 65.5, 72.6, 78.7, 90.6, 93.5, 96.1, 100 };

    /// <summary>
    /// normirter Hub in % bei benutzerdefinierter Kennlinie
    /// (wird bei Kennlinien-Moduswechsel auf diese Kennlinie gestellt)
    /// </summary>
    private static double[] m_rUserDefaultY = {0, 10.5, 18.4, 30.9, 43.8, 50.7, 58.2, 75.7, 81.3, 87.9, 100 };

    /// <summary>
    /// normierter Hub in % bei linearer Kennlinie
    /// </summary>
    private static double[] m_rLinear = {0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    /// <summary>
    /// normierter Hub in % bei gleichprozentiger Kennlinie
    /// </summary>
    private static double[] m_rEqualPercentX = {0, 35, 47.8, 58, 66.5, 73.8, 80.2, 85.9, 91.1, 95.7, 100 };

    /// <summary>
    /// norm. Durchfluß in % bei gleichprozentiger Kennlinie
    /// </summary>
    private static double[] m_rEqualPercentY = {0, 7.9, 13, 19.4, 27, 35.9, 46.1, 57.7, 70.5, 84.6, 100 };

    /// <summary>
    /// normierter Hub in % bei gegenläufig gleichprozentiger Kennlinie
    /// </summary>
    private static double[] m_rInvEqualPercentX = {0, 1, 2.5, 4.6, 7.8, 12.5, 19.5, 29.7, 44.8, 67.1, 100 };

    /// <summary>
    /// normierter Durchfluß in % bei gegenläufig gleichprozentiger Kennlinie
    /// </summary>
    private static double[] m_rInvEqualPercentY = {0, 10.1, 20.2, 30.2, 40.2, 50.2, 60.2, 70.2, 80.1, 90, 100 };

    /// <summary>
    /// normierter Hub in % bei linearer Kennlinie für Klappenantriebe
    /// </summary>
    private static double[] m_rLinearButterflyX = {0, 1.6, 4.4, 6, 12.1, 15.9, 33.4, 45.4, 63.3, 81.6, 100 };

    /// <summary>
    /// normierter Durchfluß in % bei linearer Kennlinie für Klappenantriebe
    /// </summary>
    private static double[] m_rLinearButterflyY = {0, 8.6, 19.6, 23.9, 33.6, 38.8, 55.0, 64.2, 75.1, 86.1, 100 };

    /// <summary>
    /// normierter Hub in % bei gleichprozentiger Kennlinie für Klappenantriebe
    /// </summary>
    private static double[] m_rEqualPercentButterflyX = {0, 17.7, 31.4, 50.2, 65.5, 72.6, 78.7, 90.6, 93.5, 96.1, 100 };

    /// <summary>
    /// normierter Durchfluß in % bei gleichprozentiger Kennlinie für Klappenantriebe
    /// (entspricht:  Hub sin²(55 Hub) + 0,5 sin(110 Hub))
    /// </summary>
    private static double[] m_rEqualPercentButterflyY = {0, 10.5, 18.4, 30.9, 43.8, 50.7, 58.2, 75.6, 81.3, 87.9, 100 };

    /// <summary>
    /// normierter Hub in % bei linearer Kennlinie für Schwenkantrieb
    /// </summary>
    private static double[] m_rLinearRotaryX = {0, 7.2, 11.8, 15.9, 21.4, 43.6, 61.9, 72.9, 82.3, 89.5, 100 };

    /// <summary>
    /// normierter Durchfluss in % bei linearer Kennlinie für Schwenkantrieb
    /// </summary>
    private static double[] m_rLinearRotaryY = {0, 14, 21.5, 27, 32.5, 50.8, 66.7, 74.5, 81.6, 88.3, 100 };

    /// <summary>
    /// normierter Hub in % bei gleichprozentiger Kennlinie für Schwenkantrieb
    /// </summary>
    private static double[] m_rEqualPercentRotaryX = {0, 18.3, 32.4, 43.9, 54.8, 61.4, 67.4, 76.9, 84.7, 90.7, 100 };

    /// <summary>
    /// normierter Durchfluss in % bei gleichprozentiger Kennlinie für Schwenkantrieb
    /// </summary>
    private static double[] m_rEqualPercentRotaryY = {0, 8.6, 12.9, 16.8, 22.7, 28.2, 35.7, 50.4, 64.2, 76.9, 100 };

    /// <summary>
    /// normierter Hub in % bei linearer Kennlinie für Kugelsegmenthähne
    /// </summary>
    private static double[] m_rLinearKugelsegX = {0, 4.2, 7, 14.5, 26.4, 41.9, 66.6, 85.3, 93.5, 96, 100 };

    /// <summary>
    /// normierter Durchfluss in % bei linearer Kennlinie für Kugelsegmenthähne
    /// </summary>
    private static double[] m_rLinearKugelsegY = {0, 13.7, 19.8, 29.1, 41.3, 53.5, 68.3, 79, 84.2, 88.7, 100 };

    /// <summary>
    /// normierter Hub in % bei gleichprozentiger Kennlinie für Kugelsegmenthahn
    /// </summary>
    private static double[] m_rEqualPercentKugelsegX = {0, 3.9, 6.3, 9.8, 32, 52.4, 65.7, 78.8, 92.2, 95.4, 100 };

    /// <summary>
    /// normierter Durchfluss in % bei gleichprozentiger Kennlinie für Kugelsegmenthahn
    /// </summary>
    private static double[] m_rEqualPercentKugelsegY = {0, 9.5, 13.2, 14.9, 24.9, 36.8, 48.3, 62.5, 81.5, 87.7, 100 };

    #endregion private Attributes

    #region public Methods

    /// <summary>
    /// Warns when the text of the first item contains the text of the second, using the third and
    /// fourth items as the message box texts. If the user answers OK, the dialog's own result is
    /// returned so the action goes on. Any other answer aborts. Text without the searched substring
    /// passes with ok() and shows no dialog. At least four items are required.
    /// </summary>
    public static CDelayedActionResult checkForbiddenCharacter( IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations )
    {
      // string.Contains(string) compares ordinally and case-sensitively, so "A" is not found in
      // "abc".
      if ( a_params[ 0 ].Value.Contains( a_params[ 1 ].Value ) )
      {
        CDelayedActionResult rOK = CMessageBox.showDelayedMessageBox( a_params[ 2 ].Value, a_params[ 3 ].Value,
                                                                      a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel,
                                                                      ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1,
                                                                      a_delayedOperations, 0 );
        if ( rOK.result == TResult.OK ) // OK
        {
          return rOK;
        }
        return CDelayedActionResult.abort();
      }
      return CDelayedActionResult.ok();
    }

    /// <summary>
    /// enableDiag
    /// </summary>
    public static CSimpleEditActionResult enableDiag( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperations )
    {
      // Neither a_data nor the delayed operations are read; the method only shows the notice and
      // reports success.
      CMessageBox.get( a_applicationInfo ).Show( "This method is currently not supported." );
      return true;
    }


    /// <summary>
    /// Maps a lever code to the lever length that WERT_IN_MM uses as its radius. The input is
    /// truncated to a byte before lookup, so 4.7 reads as code 4 and gives 50. Code 0 and any code
    /// past the table give 1000, codes 9 and 10 give 44 and 300, and codes 1 to 8 give the table
    /// entry at that index.
    /// </summary>
    private static double HEBELRECHNER( double Input )
    {
      double[] leverLengths = { 1000, 17.7, 25, 35.4, 50, 70.7, 100, 141, 200, 44, 300 };
      byte B = ( byte ) Input;
      switch ( B )
      {
        case 0:
          return ( 1000 );     //ungleichprozentiger Kugelsegmenthahn
        case 10:
          return ( 300 );
        case 9:
          return ( 44 );
        default:
          {
            // The bound check keeps codes of 11 or more from indexing past the eleven entries;
            // they fall back to 1000.
            return B < leverLengths.Length ? leverLengths[ B ] : 1000;
          }
      }
    }

    /// <summary>
    /// Reads nine values from fixed positions: initialisation flag, nominal travel, lever code,
    /// lower and upper calibration ends, key, maximum, and the two measured end points AS and AI.
    /// It writes the computed nominal range into the tenth item. At least ten items are needed, and
    /// the first nine are written back with the values just read.
    /// </summary>
    public static CSimpleActionResult NENNBEREICH5IST( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      int i = 0;
      double rRegelParamInitialisiert = a_data[ i ].doubleValue;
      i++; double rRegelParamNennHubRohr = a_data[ i ].doubleValue;
      i++; double rRegelParamHebel = a_data[ i ].doubleValue;
      i++; double rAbgleichPisteMin = a_data[ i ].doubleValue;
      i++; double rAbgleichPisteMax = a_data[ i ].doubleValue;
      i++; double rRegelParamSchluessel = a_data[ i ].doubleValue;
      i++; double rMax = a_data[ i ].doubleValue;
      i++; double rAS = a_data[ i ].doubleValue;
      i++; double rAI = a_data[ i ].doubleValue;
      i++; double rNennbereich;

      // Only a flag whose byte cast is exactly 1 counts as identified; anything else gives the
      // fixed result 1002 and skips all geometry.
      if ( ( byte ) rRegelParamInitialisiert != 1 ) //nicht identifiziert
      {
        rNennbereich = 1002;
      }
      else
      {
        // Lever code 0 uses the entered nominal travel itself as the range.
        if ( rRegelParamHebel == 0 )
        {
          rNennbereich = rRegelParamNennHubRohr;
        }
        else if ( rRegelParamHebel == 9 )
        {
          // Code 9 measures in degrees: each end point becomes an angle and the range is their
          // distance, so the order of AS and AI does not matter.
          double Alpha1 = WERT_IN_GRAD( rAS, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          double Alpha2 = WERT_IN_GRAD( rAI, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          rNennbereich = Math.Abs( Alpha1 - Alpha2 );
        }
        else
        {
          // Other codes turn both end points into millimetres on a lever of the length
          // HEBELRECHNER returns. Example: code 4 gives 50. With calibration ends 0 and 100,
          // maximum 30, AS 100 and AI 0, the ends map to +25 and -25 mm, so the range is 50.
          double rH = HEBELRECHNER( rRegelParamHebel );
          double S1 = WERT_IN_MM( rAS, rH, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          double S2 = WERT_IN_MM( rAI, rH, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          rNennbereich = Math.Abs( S1 - S2 );
        }
      }

      i = 0;
      a_data[ i ].doubleValue = rRegelParamInitialisiert; i++;
      a_data[ i ].doubleValue = rRegelParamNennHubRohr; i++;
      a_data[ i ].doubleValue = rRegelParamHebel; i++;
      a_data[ i ].doubleValue = rAbgleichPisteMin; i++;
      a_data[ i ].doubleValue = rAbgleichPisteMax; i++;
      a_data[ i ].doubleValue = rRegelParamSchluessel; i++;
      a_data[ i ].doubleValue = rMax; i++;
      a_data[ i ].doubleValue = rAS; i++;
      a_data[ i ].doubleValue = rAI; i++;

      // The result goes into the tenth item, directly after the nine inputs written back above.
      a_data[ i ].doubleValue = rNennbereich; i++;
      return true;
    }


    /// <summary>
    /// Computes the nominal range exactly as NENNBEREICH5IST does, from the same first nine items,
    /// and stores it in position 9. It then reads operating mode and unit state from positions 10
    /// and 11 (zero-based) and skips two further items. These decide how the two display switches
    /// at positions 14 and 15 are flagged.
    /// </summary>
    public static CSimpleActionResult PostEdit5ISTSetFlags( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      int i = 0;
      double nRegelParamInitialisiert = a_data[ i ].doubleValue;
      i++; double nRegelParamNennHubRohr = a_data[ i ].doubleValue;
      i++; double nRegelParamHebel = a_data[ i ].doubleValue;
      i++; double nAbgleichPisteMin = a_data[ i ].doubleValue;
      i++; double nAbgleichPisteMax = a_data[ i ].doubleValue;
      i++; double nRegelParamSchluessel = a_data[ i ].doubleValue;
      i++; double nMax = a_data[ i ].doubleValue;
      i++; double nAS = a_data[ i ].doubleValue;
      i++; double nAI = a_data[ i ].doubleValue;
      i++; double nRegelParamNennbereich5 = a_data[ i ].doubleValue;
      i++; int nOperatingMode = a_data[ i ].intValue;
      i++; int nStateOfUnit = a_data[ i ].intValue;
      i += 2; //ConfigStdAuswahlGruppe / nSafetyModuleAcitveStat

      //Nennbereich berechnen
      if ( ( byte ) nRegelParamInitialisiert != 1 ) //nicht identifiziert
      {
        nRegelParamNennbereich5 = 1002;
      }
      else
      {
        if ( nRegelParamHebel == 0 )
        {
          nRegelParamNennbereich5 = nRegelParamNennHubRohr;
        }
        else
        {
          if ( nRegelParamHebel == 9 )
          {
            double Alpha1 = WERT_IN_GRAD( nAS, nMax, nAbgleichPisteMin, nAbgleichPisteMax );
            double Alpha2 = WERT_IN_GRAD( nAI, nMax, nAbgleichPisteMin, nAbgleichPisteMax );
            nRegelParamNennbereich5 = Math.Abs( Alpha1 - Alpha2 );
          }
          else
          {
            double rH = HEBELRECHNER( nRegelParamHebel );
            double S1 = WERT_IN_MM( nAS, rH, nMax, nAbgleichPisteMin, nAbgleichPisteMax );
            double S2 = WERT_IN_MM( nAI, rH, nMax, nAbgleichPisteMin, nAbgleichPisteMax );
            nRegelParamNennbereich5 = Math.Abs( S1 - S2 );
          }
        }
      }

      //Flags bestimmen
      bool bSetHide = nOperatingMode == 3 && nStateOfUnit == 0;

      i = 0;
      a_data[ i ].doubleValue = nRegelParamInitialisiert; i++;
      a_data[ i ].doubleValue = nRegelParamNennHubRohr; i++;
      a_data[ i ].doubleValue = nRegelParamHebel; i++;
      a_data[ i ].doubleValue = nAbgleichPisteMin; i++;
      a_data[ i ].doubleValue = nAbgleichPisteMax; i++;
      a_data[ i ].doubleValue = nRegelParamSchluessel; i++;
      a_data[ i ].doubleValue = nMax; i++;
      a_data[ i ].doubleValue = nAS; i++;
      a_data[ i ].doubleValue = nAI; i++;
      a_data[ i ].doubleValue = nRegelParamNennbereich5; i++;

      // Skips four items past the result to land on position 14. The block runs only if that
      // position exists, and then it also uses position 15.
      i += 4;// Schalter Paramdispskalar 435/436
      if ( a_data.Count > i )
      {
        // Hiding applies only for operating mode 3 with unit state 0. Hide and read-only are kept
        // apart: hiding clears read-only, while showing sets read-only and clears hide, so each
        // switch ends with exactly one of the two flags.
        if ( bSetHide )
        {
          a_data[ i ].parameterFlags |= TParameterFlags.FlagHide;
          a_data[ i + 1 ].parameterFlags |= TParameterFlags.FlagHide;
          a_data[ i ].parameterFlags &= ~TParameterFlags.FlagReadOnly;
          a_data[ i + 1 ].parameterFlags &= ~TParameterFlags.FlagReadOnly;
        }
        else
        {
          a_data[ i ].parameterFlags |= TParameterFlags.FlagReadOnly;
          a_data[ i + 1 ].parameterFlags |= TParameterFlags.FlagReadOnly;
          a_data[ i ].parameterFlags &= ~TParameterFlags.FlagHide;
          a_data[ i + 1 ].parameterFlags &= ~TParameterFlags.FlagHide;
        }

        i += 2;
      }

      return true;
    }


    /// <summary>
    /// When the switch in the first item is nonzero, makes sure the text in the second item starts
    /// with a blank, keeping it no longer than the length in the third item. Example with limit 4:
    /// "ABCD" becomes " ABCD" and is then cut to " ABC". " AB" already starts with a blank and
    /// stays as it is, and an empty text becomes " ". Always returns true.
    /// </summary>
    public static bool PostEditInsertBlank( IList<ITreeItem> a_args, IApplicationInfo a_info )
    {
      if ( a_args[ 0 ].intValue == 0 )
      {
        return true;
      }
      // The length test comes first, so with short-circuit evaluation Value[0] is never read on an
      // empty string.
      if ( a_args[ 1 ].Value.Length == 0 || a_args[ 1 ].Value[ 0 ] != ' ' )
      { // prepend blank
        a_args[ 1 ].Value = " " + a_args[ 1 ].Value;
        if ( a_args[ 1 ].Value.Length > a_args[ 2 ].intValue )
        { // remove last character
          // Remove(n) keeps the first n characters and drops the rest, so a text that was already
          // too long is also cut back to the limit.
          a_args[ 1 ].Value = a_args[ 1 ].Value.Remove( a_args[ 2 ].intValue );
        }
      }
      return true;
    }


    /// <summary>
    /// Item 0 holds the edited user point code, item 1 the characteristic selector, item 2 the
    /// point count, and items 3 to 24 the eleven points as alternating x and y values. Edits from
    /// the data are first stored in the static user-defined arrays. The point items are then filled
    /// from the table the selector picks. The user arrays are shared by all calls in the process,
    /// so a curve entered once is what selector 9 shows later.
    /// </summary>
    public static CSimpleActionResult PostEditInternalCharacteristic( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      int i = 0;
      int rUserDefinedNo = a_data[ i ].intValue;
      i++; int cVALVE_CHARACT = a_data[ i ].intValue;
      i++; int rIPnum = a_data[ i ].intValue;
      i++;

      // Any point count other than 11 leaves every item alone and returns false. All tables hold
      // eleven points, and the loops below index them by this count.
      if ( rIPnum != 11 ) //steht gerade nicht auf benutzerdefinierter Kennlinie
      {
        return false;
      }

      //kommt vom Wizard, rUserDefinedNo=-3 setzt Kennlinie im 40ger und 5er Gerät unterscheidlich.
      if ( rUserDefinedNo == -3 )
      {
        // The code -3 is resolved from the selector: 9 becomes -2, which takes the full copy
        // below, and any other selector becomes -1, which copies nothing.
        rUserDefinedNo = cVALVE_CHARACT == 9 ? -2 /*5er*/ : -1 /*40ger*/;
      }


      if ( rUserDefinedNo == -2 )
      { //40ger-Stellgeräte, Kennlinienwizard
        // Copies all 22 values, even steps to X and odd steps to Y. For example, j = 5 reads item
        // 8 into Y[2].
        for ( int j = 0; j < rIPnum * 2; j++ )
        {
          double rValue = a_data[ i ].doubleValue;
          i++;
          int rLine = j / 2;
          if ( j % 2 == 0 )
          {
            m_rUserDefaultX[ rLine ] = rValue; //x
          }
          else
          {
            m_rUserDefaultY[ rLine ] = rValue;   //y
          }
        }
      }

      if ( rUserDefinedNo >= 0 )
      { //40ger-Stellgeräte, Editor
        // A non-negative code is the offset of one value within the point items, counted from item
        // 3. Example: code 6 reads item 9 and, being even, stores it as X[3]; code 7 reads item 10
        // into Y[3].
        i += rUserDefinedNo;
        double rValue = a_data[ i ].doubleValue; i++;
        int rLine = rUserDefinedNo / 2;
        if ( rUserDefinedNo % 2 == 0 )
        {
          m_rUserDefaultX[ rLine ] = rValue; //x
        }
        else
        {
          m_rUserDefaultY[ rLine ] = rValue;   //y
        }
      }

      //Kennlinienvorbelegung
      i = 3;
      double[] rUserDefaultxArray;
      double[] rUserDefaultyArray;
      // Selector 0 and any unknown value use the straight line, with the same array for x and y.
      // Selector 9 uses the shared user arrays just updated.
      switch ( cVALVE_CHARACT )
      {
        case 1: //gleichprozentig
          rUserDefaultxArray = m_rEqualPercentX;
          rUserDefaultyArray = m_rEqualPercentY;
          break;
        case 2: //gegengleichprozentig
          rUserDefaultxArray = m_rInvEqualPercentX;
          rUserDefaultyArray = m_rInvEqualPercentY;
          break;
        case 3: //linear butterfly
          rUserDefaultxArray = m_rLinearButterflyX;
          rUserDefaultyArray = m_rLinearButterflyY;
          break;
        case 4: //gleichprozentig butterfly
          rUserDefaultxArray = m_rEqualPercentButterflyX;
          rUserDefaultyArray = m_rEqualPercentButterflyY;
          break;
        case 5: //linear Schwenk
          rUserDefaultxArray = m_rLinearRotaryX;
          rUserDefaultyArray = m_rLinearRotaryY;
          break;
        case 6: //gleichprozentig Schwenk   
          rUserDefaultxArray = m_rEqualPercentRotaryX;
          rUserDefaultyArray = m_rEqualPercentRotaryY;
          break;
        case 7: //linear Kugelsegment   
          rUserDefaultxArray = m_rLinearKugelsegX;
          rUserDefaultyArray = m_rLinearKugelsegY;
          break;
        case 8: //gleichprozentig Kugelsegment
          rUserDefaultxArray = m_rEqualPercentKugelsegX;
          rUserDefaultyArray = m_rEqualPercentKugelsegY;
          break;
        case 9: //benutzerdefiniert   
          rUserDefaultxArray = m_rUserDefaultX;
          rUserDefaultyArray = m_rUserDefaultY;
          break;
        case 0: //linear            
        default:
          rUserDefaultxArray = m_rLinear;
          rUserDefaultyArray = m_rLinear;
          break;
      }

      for ( int j = 0; j < rIPnum; j++ )
      {
        // While a single user point is being edited on the user curve, the point items are left as
        // entered so the edit is not overwritten. The index still advances by two per point to
        // stay aligned. In every other case, including a single edit while another curve is
        // selected, all 22 items are overwritten from the chosen table.
        if ( rUserDefinedNo >= 0 && cVALVE_CHARACT == 9 )
        {
          //im Edit-Eingabefeld nicht setzen
          i += 2;
        }
        else
        {
          a_data[ i ].doubleValue = rUserDefaultxArray[ j ];
          i++;
          a_data[ i ].doubleValue = rUserDefaultyArray[ j ];
          i++;
        }
      }
      return true;
    }

    [Obsolete( "In neueren Datenbanken kann direkt bei den Tree-Einträgen " +
    "von den Parametern Schließrichtung (195) und Blockierstellung (196) " +
    "eine boolscher Ausdruck (&181==3)&&(&130==0) für Write und Edit angegeben werden." )]
    public static CSimpleActionResult PostEditSetFlags( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      // Reads operating mode and unit state from the first two items and applies the same switch
      // rule as PostEdit5ISTSetFlags to items 2 and 3. For mode 3 with state 0 they are hidden
      // with read-only cleared; otherwise they are visible and read-only. There is no count check,
      // so four items are required.
      int i = 0;
      int nOperatingMode = a_data[ i ].intValue;
      i++; int nStateOfUnit = a_data[ i ].intValue;
      i++;

      //Flags bestimmen
      bool bSetHide = nOperatingMode == 3 && nStateOfUnit == 0;

      i = 2; // Schalter Paramdispskalar 435/436
      if ( bSetHide )
      {
        a_data[ i ].parameterFlags |= TParameterFlags.FlagHide;
        a_data[ i + 1 ].parameterFlags |= TParameterFlags.FlagHide;
        a_data[ i ].parameterFlags &= ~TParameterFlags.FlagReadOnly;
        a_data[ i + 1 ].parameterFlags &= ~TParameterFlags.FlagReadOnly;
      }
      else
      {
        a_data[ i ].parameterFlags |= TParameterFlags.FlagReadOnly;
        a_data[ i + 1 ].parameterFlags |= TParameterFlags.FlagReadOnly;
        a_data[ i ].parameterFlags &= ~TParameterFlags.FlagHide;
        a_data[ i + 1 ].parameterFlags &= ~TParameterFlags.FlagHide;
      }

      return true;
    }

    
    [Obsolete( "In neueren Datenbanken kann direkt bei den " +
      "Tree-Einträgen des Parameters angeben ob er sichtbar sein soll. " +
      "Den Wert kann man z.B. mittels MathSetCondInRange() setzten." )]
    /// <summary>
    /// post-edit method for STARTTIMEON/OFF
    /// </summary>
    public static CSimpleActionResult PostEditStartTimeOnOff( IList<ITreeItem> a_args, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      // Item 1 is write-protected in both branches; the switch in item 0 decides only its
      // visibility and value.
      a_args[ 1 ].parameterFlags |= TParameterFlags.FlagWriteProtect;
      if ( a_args[ 0 ].intValue != 0 )
      {
        // A nonzero switch hides item 1 and forces it to 36000. A zero switch shows it and resets
        // it to 0, so an earlier entry is not kept.
        a_args[ 1 ].parameterFlags |= TParameterFlags.FlagInvisible;
        a_args[ 1 ].intValue = 36000;
      }
      else
      {
        a_args[ 1 ].parameterFlags &= ~TParameterFlags.FlagInvisible;
        a_args[ 1 ].intValue = 0;
      }
      return true;
    }

    /// <summary>
    /// Keeps a nominal travel inside the limits for its lever code, where each code from 0 to 10
    /// has a minimum, maximum and default. A travel is kept only when the unit is identified and
    /// the travel lies strictly between the limits; otherwise the default replaces it. Example for
    /// code 4 (10 to 50, default 30): 25 stays, 50 becomes 30. Codes outside 0 to 10 yield 0.
    /// </summary>
    private static void BereichspruefungNormHub( ref double wert, double RegelParamNormHub, double RegelParamInitialisiert )
    {
      double MinNormHub;
      double MaxNormHub;
      double DefaultNormHub;
      switch ( ( byte ) RegelParamNormHub )
      {
        case 0:
          MinNormHub = 0; MaxNormHub = 100; DefaultNormHub = 100; break;   //1/2" Rohr
        case 1:
          MinNormHub = 3.6; MaxNormHub = 17.7; DefaultNormHub = 7.5; break;   //1/4lift System
        case 2:
          MinNormHub = 5; MaxNormHub = 25; DefaultNormHub = 7.5; break;   //V2001 60p System, AUMA ES2, Landis & Gyr ML7428A
        case 3:
          MinNormHub = 7; MaxNormHub = 35.4; DefaultNormHub = 15; break;   //AUMA G-Getriebe
        case 4:
          MinNormHub = 10; MaxNormHub = 50; DefaultNormHub = 30; break;   //V2001 100mm System
        case 5:
          MinNormHub = 14; MaxNormHub = 70.7; DefaultNormHub = 40; break;   //V2048 150p System, AUMA ES 3
        case 6:
          MinNormHub = 20; MaxNormHub = 100; DefaultNormHub = 60; break;   //V2001 200p System, AUMA ES 4 Landis & Gyr ML7435A
        case 7:
          MinNormHub = 20; MaxNormHub = 141; DefaultNormHub = 60; break;   //V2048 300mm System, AUMA ES 5 , linear ungleich überdecken
        case 8:
          MinNormHub = 40; MaxNormHub = 200; DefaultNormHub = 120; break;   //V2048 400mm System, AUMA ES 6, Sipart PS2 linear PS2-LT4, SIpos 200 linear
        case 9:
          MinNormHub = 24; MaxNormHub = 110; DefaultNormHub = 90; break;   //Schwenk
        case 10:
          MinNormHub = 60; MaxNormHub = 300; DefaultNormHub = 200; break;   //V2048 600mm System
        default:
          MinNormHub = 0; MaxNormHub = 0; DefaultNormHub = 0; break;
      }

      // Both limits are exclusive, so a travel equal to either limit also falls back to the
      // default.
      if ( RegelParamInitialisiert == 1 ) //identifiziert
      {
        if ( wert < MaxNormHub && wert > MinNormHub )
          return;
        else
          wert = DefaultNormHub;
      }
      else
        wert = DefaultNormHub;
    }


    /// <summary>
    /// Uses the same item layout and range computation as NENNBEREICH5IST, plus one step: for a
    /// unit that is not identified, the nominal travel in item 1 is first reset through
    /// BereichspruefungNormHub. That reset value is written back, while the range result is still
    /// 1002 in that case.
    /// </summary>
    public static CSimpleActionResult STIFTPOS( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations )
    {
      int i = 0;
      double rRegelParamInitialisiert = a_data[ i ].doubleValue;
      i++; double rRegelParamNennHubRohr = a_data[ i ].doubleValue;
      i++; double rRegelParamHebel = a_data[ i ].doubleValue;
      i++; double rAbgleichPisteMin = a_data[ i ].doubleValue;
      i++; double rAbgleichPisteMax = a_data[ i ].doubleValue;
      i++; double rRegelParamSchluessel = a_data[ i ].doubleValue;
      i++; double rMax = a_data[ i ].doubleValue;
      i++; double rAS = a_data[ i ].doubleValue;
      i++; double rAI = a_data[ i ].doubleValue;
      i++;


      // This guard passes only flags whose byte cast is not 1, so the identified branch inside
      // BereichspruefungNormHub is not taken. The travel therefore always becomes the default for
      // the lever code, for example 30 for code 4.
      if ( ( byte ) rRegelParamInitialisiert != 1 ) //nicht identifiziert
        BereichspruefungNormHub( ref rRegelParamNennHubRohr, rRegelParamHebel, rRegelParamInitialisiert );// Nennhubwert auf Standard-Version

      double rNennbereich;

      if ( ( byte ) rRegelParamInitialisiert != 1 ) //nicht identifiziert
      {
        rNennbereich = 1002;
      }
      else
      {
        if ( rRegelParamHebel == 0 )
        {
          rNennbereich = rRegelParamNennHubRohr;
        }
        else if ( rRegelParamHebel == 9 )
        {
          double Alpha1 = WERT_IN_GRAD( rAS, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          double Alpha2 = WERT_IN_GRAD( rAI, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          rNennbereich = Math.Abs( Alpha1 - Alpha2 );
        }
        else
        {
          double rH = HEBELRECHNER( rRegelParamHebel );
          double S1 = WERT_IN_MM( rAS, rH, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          double S2 = WERT_IN_MM( rAI, rH, rMax, rAbgleichPisteMin, rAbgleichPisteMax );
          rNennbereich = Math.Abs( S1 - S2 );
        }
      }

      // The nine inputs go back to their positions, with item 1 possibly changed above, and the
      // range goes into item 9.
      i = 0;
      a_data[ i ].doubleValue = rRegelParamInitialisiert; i++;
      a_data[ i ].doubleValue = rRegelParamNennHubRohr; i++;
      a_data[ i ].doubleValue = rRegelParamHebel; i++;
      a_data[ i ].doubleValue = rAbgleichPisteMin; i++;
      a_data[ i ].doubleValue = rAbgleichPisteMax; i++;
      a_data[ i ].doubleValue = rRegelParamSchluessel; i++;
      a_data[ i ].doubleValue = rMax; i++;
      a_data[ i ].doubleValue = rAS; i++;
      a_data[ i ].doubleValue = rAI; i++;
      a_data[ i ].doubleValue = rNennbereich; i++;
      return true;
    }

    /// <summary>
    /// Turns a measured value into an angle in degrees. The value is scaled to a signed fraction of
    /// the calibration span, from -1 when it is 0 to +1 when it equals the span width. That
    /// fraction is multiplied by the maximum to give an arc in degrees, which then goes through the
    /// sine and cosine formula below. A span narrower than 0.01 returns 0.
    /// </summary>
    private static double WERT_IN_GRAD( double a_rAI, double a_rAmax, double a_rAbgleichPisteMin, double a_rAbgleichPisteMax )
    {
      double rPI = 3.141592654;
      if ( Math.Abs( ( a_rAbgleichPisteMax - a_rAbgleichPisteMin ) ) < 0.01 )
      {
        return 0;
      }
      double rBOGEN = ( ( 2.0 * a_rAI / ( a_rAbgleichPisteMax - a_rAbgleichPisteMin ) ) - 1.0 ) * a_rAmax;
      // Arcs of one radian (about 57.3 degrees) or more return 0, while negative arcs pass.
      // Example: span 0 to 100, maximum 30, value 100 gives an arc of 30 degrees with sine 0.5 and
      // cosine about 0.866. The root of 2512 - 1829 is about 26.1, and asin(22 / 26.1) is about 57
      // degrees. A value of 50 gives arc 0 and angle 0.
      if ( ( rPI / 180.0 * rBOGEN ) < 1.0 )
      {
        return 180 / rPI * Math.Asin( 44.0 * Math.Sin( rPI / 180.0 * rBOGEN ) / Math.Sqrt( 2512.0 - 2112.0 * Math.Cos( rBOGEN * rPI / 180.0 ) ) );
      }
      return 0;
    }

    /// <summary>
    /// Uses the same scaled arc as WERT_IN_GRAD and returns the lever length times its sine, a
    /// signed distance in millimetres. Example: lever 50, span 0 to 100, maximum 30: value 100
    /// gives +25 and value 0 gives -25.
    /// </summary>
    private static double WERT_IN_MM( double a_rAI, double a_rH, double a_rAmax, double a_rAbgleichPisteMin, double a_rAbgleichPisteMax )
    {
      double rPI = 3.141592654;
      double rBOGEN = ( ( 2.0 * a_rAI / ( a_rAbgleichPisteMax - a_rAbgleichPisteMin ) ) - 1.0 ) * a_rAmax;
      // Returns 0 when the span is narrower than 0.01 or the arc exceeds one radian. The arc is
      // computed before this test; double division by a zero span yields infinity or NaN without
      // an exception, and the span test then returns 0.
      if ( ( Math.Abs( a_rAbgleichPisteMax - a_rAbgleichPisteMin ) < 0.01 ) || ( ( ( rPI / 180.0 * rBOGEN ) > 1.0 ) ) )
      {
        return 0;
      }
      return a_rH * Math.Sin( rPI / 180.0 * rBOGEN );
    }





    #endregion public Methods
  }
}
