/*
 * Static action handlers that each take an ordered list of tree items, where each position acts as
 * a fixed argument, read their inputs from those items and write results or flags back into them.
 * Arithmetic and string handlers write into item 0 from items 1 onward, while the flag and text
 * handlers walk the list with a running index through count-prefixed groups. Handlers returning
 * CDelayedActionResult may show a message box through CMessageBox and pass its delayed result back
 * to the host. Several check the delayed-operations list first, so a re-entry after the box is
 * answered ends the action instead of running it again. splitMessageBoxText turns a multi-line
 * message into a heading and a description for most of the boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using TTreeItemFlags = IXRIRIO.CoreObjects.TTreeItemFlags;
using TParameterFlags = IXRIRIO.CoreObjects.TParameterFlags;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovisCommonTools3
{
/// <summary>
/// Declares no fields, so handlers share nothing between calls except what they write into the tree
/// items passed to them.
/// </summary>
public class CEdit
{
    /// <summary>
    /// Layout: item 0 receives the result, 1 is dDX, 2 is dDY, 3 is X2, 4 is X1 and 5 is the scale
    /// factor; for example 10, 4, 5, 2 and 2 give 2 * (10 - 4) / (5 - 2) = 4.
    /// </summary>
    public static CSimpleActionResult calculateSlope( IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        int iIndex = 1;
        double dDX = a_data[iIndex].doubleValue;
        iIndex++;
        double dDY = a_data[iIndex].doubleValue;
        iIndex++;
        double dX2 = a_data[iIndex].doubleValue;
        iIndex++;
        double dX1 = a_data[iIndex].doubleValue;
        iIndex++;
        double dInvScale = a_data[iIndex].doubleValue;
        double dSlope = 0;
        // With equal X values the slope stays 0 instead of becoming an infinity or NaN from
        // dividing by zero.
        if (dX1 != dX2)
        {
            dSlope = dInvScale * (dDX - dDY) / (dX2 - dX1);
        }
        a_data[0].doubleValue = dSlope;
        return true;
    }

    /// <summary>
    /// Writes the absolute value of item 1 into item 0; any further items are ignored.
    /// </summary>
    public static CSimpleActionResult MathABS(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        a_list[0].doubleValue = Math.Abs(a_list[1].doubleValue);
        return true;
    }
    /// <summary>
    /// Sums item 1 and every later item into item 0, so the list needs at least two items; for
    /// example 1.5, 2 and 3 give 6.5.
    /// </summary>
    public static CSimpleActionResult MathADD(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        double dValue = a_list[1].doubleValue;
        for (int i = 2; i < a_list.Count; i++)
        {
            dValue += a_list[i].doubleValue;
        }
        a_list[0].doubleValue = dValue;
        return true;
    }
    /// <summary>
    /// With exactly two items, item 0's current value is ANDed in place with item 1; otherwise item
    /// 0 gets item 1 AND item 2 and any items after that are ignored. For example 12 &amp; 10 gives
    /// 8.
    /// </summary>
    public static CSimpleActionResult MathAND(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        if (a_list.Count == 2)
        {
            a_list[0].intValue &= a_list[1].intValue;
        }
        else
        {
            a_list[0].intValue = a_list[1].intValue & a_list[2].intValue;
        }
        return true;
    }
    /// <summary>
    /// Same two-form pattern as MathAND: divides in place with two items, otherwise item 1 / item
    /// 2. Because these are doubles, a zero divisor yields infinity or NaN rather than an
    /// exception.
    /// </summary>
    public static CSimpleActionResult MathDIV(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        if (a_list.Count == 2)
        {
            a_list[0].doubleValue /= a_list[1].doubleValue;
        }
        else
        {
            a_list[0].doubleValue = a_list[1].doubleValue / a_list[2].doubleValue;
        }
        return true;
    }
    /// <summary>
    /// Strict comparison keeps the earlier item on ties; a NaN in item 1 stays the result because
    /// no comparison against it is true.
    /// </summary>
    public static CSimpleActionResult MathMAX(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        double dResult = a_list[1].doubleValue;
        for (int i = 2; i < a_list.Count; i++)
        {
            if (dResult < a_list[i].doubleValue)
            {
                dResult = a_list[i].doubleValue;
            }  
        }
        a_list[0].doubleValue = dResult;
        return true;
    }
    /// <summary>
    /// Mirror of MathMAX, keeping the smallest of item 1 onward.
    /// </summary>
    public static CSimpleActionResult MathMIN(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        double dResult = a_list[1].doubleValue;
        for (int i = 2; i < a_list.Count; i++)
        {
            if (dResult > a_list[i].doubleValue)
            {
                dResult = a_list[i].doubleValue;
            }
        }
        a_list[0].doubleValue = dResult;
        return true;
    }
    /// <summary>
    /// Starting from 1 means a list holding only the result item writes 1.
    /// </summary>
    public static CSimpleActionResult MathMUL(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        double dResult = 1;
        for (int i = 1; i < a_list.Count; i++)
        {            
            dResult *= a_list[i].doubleValue;
        }
        a_list[0].doubleValue = dResult;
        return true;
    }
    /// <summary>
    /// Item 1 minus every later item; for example 10, 3 and 2 give 5.
    /// </summary>
    public static CSimpleActionResult MathSUB(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        double dResult = a_list[1].doubleValue;
        for (int i = 2; i < a_list.Count; i++)
        {
            dResult -= a_list[i].doubleValue;
        }
        a_list[0].doubleValue = dResult;
        return true;
    }

    /// <summary>
    /// Compares the int values of items 0 and 1 and shows an OK question box with item 2's text
    /// when they differ.
    /// </summary>
    public static CDelayedActionResult modifiedValueMessageBox(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        // index
        // 0: Index of parameter in a_proxy
        // 1: Index of result in Custom option data
        // 2: Message text to show when different
        if (a_data[0].intValue != a_data[1].intValue)
        {
            string sText;
            string sDesc;
            splitMessageBoxText(a_data[2].Value, out sText, out sDesc);
            CDelayedActionResult dar = CMessageBox.showDelayedMessageBox(sText, sDesc, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
            // A delayed result goes back unchanged so the host can show the box and resume later.
            if (dar.result == TResult.delayed)
            {
                return dar;
            }
            // ok(1) tells the caller that the values differed and the box was handled, while ok(0)
            // below means they matched.
            return CDelayedActionResult.ok(1);
        }
        return CDelayedActionResult.ok(0);
    }
    /// <summary>
    /// Fills X/Y item pairs from rows of a table read from an XML file through CTurboDataSet.
    /// </summary>
    public static CDelayedActionResult loadCharacteristic(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        // Any pending delayed operation means this is the re-entry after the error box below, so
        // the action aborts instead of reloading.
        if (a_delayedOperations.Count > 0)
        {
            return CDelayedActionResult.abort();
        }
        // index
        // 0 File path
        // 1 Table name
        // 2 count of rows
        // ab 3 X, Y
        if (a_data[0].Value == "") return CDelayedActionResult.ok(0);
        // An empty file name or table name ends the action with success and leaves every item
        // unchanged.
        if (a_data[1].Value == "") return CDelayedActionResult.ok(0);
        // The file path in item 0 is resolved relative to the module directory the host supplies.
        string strPath = (string)a_info.getAdditionalValue("ModuleDirectory");
        strPath = Path.Combine(strPath, a_data[0].Value);

        // The requested row count is clamped to the rows the table holds, so a large count only
        // reads the available rows.
        int iRowCount = a_data[2].intValue;
        try
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(strPath);
            CTurboDataTable table = ds.getTable(a_data[1].Value);
            if (iRowCount > table.getRowCount())
            {
                iRowCount = table.getRowCount();
            }
            for (int i = 0; i < iRowCount; i++)
            {
                string[] rowValues = table.getRow(i);
                // Row i writes column X into item 3 + 2i and column Y into item 4 + 2i; row 2, for
                // example, lands in items 7 and 8.
                a_data[3 + 2 * i].Value = rowValues[table.indexOfColumn("X")];
                a_data[4 + 2 * i].Value = rowValues[table.indexOfColumn("Y")];
            }
        }
        catch (IOException ioe)
        {
            // Only IOException is caught and reported in an error box; other exceptions thrown
            // while reading propagate to the caller.
            return CMessageBox.showDelayedMessageBox(ioe.Message, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, a_delayedOperations, 0);
        }
        return CDelayedActionResult.ok(0);
    }
    /// <summary>
    /// Copies values of one column, row by row, into consecutive items, optionally gated by per-row
    /// use flags placed after those items.
    /// </summary>
    public static CDelayedActionResult loadParameterValuesFromXML(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        // index
        // 0 Relative file path to resource directory
        // 1 Name of file (e. g. SINT.xml)
        // 2 name of table (e. g. global)
        // 3 name of column for searching (e. g. NR)
        // ---- END OF ORGINIAL PARAMETER ---
        //
        // --- begin of copy to parameter ---
        // 4 parameter count
        // 5.. data

        if (a_delayedOperations.Count > 0)
        {
            return CDelayedActionResult.abort();
        }

        // Only the file, table and column names are checked; an empty relative path in item 0 just
        // leaves the module directory as the base.
        if (a_data[1].Value == "") return CDelayedActionResult.ok(0);
        if (a_data[2].Value == "") return CDelayedActionResult.ok(0);
        if (a_data[3].Value == "") return CDelayedActionResult.ok(0);
        string strPath = (string)a_info.getAdditionalValue("ModuleDirectory");
        // Path is module directory, then item 0, then the file name in item 1.
        strPath = Path.Combine(strPath, a_data[0].Value);
        strPath = Path.Combine(strPath, a_data[1].Value);
        string strSearchValue = a_data[3].Value;
        int iDataCount = a_data[4].intValue;
        try
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(strPath);
            CTurboDataTable table = ds.getTable(a_data[2].Value);
            // iDataCount stays unclamped because it also locates the use flags, while the clamped
            // copy bounds the rows actually read.
            int iDataCountTemp = iDataCount;
            if (iDataCountTemp > table.getRowCount())
            {
                iDataCountTemp = table.getRowCount();
            }
            for (int i = 0; i < iDataCountTemp; i++)
            {
                // With a count of 3, targets are items 5 to 7 and use flags are items 8 to 10. A
                // flag of 0 skips its row, and a missing flag (list too short) lets the row be
                // copied.
                if (i+iDataCount+5 <= a_data.Count-1) // +5 is the offset by four fix start values + 1 based count)
                {
                    int iUseValue = a_data[i + iDataCount + 5].intValue; 
                    if (iUseValue == 0)
                    {
                        continue;
                    }
                }
                string[] rowValues = table.getRow(i);
                // Row i of the column named in item 3 goes into item 5 + i.
                a_data[5 + i].Value = table.getItem(strSearchValue, i);
            }
        }
        catch (IOException ioe)
        {
            return CMessageBox.showDelayedMessageBox(ioe.Message, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, a_delayedOperations, 0);
        }

        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// Sets item 0 read-only when its value equals the alarm set value in item 1 and clears that
    /// flag otherwise, so each edit re-evaluates it.
    /// </summary>
    public static CSimpleActionResult PostEditAlarmSet(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // 0 value to check, and to set ReadOnly attribute
        // 1 Alarm Set value
        
        bool bCheckIfEqual = Math.Abs(a_data[0].doubleValue - a_data[1].doubleValue) < 1E-10;

        // Values count as equal when they differ by less than 1E-10, which absorbs floating-point
        // rounding.
        if (bCheckIfEqual)
        {
            a_data[0].parameterFlags |= TParameterFlags.FlagReadOnly;
        }
        else
        {
            a_data[0].parameterFlags &= ~TParameterFlags.FlagReadOnly;
        }
        return true;
    }

    /// <summary>
    /// Asks a Yes/No warning with No as the default when the int values of items 0 and 1 match;
    /// otherwise it continues with ok(0).
    /// </summary>
    public static CDelayedActionResult PostEditBeforeWrite(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // 0 value to check, and to set ReadOnly attribute
        // 1 Alarm Set value
        // 2 Message text to show when the values are identical

        if (a_data[0].intValue == a_data[1].intValue)
        {
            string sText;
            string sDesc;
            splitMessageBoxText(a_data[2].Value, out sText, out sDesc);
            return CMessageBox.showDelayedMessageBox(sText, sDesc, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2, a_delayedOperations, 0);
        }

        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// Same as PostEditBeforeWrite, but the box title comes from item 3 instead of the application
    /// title.
    /// </summary>
    public static CDelayedActionResult PostEditBeforeWriteEx(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // 0 value to check, and to set ReadOnly attribute
        // 1 Enable value
        // 2 Message text to show when the values are identical, 
        // 3 Title for the message to show

        if (a_data[0].intValue == a_data[1].intValue)
        {
            string sText;
            string sDesc;
            splitMessageBoxText(a_data[2].Value, out sText, out sDesc);
            return CMessageBox.showDelayedMessageBox(sText, sDesc, a_data[3].Value, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2, a_delayedOperations, 0);
        }

        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// Inverse trigger of PostEditBeforeWriteEx: the warning appears when the two int values
    /// differ.
    /// </summary>
    public static CDelayedActionResult PostEditBeforeWriteExNonEqual(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // 0 value to check, and to set ReadOnly attribute
        // 1 Enable value
        // 2 Message text to show when the values are different, 
        // 3 Title for the message to show

        if (a_data[0].intValue != a_data[1].intValue)
        {
            string sText;
            string sDesc;
            splitMessageBoxText(a_data[2].Value, out sText, out sDesc);
            return CMessageBox.showDelayedMessageBox(sText, sDesc, a_data[3].Value, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2, a_delayedOperations, 0);
        }

        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// Copies the raw value of item 0 into item 1.
    /// </summary>
    public static CSimpleActionResult PostEditCopyDataToData(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        a_data[1].Value = a_data[0].Value;
        return true;
    }

    /// <summary>
    /// Layout: item 0 is the edited value, item 1 the pair count n, then n pairs of match value and
    /// message.
    /// </summary>
    public static CDelayedActionResult PostEditMessageEx(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        string sMessage = "";
        // 0 Edit Value
        // 1 Datacount (This count times value,message follows)
        // 2 EditValue, message ...

        int iValue = a_data[0].intValue;
        int iDataCount = a_data[1].intValue;

        // The list must hold exactly 2n + 2 items; for example 3 pairs need 8 items, and any other
        // count throws.
        if (a_data.Count != iDataCount * 2 + 2)
        {
            throw new ArgumentOutOfRangeException("a_data",a_data.Count,"Die Anzahl der Parameter stimmt mit der angegenen überein.");
        }

        // The first pair whose int value equals the edited value wins, so later duplicates are
        // never shown.
        for (int i = 0; i < iDataCount; i++)
        {
            if (a_data[i * 2 + 2].intValue == iValue)
            {
                sMessage = a_data[i * 2 + 3].Value;
                break;
            }
        }

        // No box appears when nothing matched or the matched message is empty.
        if (sMessage != "")
        {
            string sText;
            string sDesc;
            splitMessageBoxText(sMessage, out sText, out sDesc);
            return CMessageBox.showDelayedMessageBox(sText, sDesc, a_info.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
        }

        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// When items 0 and 1 differ, shows an OK error box and then aborts; equal values continue with
    /// ok(0).
    /// </summary>
    public static CDelayedActionResult postReadAbortMessageBox(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        if (a_data[0].intValue != a_data[1].intValue)
        {
            string sText;
            string sDesc;
            splitMessageBoxText(a_data[2].Value, out sText, out sDesc);
            CDelayedActionResult dar = CMessageBox.showDelayedMessageBox(sText, sDesc, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
            if (dar.result == TResult.delayed)
            {
                // The delayed result is passed back first so the box can be shown; once it is not
                // delayed, the action aborts.
                return dar;
            }
            return CDelayedActionResult.abort();
        }
        return CDelayedActionResult.ok(0);
    }

    /// <summary>
    /// Checks device values against ranges before an action and may end with a Yes/No confirmation;
    /// it runs in two passes through the delayed-operations list.
    /// </summary>
    public CDelayedActionResult preActionAbortMessageBox(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Re-entry after a box: a null delayState marks one of the error boxes and aborts, while
        // the confirmation box continues only on Yes.
        if (a_delayedOperations.Count > 0)
        {
            if (((CDelayedOperationDesc)a_delayedOperations[0]).delayState == null)
            {
                return CDelayedActionResult.abort();
            }
            else if ((ProviderMessageBoxResultEx)((IList<object>)a_delayedOperations[0].results)[0] == ProviderMessageBoxResultEx.Yes)
            {
                // ok(1) signals that the user confirmed the write.
                return CDelayedActionResult.ok(1);
            }
            return CDelayedActionResult.abort();
        }

        // The communication adapter is taken from the host's additional values and disposed in the
        // finally block below.
        IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

        // Makes each online read synchronous: readAsync is started and the thread blocks until
        // either handler below signals.
        AutoResetEvent communicationEvent = new AutoResetEvent(false);
        string strReadAsyncValue = "";
        string strErrorText = "";
        try
        {
            int iCount = a_data[0].intValue;
            int iIndex = 1;
            // register read function for synchronous read
            adapter.readAsyncResultEvent += (s, a_ReadEventArgs) =>
            {
                // Stores the read value and wakes the waiting loop.
                strReadAsyncValue = a_ReadEventArgs.Value;
                communicationEvent.Set();
            };
            // register error delegate
            adapter.errorResultEvent += (s, a_EventArgs) =>
            {
                // A non-empty error text after the wait means the read failed.
                strErrorText = a_EventArgs.error;
                communicationEvent.Set();
            };
            communicationEvent.Reset();
            strErrorText = "";
            // Each entry reads name, mode and range count, then range count triples of start, end
            // and message; an optional confirmation text may follow after all entries.
            for (int i = 0; i < iCount; i++)
            {
                string strName = a_data[iIndex].Value;
                iIndex++;
                int iValueToCheck = 0;
                // test if we must read online or use the writen preread value
                string strMode = a_data[iIndex].Value;
                iIndex++;
                // Mode "r", compared case-insensitively, reads the named value online; any other
                // mode uses the stored value.
                if (strMode.ToLowerInvariant() == "r") // ReadOnline
                {
                    adapter.readAsync(strName);
                    // wait
                    communicationEvent.WaitOne();
                    // A read error stops the check and shows the error text.
                    if (strErrorText != "")
                    {
                        string sText;
                        string sDesc;
                        splitMessageBoxText(strErrorText, out sText, out sDesc);
                        return CMessageBox.showDelayedMessageBox(sText, sDesc, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
                    }
                    try
                    {
                        // An empty or unparsable reply leaves the value at 0, so it is still
                        // checked against the ranges.
                        if (strReadAsyncValue != "")
                        {
                            iValueToCheck = int.Parse(strReadAsyncValue);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // iIndex has moved past name and mode, so this reads the int value of the name
                    // item itself.
                    iValueToCheck = a_data[iIndex - 2].intValue;
                }
                // Ranges are still read in full for every entry so iIndex stays aligned for the
                // next one.
                int iRangeCount = a_data[iIndex].intValue;
                iIndex++;
                for (int k = 0; k < iRangeCount; k++)
                {
                    int iRangeStart = a_data[iIndex].intValue;
                    iIndex++;
                    int iRangeEnd = a_data[iIndex].intValue;
                    iIndex++;
                    string strMessage = a_data[iIndex].Value;
                    iIndex++;
                    // Bounds are inclusive; the first matching range shows its message as an error
                    // box and ends the check.
                    if (iValueToCheck >= iRangeStart && iValueToCheck <= iRangeEnd)
                    {
                        string sText;
                        string sDesc;
                        splitMessageBoxText(strMessage, out sText, out sDesc);
                        return CMessageBox.showDelayedMessageBox(sText, sDesc, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
                    }
                }
            }
            // Ask for allow write
            if ((a_data.Count -1) >= iIndex)
            {
                // An item left after all entries holds the confirmation text; if it is empty, the
                // action just continues.
                string strAcceptText = a_data[iIndex].Value;
                iIndex++;
                if (strAcceptText != "")
                {
                    string sText;
                    string sDesc;
                    splitMessageBoxText(strAcceptText, out sText, out sDesc);
                    // Marking delayState true lets the re-entry tell this question apart from the
                    // error boxes, whose delayState stays null.
                    CDelayedActionResult cdar = CMessageBox.showDelayedMessageBox(sText, sDesc, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
                    ((CDelayedOperationDesc)cdar.delayedPropertyStore[0]).delayState = true;
                    return cdar;
                }
            }
        }
        finally
        {
            ((IDisposable)adapter).Dispose();
        }
        // Reached when no range matched and no confirmation was asked.
        return CDelayedActionResult.ok(0);
    }
    /// <summary>
    /// Set flags for readonly/visibility/selectable etc based on compare values using defined ranges.
    /// <para>
    /// starting with value 1, methos defines namber of range entries (y)
    /// The number of edit boxes following (n for each range entr), and the two double values gigin the range follows.
    /// THsi procedure defines how deep we can go in the tree witrhin IXRIRIO. 
    /// If no value was found in a range, the end ob the progress is the definition of a fixed  set 
    /// of the trea item flags and the parameter flags. 
    /// 
    /// 1. Byte = Datacount (Range count)
    /// N-Byte DataCount, DataLow, DataHigh, TreeItemFlags,ParameterFlags*
    /// 
    /// TreeItemFlags and ParameterFlags you can use the following way: 
    /// <c>T_VISIBLE+,T_SELECTABLE+,T_READ_ONLY+,T_WRITE_ONLY+,T_WRITE_AFTER_LIST_READ-,T_AUTO_WRITE+</c>
    /// with the desired flags (additativ).         
    /// </para>
    /// </summary>
    /// <returns>Always true</returns>
    /// <param name="a_data">Parameter</param>
    /// <param name="a_applicationInfo">A application info.</param>
    /// <param name="a_delayedOperations">A delayed operations.</param>
    public static CSimpleActionResult prePostSetFlags(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        // Each group reads: compare value, target count n, n target items, range count r, then for
        // each range low, high and n flag strings, followed by n fallback flag strings.
        int iIndex = 1;

        for (int iRange = 0; iRange < a_data[0].intValue; iRange++)
        {
            double dCompareValue = a_data[iIndex].doubleValue;
            iIndex++;

            int iDataCount = a_data[iIndex].intValue;
            iIndex++;

            // Remembers where the n target items start, because the flag strings later address
            // them by offset.
            int iDataOffset = iIndex;
            iIndex += iDataCount;

            int iCountRanges = a_data[iIndex].intValue;
            iIndex++;

            bool bFound = false;
            // Every range is tested even after a match, so every matching range applies its flags
            // in order.
            for (int iCheck = 0; iCheck < iCountRanges; iCheck++)
            {
                double dCheckLow = a_data[iIndex].doubleValue;
                iIndex++;
                double dCheckHigh = a_data[iIndex].doubleValue;
                iIndex++;

                // Inclusive bounds; for example a value of 5 matches both 0..5 and 5..10.
                if (dCompareValue >= dCheckLow && dCompareValue <= dCheckHigh)
                {
                    // range found
                    for (int iData = 0; iData < iDataCount; iData++)
                    {
                        string strFlags = a_data[iIndex].Value;
                        iIndex++;

                        // One string may hold several flags separated by comma, semicolon or pipe,
                        // and string i applies to target item i.
                        string[] strSetFlags = strFlags.Split(new char[] { ',', ';', '|' });
                        foreach (string strSingleFlag in strSetFlags)
                        {
                            string strFlagTemp = strSingleFlag.Trim();
                            // The last character is the operation: '+' sets the flag and any other
                            // character clears it.
                            char chOperation = strFlagTemp[strFlagTemp.Length - 1];
                            strFlagTemp = strFlagTemp.Substring(0, strFlagTemp.Length - 1);
                            // A "T_" prefix selects a tree item flag; the name after it is parsed
                            // ignoring case.
                            if (strFlagTemp.StartsWith("T_"))
                            {
                                strFlagTemp = strFlagTemp.Substring(2);
                                TTreeItemFlags flag = (TTreeItemFlags)Enum.Parse(typeof(TTreeItemFlags), strFlagTemp, true);
                                if (chOperation == '+')
                                {
                                    a_data[iDataOffset + iData].treeItemFlags |= flag;
                                }
                                else
                                {
                                    a_data[iDataOffset + iData].treeItemFlags &= ~flag;
                                }
                            }
                            else
                            {
                                // Any entry without "T_" loses its first two characters and is
                                // parsed as a parameter flag.
                                strFlagTemp = strFlagTemp.Substring(2);
                                TParameterFlags pFlag = (TParameterFlags)Enum.Parse(typeof(TParameterFlags), strFlagTemp, true);
                                if (chOperation == '+')
                                {
                                    a_data[iDataOffset + iData].parameterFlags |= pFlag;
                                }
                                else
                                {
                                    a_data[iDataOffset + iData].parameterFlags &= ~pFlag;
                                }

                            }
                        }
                    }
                    // Only the data of a matching range is consumed here; a non-matching range
                    // skips its n strings instead.
                    bFound = true;
                }
                else
                {
                    // jump over unused data
                    iIndex += iDataCount;
                }
            }
            // Range not found
            // get values for value not in range
            if (!bFound)
            {
                // When no range matched, the fallback strings apply with the same syntax as above.
                for (int iData = 0; iData < iDataCount; iData++)
                {
                    string strFlags = a_data[iIndex].Value;
                    iIndex++;

                    string[] strSetFlags = strFlags.Split(new char[] { ',', ';', '|' });
                    foreach (string strSingleFlag in strSetFlags)
                    {
                        string strFlagTemp = strSingleFlag.Trim();
                        char chOperation = strFlagTemp[strFlagTemp.Length - 1];
                        strFlagTemp = strFlagTemp.Substring(0, strFlagTemp.Length - 1);
                        if (strFlagTemp.StartsWith("T_"))
                        {
                            strFlagTemp = strFlagTemp.Substring(2);
                            TTreeItemFlags flag = (TTreeItemFlags)Enum.Parse(typeof(TTreeItemFlags), strFlagTemp, true);
                            if (chOperation == '+')
                            {
                                a_data[iDataOffset + iData].treeItemFlags |= flag;
                            }
                            else
                            {
                                a_data[iDataOffset + iData].treeItemFlags &= ~flag;
                            }
                        }
                        else
                        {
                            strFlagTemp = strFlagTemp.Substring(2);
                            TParameterFlags pFlag = (TParameterFlags)Enum.Parse(typeof(TParameterFlags), strFlagTemp, true);
                            if (chOperation == '+')
                            {
                                a_data[iDataOffset + iData].parameterFlags |= pFlag;
                            }
                            else
                            {
                                a_data[iDataOffset + iData].parameterFlags &= ~pFlag;
                            }

                        }
                    }
                }
            }
        }
        return true;
    }
    public static CSimpleActionResult setPathName( IList<ITreeItem> a_list, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        return true;
    }
    /// <summary>
    /// Parses "factor,format": for example "0.1,F2" gives 0.1 and "F2" with an invariant-culture
    /// decimal point. Without a comma the factor is 1 and the whole string is the format.
    /// </summary>
    public static void splitConversion(string a_strConversion, out double a_fXConversion, out string a_strXFormatString)
    {
        //« xConversion= (double);(string)(transformationProcess )(formatInfoString )
        if (a_strConversion.Contains(","))
        {
            a_fXConversion = double.Parse(a_strConversion.Split(new char[] { ',' })[0], NumberStyles.Float, CultureInfo.InvariantCulture);
            // Only the text between the first and second comma becomes the format.
            a_strXFormatString = a_strConversion.Split(new char[] { ',' })[1];
        }
        else
        {
            a_fXConversion = 1;
            a_strXFormatString = a_strConversion;
        }
    }
    /// <summary>
    /// Splits a message into the box heading (first line) and a description made of the remaining
    /// lines.
    /// </summary>
    public static void splitMessageBoxText(string a_strText, out string a_strOutText, out string a_strOutDesc)
    {
        a_strOutDesc = "";
        // Normalizing CRLF and CR to LF first makes the split work with any line-ending style.
        a_strText = a_strText.Replace("\r\n", "\n").Replace("\r", "\n");
        string[] strText = a_strText.Split(new char[] { '\n' });

        // A single line becomes the heading and the description stays empty.
        if (strText.Length > 1)
        {
            a_strOutText = strText[0];
            for (int i = 1; i < strText.Length; i++)
            {
                // Separators are added only once the description has text, so for example "A\n\nB"
                // gives heading "A" and description "B" with the empty line dropped.
                if (a_strOutDesc.Length > 0)
                {
                    a_strOutDesc += Environment.NewLine;
                }
                a_strOutDesc += strText[i];
            }
        }
        else
        {
            a_strOutText = a_strText;
        }
    }

    /// <summary>
    /// Concatenates the values of item 1 onward into item 0; a list with only item 0 writes an
    /// empty string.
    /// </summary>
    public static CSimpleActionResult StringAdd(IList<ITreeItem> a_list, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        string sValue = "";
        for (int i = 1; i < a_list.Count; i++)
        {
            sValue += a_list[i].Value;
        }
        a_list[0].Value = sValue;
        return true;
    }

    /// <summary>
    /// Shows the argument count and each item's runtime type and value in a Yes/No box, which helps
    /// when checking how a host wires the list.
    /// </summary>
    public static CDelayedActionResult testPrePost(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        string strMessage = "";
        strMessage += "Anzahl der Argumente:" + a_data.Count.ToString() + Environment.NewLine;
        foreach (ITreeItem TI in a_data)
        {
            strMessage += TI.GetType().Name + ":" + TI.Value + Environment.NewLine;
        }
        return CMessageBox.showDelayedMessageBox(strMessage, a_info.applicationTitle, ProviderMessageBoxButtons.YesNo, a_delayedOperations, 0);
    }
    /// <summary>
    /// Layout: item 0 is the group count, and each group is a target count k, the text and then k
    /// target items; for example 1, 2, "x", A, B sets A and B to "x".
    /// </summary>
    public static CSimpleActionResult TextSet(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
    {
        int iCount = a_data[0].intValue;

        int iIndex = 1;
        for (int j = 0; j < iCount; j++)
        {
            int iItemCount = a_data[iIndex].intValue;
            iIndex++;
            string strSetValue = a_data[iIndex].Value;
            iIndex++;
            for (int i = 0; i < iItemCount; i++)
            {
                a_data[iIndex].Value = strSetValue;
                iIndex++;
            }
        }
        return true;
    }

    /// <summary>
    /// Always reports failure, so the host treats the step as not passed.
    /// </summary>
    public static CSimpleActionResult PrePostReturnFalse(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
    {
        return false;
    }
}
}
