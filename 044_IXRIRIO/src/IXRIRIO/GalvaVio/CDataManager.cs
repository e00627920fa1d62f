/*
 * Treats a list of tree items as a sequence that is read and written through one cursor, m_pos.
 * Extract* and AddString read or write the item at the cursor and then step past it, while
 * PeekInt, GetFlags, ModifyFlags and SanityCheck work on that item in place. Callers depend on the
 * item order, so an edit resets with InitIterator, extracts fields in a fixed order, then resets
 * again and writes back. Flags are kept in a legacy bit layout, which XlateOldFlags and
 * XlateNewFlags convert to and from TParameterFlags for a fixed subset of bits. ModifyFlags tells
 * directory items from parameter items by looking each one up in its database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using _55xx;
using IXRIRIO.Trovis55xxGUIs;
using System.Windows;


namespace IXRIRIO.GalvaVio
{
    public class CDataManager
    {
        /// <summary>
        /// Holds the same item objects as the list passed to the constructor, so writes made
        /// through this manager change the caller's items.
        /// </summary>
        public IList<ITreeItem> m_data = new List<ITreeItem>();
        /// <summary>
        /// Cursor into m_data. MoveIterator sets it to -1 once it runs off either end, and any
        /// indexed access while it is -1 or past the end throws from the list indexer.
        /// </summary>
        public int m_pos;


        /// <summary>
        /// Legacy flag bits. Only INVALID through EXECUTE (0x0001 to 0x0100) and UPPER_LIMIT
        /// survive translation; XlateOldFlags and XlateNewFlags drop the rest.
        /// </summary>
        public const int F_STATE_NO = 0x0000;
        public const int F_STATE_INVALID = 0x0001;
        public const int F_STATE_MODIFIED = 0x0002;
        public const int F_STATE_LOWER_LIMIT = 0x0004;
        public const int F_STATE_VISIBLE = 0x0008;
        public const int F_STATE_LOCKED = 0x0010;
        public const int F_STATE_READ = 0x0020;
        public const int F_STATE_WRITE = 0x0040;
        public const int F_STATE_STATUS = 0x0080;
        public const int F_STATE_EXECUTE = 0x0100;
        public const int F_STATE_WARNING = 0x0200;
        public const int F_STATE_INDIVIDUAL = 0x0400;
        public const int F_STATE_POSTEDIT = 0x0800;
        public const int F_STATE_VERSION = 0x1000;
        public const int F_STATE_OPEN = 0x2000;
        public const int F_STATE_UPPER_LIMIT = 0x4000;
        public const int F_STATE_ONLINE = 0x8000;
        public const int F_STATE_DEPENDENCY = 0x10000;


        //================================================================================
        //
        //  CDataManager :  constructor
        //
        //  a_data = the data set to work on; it is copied into m_data.
        //================================================================================

        public CDataManager(
            IList<ITreeItem> a_data
        )
        {
            // Copies the item references into a new list, so adding or removing items later does
            // not touch the caller's list.
            for (int i = 0; i < a_data.Count; i++)
            {
                m_data.Add(a_data[i]);
            }

            // The cursor starts on the first item; with an empty input list it stays at 0, where
            // any access throws.
            m_pos = 0;  /* move iterator to 0 */

        }

        //================================================================================
        //
        //  GetItem
        //
        //================================================================================

        public ITreeItem GetItem()
        {
            // Returns the current item and advances the cursor by one, with no range check.
            ITreeItem elems = m_data[m_pos++];      // value.

            return elems;
        }

        //================================================================================
        //
        //  XlateOldFlags
        //================================================================================

        public TParameterFlags XlateOldFlags(int nOldFlags)
        {
            // Copies each known legacy bit into the result with the same numeric value. For
            // example, 0x0243 yields 0x0043 because the 0x0200 warning bit is not handled.
            TParameterFlags ret = 0;

            if ((nOldFlags & (int)F_STATE_NO) != 0)
                ret |= (TParameterFlags)F_STATE_NO;

            if ((nOldFlags & F_STATE_INVALID) != 0)
            {
                ret |= (TParameterFlags)F_STATE_INVALID;
            }

            if ((nOldFlags & F_STATE_MODIFIED) != 0)
                ret |= (TParameterFlags)F_STATE_MODIFIED;

            if ((nOldFlags & F_STATE_LOWER_LIMIT) != 0)
                ret |= (TParameterFlags)F_STATE_LOWER_LIMIT;

            if ((nOldFlags & F_STATE_VISIBLE) != 0)
                ret |= (TParameterFlags)F_STATE_VISIBLE;

            if ((nOldFlags & F_STATE_LOCKED) != 0)
                ret |= (TParameterFlags)F_STATE_LOCKED;

            if ((nOldFlags & F_STATE_READ) != 0)
                ret |= (TParameterFlags)F_STATE_READ;

            if ((nOldFlags & F_STATE_WRITE) != 0)
                ret |= (TParameterFlags)F_STATE_WRITE;

            if ((nOldFlags & F_STATE_STATUS) != 0)
                ret |= (TParameterFlags)F_STATE_STATUS;

            if ((nOldFlags & F_STATE_EXECUTE) != 0)
                ret |= (TParameterFlags)F_STATE_EXECUTE;

            if ((nOldFlags & F_STATE_UPPER_LIMIT) != 0)
                ret |= (TParameterFlags)F_STATE_UPPER_LIMIT;

            return ret;
        }

        //================================================================================
        //  
        //  XlateNewFlags :  Only the flags handled by XlateOldFlags are translated back.
        //================================================================================

        public int XlateNewFlags(TParameterFlags nNewFlags)
        {
            // Reverse of XlateOldFlags over the same bits, so a round trip keeps only those bits.
            int ret = 0;

            if (((int)nNewFlags & F_STATE_NO) != 0)
                ret |= F_STATE_NO;

            if (((int)nNewFlags & F_STATE_INVALID) != 0)
                ret |= F_STATE_INVALID;

            if (((int)nNewFlags & F_STATE_MODIFIED) != 0)
                ret |= F_STATE_MODIFIED;

            if (((int)nNewFlags & F_STATE_LOWER_LIMIT) != 0)
                ret |= F_STATE_LOWER_LIMIT;

            if (((int)nNewFlags & F_STATE_VISIBLE) != 0)
                ret |= F_STATE_VISIBLE;
            if (((int)nNewFlags & F_STATE_LOCKED) != 0)
                ret |= F_STATE_LOCKED;
            if (((int)nNewFlags & F_STATE_READ) != 0)
                ret |= F_STATE_READ;
            if (((int)nNewFlags & F_STATE_WRITE) != 0)
                ret |= F_STATE_WRITE;
            if (((int)nNewFlags & F_STATE_STATUS) != 0)
                ret |= F_STATE_STATUS;
            if (((int)nNewFlags & F_STATE_EXECUTE) != 0)
                ret |= F_STATE_EXECUTE;
            if (((int)nNewFlags & F_STATE_UPPER_LIMIT) != 0)
                ret |= F_STATE_UPPER_LIMIT;

            return ret;
        }


        //================================================================================
        //
        //  InitIterator
        //================================================================================
        public
            void InitIterator() { m_pos = 0; }


        /* Move the iterator by the specified count in nCount.  Negative
         * moves back, and 0 just stays put. 
         */
        //================================================================================
        //
        //  CDataManager :  MoveIterator
        //================================================================================
        public
            void MoveIterator(int nCount = 1)
        {
            // Counts the steps taken. Each loop stops after |nCount| steps or as soon as m_pos
            // becomes -1.
            int curpos = 0;    /* counter for input moves */

            if (nCount > 0)
            {
                /* move positive. Iterator is -1 when at end of list.   This is
                   a forgiving method.  It stops at the ends of the list without
                   causing an exception. */
                while (m_pos != -1 && curpos++ < nCount)
                {
                    // Example: with 5 items, m_pos 3 and nCount 3, the first step gives 4 and the
                    // second gives 5, which is reset to -1 and ends the loop. A cursor at -1 stays
                    // there for moves in either direction until InitIterator.
                    m_pos++;
                    /* if the adjusted count is at/beyond end of list, shut it
                     * off and quit. */
                    if (!(m_pos < m_data.Count))
                        m_pos = -1;
                }
            }
            else if (nCount < 0)
            {
                /* move negative. */
                while (m_pos != -1 && curpos-- > nCount)
                {
                    // Example: m_pos 1 and nCount -3 give 0 and then -1, after which the loop
                    // stops.
                    m_pos--;                                    /* try to decrement */

                    if (m_pos < 0)
                        m_pos = -1;
                }
            }
        }


        public string ExtractString()
        {

            // Reads the item's string value and advances; ExtractInt and ExtractFloat follow the
            // same pattern for intValue and doubleValue.
            ITreeItem elems = m_data[m_pos++];      // value.

            return elems.Value;
        }


        public int ExtractInt()
        {
            ITreeItem elems = m_data[m_pos++];      // value.

            return elems.intValue;
        }

        //================================================================================
        //
        //  PeekInt :  Return the integer value.
        //================================================================================
        public int PeekInt()
        {
            // Reads intValue without moving the cursor, unlike ExtractInt.
            ITreeItem elems = m_data[m_pos];      // value.

            return elems.intValue;
        }

        public double ExtractFloat()
        {
            ITreeItem elems = m_data[m_pos++];      // value.

            return elems.doubleValue;
        }

        //================================================================================
        //
        //  AddString
        //================================================================================

        public void AddString(int nData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = 0)
        {
            // Assigns only when the value differs, then updates flags on this same item.
            // ModifyFlags indexes m_data[m_pos], so the increment must come after that call.
            ITreeItem elems = m_data[m_pos];

            if (elems.intValue != nData)
                elems.intValue = nData;

            // By default adds MODIFIED and removes nothing; the flags are updated even when the
            // value was unchanged.
            ModifyFlags(nRemFlags, nAddFlags);   /* clear bad condition, add modified flag. */

            m_pos++;
        }

        public void AddString(double fData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = 0)
        {

            ITreeItem elems = m_data[m_pos];

            if (elems.doubleValue != fData)
                elems.doubleValue = fData;

            ModifyFlags(nRemFlags, nAddFlags);

            m_pos++;
        }

        public void AddString(string strData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = 0)
        {

            ITreeItem elems = m_data[m_pos];      // value.

            /* only write if necessary to avoid database thrash. */
            if (String.Compare(elems.Value, strData) != 0)
                elems.Value = strData;

            ModifyFlags(nRemFlags, nAddFlags);

            m_pos++;
        }


        public int ExtractFlags(int nFlags)
        {

            // Advances past the item and returns its translated flags masked by nFlags, so only
            // bits present in both are returned.
            ITreeItem elems = m_data[m_pos++];      // value.


            return XlateNewFlags(elems.parameterFlags) & nFlags;
        }


        public int GetFlags()
        {

            // Unlike ExtractFlags, this leaves the cursor on the item and returns all translated
            // bits.
            ITreeItem elems = m_data[m_pos];      // value.

            return XlateNewFlags(elems.parameterFlags);
        }

        /// <summary>
        /// Clears the legacy bits in removeFlags first and then sets those in addFlags, so a bit
        /// named in both ends up set.
        /// </summary>
        public void ModifyFlags(int removeFlags, int addFlags)
        {
            // The index lookup sits outside the try block, so a cursor of -1 or past the end
            // throws to the caller. Any exception raised inside the try is swallowed, leaving
            // whatever changes were already applied.
            ITreeItem elems = m_data[m_pos];
            try
            {
                if (elems != null)
                {
                    // An item found among its database's directories gets its directoryFlags
                    // changed; every other item is treated as a parameter.
                    bool bDirectory = elems.database.directoryTable.directories.Values.Contains(elems);
                    if (bDirectory)      // It is a directory
                    {
                        // remove old flags identified by removeFlags, and set the new flags as listed 
                        // in addFlags.

                        elems.directoryFlags &= (TDirectoryFlags)~(int)XlateOldFlags(removeFlags);  // clear definitive set.
                        elems.directoryFlags = (TDirectoryFlags)((int)elems.directoryFlags | (int)XlateOldFlags(addFlags));

                        // Convert invalid indication to generic indication.
                        TTreeItemFlags dwFlags = elems.treeItemFlags;
                        // For directories, an added INVALID bit is also copied into the generic
                        // tree item flags.
                        if ((addFlags & F_STATE_INVALID) != 0 && (dwFlags & TTreeItemFlags.Invalid) == 0)
                            elems.treeItemFlags |= TTreeItemFlags.Invalid;
                    }
                    else       // It is a parameter
                    {
                        // remove old flags identified by removeFlags, and set the new flags as listed 
                        // in addFlags.
                        elems.parameterFlags &= ~XlateOldFlags(removeFlags);  // clear definitive set.
                        // Translation keeps the legacy bit values, so addFlags 0x0002 sets
                        // MODIFIED, while removeFlags 0x0800 has no effect because POSTEDIT is not
                        // translated.
                        elems.parameterFlags |= XlateOldFlags(addFlags);

                        // Convert invalid indication to generic indication.
                        TParameterFlags dwFlags = elems.parameterFlags;

                        if ((addFlags & F_STATE_INVALID) != 0 && (dwFlags & TParameterFlags.F_STATE_INVALID) == 0)
                            elems.parameterFlags |= TParameterFlags.F_STATE_INVALID;
                    }

                }
            }
            catch (Exception)
            {
            }
        }


        //================================================================================
        //
        //  EnableLock
        //================================================================================

        public
        void EnableLock(bool bLock)
        {
            // Toggles LOCKED on the current item without moving the cursor, then runs SanityCheck
            // on that same item.
            if (bLock)
                ModifyFlags(0, F_STATE_LOCKED);
            else
                ModifyFlags(F_STATE_LOCKED, 0);

            SanityCheck();
        }

        //================================================================================
        //
        //  EnableVisible
        //================================================================================
        public
        void EnableVisible(bool bVisible)
        {

            if (bVisible)
                ModifyFlags(0, F_STATE_VISIBLE);
            else
                ModifyFlags(F_STATE_VISIBLE, 0);

            SanityCheck();
        }

        //================================================================================
        //
        //  EnableFlags
        //================================================================================
        public
        void EnableFlags(bool bSet, int nFlags)
        {
            // Unlike EnableLock and EnableVisible, this does not run SanityCheck afterwards.
            if (bSet)
                ModifyFlags(0, nFlags);
            else
                ModifyFlags(nFlags, 0);
        }

        /// <summary>
        /// Counts all items regardless of the cursor position.
        /// </summary>
        public int GetCount() { return m_data.Count(); }

        //================================================================================
        //
        // SanityCheck  [instance method]
        //
        // Input        :   No inputs
        // Output       :   No outputs
        // Description  :   
        //    For an invalid parameter of the current parameter table:
        //    1) Read parameters holding one of the invalid markers get their limit flag
        //       cleared and their default value restored.
        //    2) For the firmware version parameter a set upper limit flag is cleared and
        //       the maximum value is used.
        //================================================================================
        public void SanityCheck()
        {
            // Works on the current item without moving the cursor. The cast to IBaseParameter lies
            // outside any try block, so an item that does not implement it throws.
            ITreeItem elems = m_data[m_pos];     // Parameter object.

            if (elems != null)
            {
                IBaseParameter Data = (IBaseParameter)elems;
                // Only items that are in the database's current parameter table and marked invalid
                // are touched.
                bool CurrentParameter = elems.database.currentParameterTable.parameters.Values.Contains(elems);
                if (CurrentParameter)
                {
                    if (Data.invalidFlag)
                    {
                        if (((int)elems.parameterFlags & F_STATE_READ) != 0)      /* we only do this for reads */
                        {
                            // Applies only to read items whose integer value equals one of these
                            // three fixed markers.
                            if ((elems.intValue == 0xFF) || (elems.intValue == 0x10011) || (elems.intValue == 0xE1))
                            {
                                // The upper limit is tested first, so if both limit flags are set
                                // only the upper one is cleared before the default value is
                                // restored.
                                if (((int)elems.parameterFlags & F_STATE_UPPER_LIMIT) != 0)
                                {
                                    elems.parameterFlags &= (TParameterFlags)~F_STATE_UPPER_LIMIT;
                                    // The default is written through Value, the string form, not
                                    // through intValue.
                                    elems.Value = elems.defaultValue;
                                }
                                else if (((int)elems.parameterFlags & F_STATE_LOWER_LIMIT) != 0)
                                {
                                    elems.parameterFlags &= (TParameterFlags)~F_STATE_LOWER_LIMIT;
                                    elems.Value = elems.defaultValue;
                                }
                            }

                        }
                        else        // handle weird-case write parameters.
                        {
                            // Special case for the firmware version: when its upper limit flag
                            // is set, the flag is cleared and the maximum value is used.
                            if (elems.name == "Firmwareversion" || Data.id == 2)
                            {
                                if (((int)elems.parameterFlags & F_STATE_UPPER_LIMIT) != 0)
                                {
                                    elems.parameterFlags &= (TParameterFlags)~F_STATE_UPPER_LIMIT;
                                    elems.Value = elems.maxValue.ToString();
                                }
                            }
                        }
                    }
                }

            }
        }

    }



}
