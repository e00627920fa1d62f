/*
 * Runs a dialog that edits an integer parameter within a range. It reads the current value, name
 * and limits from the item list through CDataManager, and on confirm writes the edited value back
 * into the first item.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.GalvaVio
{
    public static class CommonGUIFunctions
    {
        //================================================================================
        //
        //  EditValueDlgInGivenRangeMinMaxOrRangeString
        //================================================================================

        public static CSimpleEditActionResult EditValueDlgInGivenRangeMinMaxOrRangeString (
                 IList<ITreeItem> a_data,
                 IApplicationInfo a_applicationInfo,
                 IList<IDelayedOperation> a_delayedOperation
                )
        {

            CDataManager Manager = new CDataManager(a_data);
            CChangeParamDlg changeParamDlg = null;

            changeParamDlg = new CChangeParamDlg();
            Manager.InitIterator();

            // Items are read in a fixed order: value, name, then the limits.
            string strVal = Manager.ExtractString();

            changeParamDlg.m_strName = Manager.ExtractString();

            string min;
            string max;
            // Exactly three items means the third one holds both limits as one text; otherwise min
            // and max are the third and fourth items.
            if (RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg (a_data))
            {
                string minmax = Manager.ExtractString ();
                // Splits on each '.' character and drops empty pieces, so "0..100" gives "0" and
                // "100".
                min = minmax.Split ("..".ToCharArray (), StringSplitOptions.RemoveEmptyEntries) [0];
                max = minmax.Split ("..".ToCharArray (), StringSplitOptions.RemoveEmptyEntries) [1];
            }
            else
            {
                min = Manager.ExtractString ();
                max = Manager.ExtractString ();
            }

            // Convert.ToInt32 throws on text that is not an integer.
            changeParamDlg.m_nValue = Convert.ToInt32(strVal);
            changeParamDlg.m_nStart = Convert.ToInt32(min);
            changeParamDlg.m_nEnd = Convert.ToInt32(max);

            // ShowDialog returns a nullable bool, so both false and null count as cancel and
            // nothing is written.
            if (changeParamDlg.ShowDialog () != true)
                return false;

            strVal = string.Format ("{0}", changeParamDlg.m_nValue);

            // Resets to the first item so that AddString overwrites the value and adds the
            // MODIFIED flag.
            Manager.InitIterator();
            Manager.AddString(strVal);

            return true;
        }
        private static bool RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg (IList<ITreeItem> a_data)
        {
            return a_data.Count == 3;
        }

    }
}
