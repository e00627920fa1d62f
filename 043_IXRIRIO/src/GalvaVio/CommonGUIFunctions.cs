/*
 * Shows a dialog to edit one integer parameter within bounds. The bounds come either as one
 * "min..max" string or as two separate strings, and the new value is written back only when the
 * dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.GalvaVio
{
    public static class CommonGUIFunctions
    {
        public static CSimpleEditActionResult EditValueDlgInGivenRangeMinMaxOrRangeString(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CChangeParamDlg dlg = null;

            dlg = new CChangeParamDlg();

            dataManager.InitIterator();
            // The items are read in a fixed order: the current value, then the name, then the
            // bounds.
            string oldParamValue = dataManager.ExtractString();
            dlg.m_strName = dataManager.ExtractString();

            string lowerBoundValue;
            string upperBoundValue;

            if (RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg(a_data))
            {
                string rangeValue = dataManager.ExtractString();
                // Splitting on the '.' characters with empty entries removed turns "5..20" into
                // "5" and "20".
                lowerBoundValue = rangeValue.Split("..".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
                upperBoundValue = rangeValue.Split("..".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1];
            }
            else
            {
                lowerBoundValue = dataManager.ExtractString();
                upperBoundValue = dataManager.ExtractString();
            }

            // Convert.ToInt32 throws on text that is not an integer, and this happens before the
            // dialog opens.
            dlg.m_nValue = Convert.ToInt32(oldParamValue);
            dlg.m_nStart = Convert.ToInt32(lowerBoundValue);
            dlg.m_nEnd = Convert.ToInt32(upperBoundValue);

            bool? dialogResult = ((Window)dlg).ShowDialog();
            // Cancel or close returns false and leaves the data untouched.
            if (dialogResult != true)
                return (CSimpleEditActionResult)false;

            oldParamValue = string.Format("{0}", dlg.m_nValue);
            dataManager.InitIterator();
            // InitIterator is called again here, as it was before the reads, before the edited
            // value is written back.
            dataManager.AddString(oldParamValue, 2, 0);

            return (CSimpleEditActionResult)true;
        }

        private static bool RangeParameterInsteadOfSeparatedParametersForView4EditValueDlg(IList<ITreeItem> a_data)
        {
            // Three items mean value, name and one range string; any other count takes the
            // separate-bounds path.
            return a_data.Count == 3;
        }
    }
}
