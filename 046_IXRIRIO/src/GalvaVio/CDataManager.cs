/*
 * Walks a private copy of a list of tree items with a shared cursor, `m_pos`, reading or writing
 * one value per call and advancing. It also translates state flags between a legacy integer bit
 * set and `TParameterFlags`. Callers rewind with `InitIterator`, then call the `Extract`,
 * `AddString` or `Flags` methods in the same order as the items. `ModifyFlags`, `EnableLock`,
 * `EnableVisible`, `GetFlags`, `PeekInt` and `SanityCheck` act on the item under the cursor
 * without moving it. This lets flag changes follow a read or write at the same position.
 * `ModifyFlags` chooses between parameter flags and directory flags by checking the item's
 * directory table.
 */
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.GalvaVio
{
    public class CDataManager
    {
        /// <summary>
        /// A new list is built, but it holds the caller's item references, so values and flags
        /// written here change the caller's items.
        /// </summary>
        public IList<ITreeItem> m_data;
        /// <summary>
        /// Index of the next item. `MoveIterator` sets it to -1 once it steps out of range, and any
        /// indexed access then throws until `InitIterator` resets it.
        /// </summary>
        public int m_pos;

        /// <summary>
        /// Legacy flag bits. Each is a single distinct bit except `F_STATE_NO`, which is zero and
        /// so never matches a mask test.
        /// </summary>
        public const int F_STATE_NO = 0x00000000;         //!< no special state
        public const int F_STATE_INVALID = 0x00000001;         //!< value is invalid (e.g. no KT-address given)
        public const int F_STATE_MODIFIED = 0x00000002;         //!< value was modified
        public const int F_STATE_LOWER_LIMIT = 0x00000004;         //!< value is limited to lower limit (temperatures only)
        public const int F_STATE_VISIBLE = 0x00000008;         //!< show this control
        public const int F_STATE_LOCKED = 0x00000010;         //!< lock the control
        public const int F_STATE_READ = 0x00000020;     //!< up: with read handler, down: rigth column
        public const int F_STATE_WRITE = 0x00000040;
        public const int F_STATE_STATUS = 0x00000080;
        public const int F_STATE_EXECUTE = 0x00000100;
        public const int F_STATE_WARNING = 0x00000200;
        public const int F_STATE_INDIVIDUAL = 0x00000400;
        public const int F_STATE_POSTEDIT = 0x00000800;
        public const int F_STATE_VERSION = 0x00001000;     //!< for parameters versions < 8
        public const int F_STATE_OPEN = 0x00002000;
        public const int F_STATE_UPPER_LIMIT = 0x00004000; //!< not identically F_STATE_LOWER_LIMIT. This is < 0 <=VERSION_8
        public const int F_STATE_ONLINE = 0x00008000;
        public const int F_STATE_DEPENDENCY = 0x00010000;

        /// <summary>
        /// Copies the items one by one and starts the cursor at the first item.
        /// </summary>
        public CDataManager(IList<ITreeItem> a_data)
        {
            m_data = new List<ITreeItem>();
            for (int i = 0; i < a_data.Count; i++)
            {
                m_data.Add(a_data[i]);
            }
            m_pos = 0;
        }

        /// <summary>
        /// Returns the current item and advances. Past the end, the list indexer throws.
        /// </summary>
        public ITreeItem GetItem()
        {
            return m_data[m_pos++];
        }

        /// <summary>
        /// Maps only `INVALID`, `MODIFIED`, `LOWER_LIMIT`, `VISIBLE`, `LOCKED`, `READ`, `WRITE`,
        /// `STATUS`, `EXECUTE` and `UPPER_LIMIT`, and silently drops every other legacy bit. For
        /// example, 0x22 (`MODIFIED` | `READ`) becomes `FlagModified` | `FlagRead`.
        /// </summary>
        public TParameterFlags XlateOldFlags(int nOldFlags)
        {
            TParameterFlags nFlags = TParameterFlags.None;
            if ((nOldFlags & F_STATE_NO) != 0)
            {
                nFlags |= TParameterFlags.None;
            }
            if ((nOldFlags & F_STATE_INVALID) != 0)
            {
                nFlags |= TParameterFlags.FlagInvalid;
            }
            if ((nOldFlags & F_STATE_MODIFIED) != 0)
            {
                nFlags |= TParameterFlags.FlagModified;
            }
            if ((nOldFlags & F_STATE_LOWER_LIMIT) != 0)
            {
                nFlags |= TParameterFlags.FlagLowerLimit;
            }
            if ((nOldFlags & F_STATE_VISIBLE) != 0)
            {
                nFlags |= TParameterFlags.FlagVisible;
            }
            if ((nOldFlags & F_STATE_LOCKED) != 0)
            {
                nFlags |= TParameterFlags.FlagReadOnly;
            }
            if ((nOldFlags & F_STATE_READ) != 0)
            {
                nFlags |= TParameterFlags.FlagRead;
            }
            if ((nOldFlags & F_STATE_WRITE) != 0)
            {
                nFlags |= TParameterFlags.FlagWrite;
            }
            if ((nOldFlags & F_STATE_STATUS) != 0)
            {
                nFlags |= TParameterFlags.FlagStatus;
            }
            if ((nOldFlags & F_STATE_EXECUTE) != 0)
            {
                nFlags |= TParameterFlags.FlagExecute;
            }
            if ((nOldFlags & F_STATE_UPPER_LIMIT) != 0)
            {
                nFlags |= TParameterFlags.FlagUpperLimit;
            }
            return nFlags;
        }
        /// <summary>
        /// Inverse of `XlateOldFlags` over the same ten bits. `FlagReadOnly` | `FlagVisible` gives
        /// 0x10 | 0x08 = 0x18. A round trip keeps only those ten bits.
        /// </summary>
        public int XlateNewFlags(TParameterFlags nNewFlags)
        {
            int nFlags = F_STATE_NO;
            if ((nNewFlags & TParameterFlags.None) != 0)
            {
                nFlags |= F_STATE_NO;
            }
            if ((nNewFlags & TParameterFlags.FlagInvalid) != 0)
            {
                nFlags |= F_STATE_INVALID;
            }
            if ((nNewFlags & TParameterFlags.FlagModified) != 0)
            {
                nFlags |= F_STATE_MODIFIED;
            }
            if ((nNewFlags & TParameterFlags.FlagLowerLimit) != 0)
            {
                nFlags |= F_STATE_LOWER_LIMIT;
            }
            if ((nNewFlags & TParameterFlags.FlagVisible) != 0)
            {
                nFlags |= F_STATE_VISIBLE;
            }
            if ((nNewFlags & TParameterFlags.FlagReadOnly) != 0)
            {
                nFlags |= F_STATE_LOCKED;
            }
            if ((nNewFlags & TParameterFlags.FlagRead) != 0)
            {
                nFlags |= F_STATE_READ;
            }
            if ((nNewFlags & TParameterFlags.FlagWrite) != 0)
            {
                nFlags |= F_STATE_WRITE;
            }
            if ((nNewFlags & TParameterFlags.FlagStatus) != 0)
            {
                nFlags |= F_STATE_STATUS;
            }
            if ((nNewFlags & TParameterFlags.FlagExecute) != 0)
            {
                nFlags |= F_STATE_EXECUTE;
            }
            if ((nNewFlags & TParameterFlags.FlagUpperLimit) != 0)
            {
                nFlags |= F_STATE_UPPER_LIMIT;
            }
            return nFlags;
        }


        /// <summary>
        /// The only way to leave the -1 state that `MoveIterator` sets.
        /// </summary>
        public void InitIterator()
        {
            m_pos = 0;
        }
        // passed counts may be negative
        public void MoveIterator(int nCount = 1)
        {
            // Steps one position per count in the sign's direction and stops at -1 after leaving
            // the list. With 3 items and `m_pos` 1, a move of 5 goes 2, then 3 becomes -1, and the
            // loop ends. A count of 0 does nothing, and a cursor already at -1 stays there.
            int i = 0;
            if (nCount > 0)
            {
                while (m_pos != -1)
                {
                    if (i++ < nCount)
                    {
                        m_pos++;
                        if (m_pos >= m_data.Count)
                        {
                            m_pos = -1;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (nCount < 0)
            {
                while (m_pos != -1)
                {
                    if (i-- > nCount)
                    {
                        m_pos--;
                        if (m_pos < 0)
                        {
                            m_pos = -1;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Like every `Extract` method, this reads the current item and then advances, so the calls
        /// must follow the item order.
        /// </summary>
        public string ExtractString()
        {
            return m_data[m_pos++].Value;
        }

        public int ExtractInt()
        {
            return m_data[m_pos++].intValue;
        }

        /// <summary>
        /// Reads without advancing, so the next `Extract` call returns the same item.
        /// </summary>
        public int PeekInt()
        {
            return m_data[m_pos].intValue;
        }

        public double ExtractFloat()
        {
            return m_data[m_pos++].doubleValue;
        }

        /// <summary>
        /// Writes the value only when it differs, but applies the flags either way: by default
        /// `MODIFIED` is added even if nothing changed. The flags are set before the cursor
        /// advances, so they land on the item just written.
        /// </summary>
        public void AddString(int nData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            ITreeItem item = m_data[m_pos];
            if (item.intValue != nData)
            {
                item.intValue = nData;
            }
            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }
        public void AddString(double fData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            ITreeItem item = m_data[m_pos];
            if (item.doubleValue != fData)
            {
                item.doubleValue = fData;
            }
            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }
        /// <summary>
        /// Equality is decided by `string.Compare` returning 0.
        /// </summary>
        public void AddString(string strData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            ITreeItem item = m_data[m_pos];
            if (string.Compare(item.Value, strData) != 0)
            {
                item.Value = strData;
            }
            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }

        /// <summary>
        /// Returns the item's flags in legacy form, masked by `nFlags`, and advances. Bits outside
        /// the mapped ten always read as zero.
        /// </summary>
        public int ExtractFlags(int nFlags)
        {
            ITreeItem item = m_data[m_pos++];
            return XlateNewFlags(item.parameterFlags) & nFlags;
        }

        /// <summary>
        /// Same translation as `ExtractFlags`, but unmasked and without moving the cursor.
        /// </summary>
        public int GetFlags()
        {
            ITreeItem item = m_data[m_pos];
            return XlateNewFlags(item.parameterFlags);
        }

        // removes and adds more than one flag at once
        // Workaround for strange IXRIRIO behavior
        // Bad: some points in the tree do not support parameterFlags but will crash
        //      if we try to access it
        // Workaround: directory items only offer the directoryFlags property
        public void ModifyFlags(int removeFlags, int addFlags)
        {
            // Removal runs before addition, so a bit named in both ends up set.
            ITreeItem item = m_data[m_pos];

            // Any exception in here is caught and ignored. A failure after the removal step leaves
            // the item with flags removed but none added.
            try
            {
                if (item != null)
                {
                    // Items found among the directory table's values get directory flags.
                    // Everything else is treated as a parameter.
                    if (!item.database.directoryTable.directories.Values.Contains(item))
                    {
                        // Parameter
                        // remove flags
                        item.parameterFlags &= ~XlateOldFlags(removeFlags);
                        // add flags
                        item.parameterFlags |= XlateOldFlags(addFlags);

                        TParameterFlags newVar = item.parameterFlags;
                        // When `MODIFIED` was requested, `FlagModified` is set again if bit 0x02
                        // of the resulting value is clear.
                        if ((addFlags & F_STATE_MODIFIED) != 0)
                        {
                            if (((int)(newVar) & F_STATE_MODIFIED) == 0)
                                item.parameterFlags = item.parameterFlags | TParameterFlags.FlagModified;
                        }

                    }
                    else
                    {
                        // Directory
                        // remove flags
                        item.directoryFlags &= (TDirectoryFlags)~XlateOldFlags(removeFlags);
                        // add flags
                        item.directoryFlags |= (TDirectoryFlags)XlateOldFlags(addFlags);

                        // For directories, a `MODIFIED` request also sets `item_modified` on the
                        // tree item flags when bit 0x02 is clear.
                        TTreeItemFlags newVar1 = item.treeItemFlags;
                        if ((addFlags & F_STATE_MODIFIED)!= 0)
                        {
                         if(((int)(newVar1) & F_STATE_MODIFIED) == 0)
                                item.treeItemFlags = item.treeItemFlags | TTreeItemFlags.item_modified;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Failed to modify flags of item
            }
        }

        /// <summary>
        /// `ModifyFlags` does not move the cursor, so `SanityCheck` then inspects the same item.
        /// </summary>
        public void EnableLock(bool bLock)
        {
            if (bLock)
            {
                ModifyFlags(F_STATE_NO, F_STATE_LOCKED);
            }
            else
            {
                ModifyFlags(F_STATE_LOCKED, F_STATE_NO);
            }
            SanityCheck();
        }
        public void EnableVisible(bool bVisible)
        {
            if (bVisible)
            {
                ModifyFlags(F_STATE_NO, F_STATE_VISIBLE);
            }
            else
            {
                ModifyFlags(F_STATE_VISIBLE, F_STATE_NO);
            }
            SanityCheck();
        }

        /// <summary>
        /// Unlike `EnableLock` and `EnableVisible`, this does not run `SanityCheck` afterwards.
        /// </summary>
        public void EnableFlags(bool bSet, int nFlags)
        {
            if (bSet)
                ModifyFlags(F_STATE_NO, nFlags);
            else
                ModifyFlags(nFlags, F_STATE_NO);
        }

        /// <summary>
        /// Number of items in the copied list, counted from the start regardless of the cursor.
        /// </summary>
        public int GetCount()
        {
            return m_data.Count();
        }

        /// <summary>
        /// Acts only on items in the current parameter table whose invalid flag is set. Other
        /// items, and a null item, are left unchanged. It runs outside the try block, so exceptions
        /// here reach the caller.
        /// </summary>
        public void SanityCheck()
        {
            ITreeItem item = m_data[m_pos];

            if (item != null)
                if (item.database.currentParameterTable.parameters.Values.Contains(item))
                {
                    IBaseParameter paraPtr = (IBaseParameter)item;
                    if (paraPtr.invalidFlag)
                    {
                        if ((item.parameterFlags & TParameterFlags.FlagRead) != 0)
                        {
                            // For readable items holding one of these three values, a limit flag
                            // is cleared and the value is reset to the default.
                            if (paraPtr.intValue == 0xff || paraPtr.intValue == 0x10011 || paraPtr.intValue == 0xe1)
                            {
                                // The upper limit takes precedence. The lower limit is cleared
                                // only when the upper one is not set.
                                if ((item.parameterFlags & TParameterFlags.FlagUpperLimit) != 0)
                                {
                                    item.parameterFlags &= ~TParameterFlags.FlagUpperLimit;
                                    item.Value = item.defaultValue;
                                }
                                else if ((item.parameterFlags & TParameterFlags.FlagLowerLimit) != 0)
                                {
                                    item.parameterFlags &= ~TParameterFlags.FlagLowerLimit;
                                    item.Value = item.defaultValue;
                                }
                            }
                        }
                        else
                        {
                            // For items without `FlagRead`, only an item matching this name or
                            // this id with the upper limit set is changed. Its value becomes
                            // `maxValue` as text.
                            if (paraPtr.name == "Firmwareversion" || paraPtr.id == 2)
                            {
                                if ((item.parameterFlags & TParameterFlags.FlagUpperLimit) != 0)
                                {
                                    item.parameterFlags &= ~TParameterFlags.FlagUpperLimit;
                                    item.Value = paraPtr.Value = paraPtr.maxValue.ToString();
                                }
                            }
                        }
                    }
                }
        }
    }

}
