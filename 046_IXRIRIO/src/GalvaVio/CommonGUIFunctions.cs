/*
 * Opens an integer edit dialog for one parameter described by tree items in the order value, name,
 * then either a combined range text or separate minimum and maximum. On OK it writes the edited
 * value back into the first item and marks it modified. On cancel nothing is written.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis55xxGUIs;
using System;
using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.GalvaVio
{
    public static class CommonGUIFunctions
    {
        public static CSimpleEditActionResult EditValueDlgInGivenRangeMinMaxOrRangeString(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager manager = new CDataManager(a_data);

            CChangeParamDlg dlg = null;
            dlg = new CChangeParamDlg();
            manager.InitIterator();
            string strValue = manager.ExtractString();  // value
            dlg.m_strName = manager.ExtractString(); // name
            string strMinVal;
            string strMaxVal;
            if (RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg(a_data))
            {
                string strRange = manager.ExtractString();
                // The separator is split into the characters '.' and '.', and empty parts are
                // dropped, so "0..100" gives "0" and "100".
                strMinVal = strRange.Split("..".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
                strMaxVal = strRange.Split("..".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
            }
            else
            {
                strMinVal = manager.ExtractString();    // min
                strMaxVal = manager.ExtractString();    // max
            }
            // `Convert.ToInt32` throws on text that is not an integer, so the dialog is never
            // shown in that case.
            dlg.m_nValue = Convert.ToInt32(strValue);
            dlg.m_nStart = Convert.ToInt32(strMinVal);
            dlg.m_nEnd = Convert.ToInt32(strMaxVal);
            if (dlg.ShowDialog() == true)
            {
                strValue = string.Format("{0}", dlg.m_nValue);
                // Rewinds so that the write targets the first item, the value slot.
                manager.InitIterator();
                manager.AddString(strValue, CDataManager.F_STATE_MODIFIED);
                return (CSimpleEditActionResult)true;
            }
            else
            {
                return (CSimpleEditActionResult)false;
            }
        }

        // the view4.exe seems to have a bug of poping up the editdlg for a range parameter separated in three parameters
        // (than it has 3 data items are here 3 items are onhands)
        private static bool RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg(IList<ITreeItem> a_data)
        {
            // Exactly three items means value, name and a combined range. Any other count is read
            // as separate minimum and maximum.
            return a_data.Count == 3;
        }
    }
}
