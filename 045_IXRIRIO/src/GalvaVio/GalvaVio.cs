/*
 * Packs a memory image into a header-prefixed string and back, and wraps a list of tree items in a
 * cursor so that code written for the older flag-and-position interface can read and modify
 * parameters. AppDatenaustausch compresses the image, puts a 10-byte device header and an 8-byte
 * timestamp in front of it, and turns the result into a string; the reverse path drops those 18
 * bytes unread and decompresses the rest. CDataManager keeps its own list of items and one shared
 * position, m_pos. Extract methods read the current item and advance, and Add methods write it,
 * change its flags and advance. Peek, GetFlags, ModifyFlags and SanityCheck act on the current
 * item without moving. Flags pass between the old integer constants and TParameterFlags through
 * XlateOldFlags and XlateNewFlags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _55xx;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.GalvaVio
{
    /// <summary>
    /// Klasse zur Durchführung des Datenaustausches zwischen alter und neuer Applikation
    /// </summary>
    public class AppDatenaustausch
    {
        /// <summary>
        /// Five 16-bit values that GetCompressedStringForAbbild writes high byte first into bytes 0
        /// to 9; the reading side never parses them back.
        /// </summary>
        public class CompleteAbbildHeader
        {
            public UInt16 type;
            public UInt16 fwVersion;
            public UInt16 hwVersion;
            public UInt16 serialLo;
            public UInt16 serialHi;
        };
        /// <summary>
        /// Reverses GetCompressedStringForAbbild, but the header and timestamp are skipped without
        /// being checked against anything, so the returned image carries no device or time
        /// information.
        /// </summary>
        public static Byte[] GetAbbildFromCompressedString(string ValueOfCompleteAbbild)
        {
            Byte[] convAndCompAbbild = ByteArrayUtils.FromHexString(ValueOfCompleteAbbild);       // Speicherabbild konvertieren
            // The first 18 bytes are the 10-byte header plus the 8-byte timestamp; if the
            // converted input is shorter than 18 bytes, lengthSA is negative and the array
            // allocation below throws.
            int lengthSA = convAndCompAbbild.Length - 18;                                           // Länge des Speicherabbild-Arrays bestimmen
            Byte[] SpeicherAbbild = new Byte[lengthSA];
            Buffer.BlockCopy(convAndCompAbbild, 18, SpeicherAbbild, 0, lengthSA);                 // den Headerteil (HeaderData und TimeStampt) vom konvertierten Speicherabbild trennen

            SpeicherAbbild = ByteArrayUtils.Decompress(SpeicherAbbild);                             // Speicherabbild dekomprimieren

            return SpeicherAbbild;
        }

        /// <summary>
        /// Byte layout of the returned string: 0–9 hold the header fields, 10–17 hold the current
        /// local time in ticks, and 18 onward holds the compressed image.
        /// </summary>
        public static string GetCompressedStringForAbbild(Byte[] Abbild, CompleteAbbildHeader HeaderData)
        {
            Byte[] comprSpeicherAbbild = ByteArrayUtils.Compress(Abbild);                                       // Speicherabbild komprimiern

            Byte[] ABHeaderTimeStamp = new Byte[comprSpeicherAbbild.Length + 18];                               // für den Header ist das Array 18 Byte größer            
            // DateTime.Now is local time, so the stored ticks depend on the machine's clock and
            // time zone.
            long nTime = DateTime.Now.Ticks;

            // Standard-Header
            ABHeaderTimeStamp[1] = (byte)HeaderData.type;
            // Each 16-bit field goes high byte first: type 0x1234 gives byte 0 = 0x12 and byte 1 =
            // 0x34, and the same pattern fills bytes 2 to 9.
            ABHeaderTimeStamp[0] = (byte)(HeaderData.type >> 8);
            ABHeaderTimeStamp[3] = (byte)HeaderData.fwVersion;
            ABHeaderTimeStamp[2] = (byte)(HeaderData.fwVersion >> 8);
            ABHeaderTimeStamp[5] = (byte)HeaderData.hwVersion;
            ABHeaderTimeStamp[4] = (byte)(HeaderData.hwVersion >> 8);
            ABHeaderTimeStamp[7] = (byte)HeaderData.serialLo;
            ABHeaderTimeStamp[6] = (byte)(HeaderData.serialLo >> 8);
            ABHeaderTimeStamp[9] = (byte)HeaderData.serialHi;
            ABHeaderTimeStamp[8] = (byte)(HeaderData.serialHi >> 8);

            // Zeitstempel für das Vollabbild
            for (int i = 0; i < 8; ++i)
            {
                // The timestamp goes low byte first, the opposite order to the header fields: i =
                // 0 stores bits 0–7 at byte 10, and i = 7 stores bits 56–63 at byte 17.
                ABHeaderTimeStamp[10 + i] = (Byte)(nTime >> (8 * i));
            }

            // Speicherabbild an den Header hängen
            Buffer.BlockCopy(comprSpeicherAbbild, 0, ABHeaderTimeStamp, 18, comprSpeicherAbbild.Length);             

            string completeAB = ByteArrayUtils.ToHexString(ABHeaderTimeStamp);                                  // Speicherabbild mit Header konvertieren
            return completeAB;
        }
    }

    /// <summary>
    /// Klasse zur Umschreibung der Enumerator-Funktionalität zwischen alter und neuer Applikation
    /// </summary>
    public class CDataManager
    {
        #region FIELDS ================================================================================================================================

        /// <summary>
        /// Filled by the constructor with the caller's items; AddString and ModifyFlags change the
        /// item objects themselves, so those changes are also seen through the caller's list.
        /// </summary>
        public IList<ITreeItem> m_data = new List<ITreeItem>();
        /// <summary>
        /// Cursor into m_data that every read, write and flag method shares; MoveIterator sets it
        /// to -1 once it passes either end, and it stays -1 until InitIterator resets it.
        /// </summary>
        public int m_pos;

        public const int F_STATE_NO = (0);  //sonst werden 0-en nicht aufgelöst!
        /// <summary>
        /// Old-style flags use one bit each, from bit 0 to bit 16; only bits 0–8 and bit 14 have a
        /// counterpart in the two translation methods.
        /// </summary>
        public const int F_STATE_INVALID = (1 << 0);
        public const int F_STATE_MODIFIED = (1 << 1);
        public const int F_STATE_LOWER_LIMIT = (1 << 2);
        public const int F_STATE_VISIBLE = (1 << 3);
        public const int F_STATE_LOCKED = (1 << 4);
        public const int F_STATE_READ = (1 << 5);
        public const int F_STATE_WRITE = (1 << 6);
        public const int F_STATE_STATUS = (1 << 7);
        public const int F_STATE_EXECUTE = (1 << 8);
        public const int F_STATE_WARNING = (1 << 9);
        public const int F_STATE_INDIVIDUAL = (1 << 10);
        public const int F_STATE_POSTEDIT = (1 << 11);
        public const int F_STATE_VERSION = (1 << 12);
        public const int F_STATE_OPEN = (1 << 13);
        public const int F_STATE_UPPER_LIMIT = (1 << 14);
        public const int F_STATE_ONLINE = (1 << 15);
        public const int F_STATE_DEPENDENCY = (1 << 16);

        #endregion

        #region C_DATA_MANAGER ========================================================================================================================

        /// <summary>
        /// Items are added one by one in list order and the cursor starts at the first one; an
        /// empty list gives a manager on which every read throws.
        /// </summary>
        public CDataManager(IList<ITreeItem> a_data)
        {
            for (int i = 0; i < a_data.Count; i++)
            {
                m_data.Add(a_data[i]);
                string debug = string.Format("CDataManger.ExtractIntr count = {0} pos = {1}", a_data[i].Value, m_pos);
            }



                
            m_pos = 0;
        }

        #endregion

        #region GET_DATA ==============================================================================================================================

        /// <summary>
        /// Returns the item under the cursor and advances by one; with the cursor at -1 or past the
        /// last item, the index is out of range and the list throws.
        /// </summary>
        public ITreeItem GetItem()
        {
            ITreeItem p = m_data[m_pos++]; // return the item and move on
            return p;
        }

        #endregion

        #region FLAGS =================================================================================================================================

        /// <summary>
        /// Copies bits 0–8 and bit 14 into TParameterFlags at the same numeric positions, so 0x4009
        /// (invalid, visible, upper limit) becomes the value 0x4009; the warning, individual,
        /// postedit, version, open, online and dependency bits are dropped.
        /// </summary>
        public TParameterFlags XlateOldFlags(int nOldFlags)
        {
            TParameterFlags newFlags = (TParameterFlags)0;

            if ((nOldFlags & F_STATE_NO) != 0) newFlags |= (TParameterFlags)( 0);
            if ((nOldFlags & F_STATE_INVALID) != 0)
            {
                newFlags |= (TParameterFlags)( 1);
                
            }
            if ((nOldFlags & F_STATE_MODIFIED) != 0) newFlags |= (TParameterFlags)( 2);
            if ((nOldFlags & F_STATE_LOWER_LIMIT) != 0) newFlags |= (TParameterFlags)( 4);
            if ((nOldFlags & F_STATE_VISIBLE) != 0) newFlags |= (TParameterFlags)( 8);
            if ((nOldFlags & F_STATE_LOCKED) != 0) newFlags |= (TParameterFlags)( F_STATE_LOCKED);
            if ((nOldFlags & F_STATE_READ) != 0) newFlags |= (TParameterFlags)(F_STATE_READ);
            if ((nOldFlags & F_STATE_WRITE) != 0) newFlags |= (TParameterFlags)( F_STATE_WRITE);
            if ((nOldFlags & F_STATE_STATUS) != 0) newFlags |= (TParameterFlags)( F_STATE_STATUS);
            if ((nOldFlags & F_STATE_EXECUTE) != 0) newFlags |= (TParameterFlags)( F_STATE_EXECUTE);
            if ((nOldFlags & F_STATE_UPPER_LIMIT) != 0) newFlags |= (TParameterFlags)( F_STATE_UPPER_LIMIT);
            return newFlags;
        }

        /// <summary>
        /// Reverses XlateOldFlags over the same ten bits, so an old value sent through both keeps
        /// only those bits: 0x0208 (visible plus warning) comes back as 0x0008.
        /// </summary>
        public int XlateNewFlags(TParameterFlags nNewFlags)
        {
            int oldFlags = 0;

            if ((nNewFlags & (TParameterFlags)0) != 0) oldFlags |= (int)F_STATE_NO;
            if ((nNewFlags & (TParameterFlags)(1)) != 0) oldFlags |= (int)F_STATE_INVALID;
            if ((nNewFlags & (TParameterFlags)(2)) != 0) oldFlags |= (int)F_STATE_MODIFIED;
            if ((nNewFlags & (TParameterFlags)(4)) != 0) oldFlags |= (int)F_STATE_LOWER_LIMIT;
            if ((nNewFlags & (TParameterFlags)(8)) != 0) oldFlags |= (int)F_STATE_VISIBLE;
            if ((nNewFlags & (TParameterFlags)(F_STATE_LOCKED)) != 0) oldFlags |= (int)F_STATE_LOCKED;
            if ((nNewFlags & (TParameterFlags)(F_STATE_READ)) != 0) oldFlags |= (int)F_STATE_READ;
            if ((nNewFlags & (TParameterFlags)(F_STATE_WRITE)) != 0) oldFlags |= (int)F_STATE_WRITE;
            if ((nNewFlags & (TParameterFlags)(F_STATE_STATUS)) != 0) oldFlags |= (int)F_STATE_STATUS;
            if ((nNewFlags & (TParameterFlags)(F_STATE_EXECUTE)) != 0) oldFlags |= (int)F_STATE_EXECUTE;
            if ((nNewFlags & (TParameterFlags)(F_STATE_UPPER_LIMIT)) != 0) oldFlags |= (int)F_STATE_UPPER_LIMIT;
            return oldFlags;
        }

        #endregion

        #region ITERATOR ==============================================================================================================================

        /// <summary>
        /// Puts the cursor back on the first item; apart from writing m_pos directly, this is the
        /// only way out of the -1 state.
        /// </summary>
        public void InitIterator()
        {
            m_pos = 0;
        }

        /// <summary>
        /// Moves the cursor nCount steps, forward for positive and backward for negative, and stops
        /// at -1 as soon as it passes either end; zero does nothing. With three items and the
        /// cursor at 1, MoveIterator(5) steps to 2, then to 3, which becomes -1, and the loop ends
        /// there.
        /// </summary>
        public void MoveIterator(int nCount = 1)
        {
            int i = 0;

            if (nCount > 0)
            {
                while (m_pos != -1 && i++ < nCount)
                {
                    m_pos++;

                    if (m_pos >= m_data.Count) m_pos = -1;
                }
            }
            else if (nCount < 0)
            {
                // i counts down from 0, so the body runs up to -nCount times: from position 1,
                // MoveIterator(-2) goes to 0 and then to -1.
                while (m_pos != -1 && i-- > nCount)
                {
                    m_pos--;

                    if (m_pos < 0) m_pos = -1;
                }
            }
        }

        #endregion

        #region ADD_DATA ==============================================================================================================================

        /// <summary>
        /// Reads the current item's Value and advances; ExtractInt and ExtractFloat do the same
        /// with intValue and doubleValue, so a sequence of Extract calls consumes the items in list
        /// order.
        /// </summary>
        public string ExtractString()
        {
            ITreeItem pos = m_data[m_pos++];
            return pos.Value;
        }

        public int ExtractInt()
        {
            string debug = string.Format("CDataManger.ExtractIntr count = {0} pos = {1}", m_data.Count, m_pos);
            ITreeItem pos = m_data[m_pos++];
            return pos.intValue;
        }
        /// <summary>
        /// Reads like ExtractInt but leaves the cursor in place, so the next Extract returns the
        /// same item.
        /// </summary>
        public int PeekInt()
        {
            ITreeItem pos = m_data[m_pos];
            return pos.intValue;
        }

        public double ExtractFloat()
        {
            ITreeItem pos = m_data[m_pos++];
            return pos.doubleValue;
        }

        // methods for changing a parameter  in the CDataManger
        public void AddString(int nData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            // The new value is written only if it differs, but the flags change either way; by
            // default F_STATE_MODIFIED is added and nothing is removed.
            ITreeItem pos = m_data[m_pos];

            if (pos.intValue != nData)
                pos.intValue = nData;

            // ModifyFlags works on m_data[m_pos], so it has to run before the increment below, or
            // it would change the next item's flags.
            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }


        public void AddString(double fData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            ITreeItem pos = m_data[m_pos];

            // The comparison is exact, so a value that differs only in its last bit is still
            // written.
            if (pos.doubleValue != fData)
                pos.doubleValue = fData;

            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }


        public void AddString(string strData, int nAddFlags = F_STATE_MODIFIED, int nRemFlags = F_STATE_NO)
        {
            ITreeItem pos = m_data[m_pos];

            // String.Compare is culture-sensitive and ranks null below any string, so replacing a
            // null Value with text counts as a change.
            if (String.Compare(pos.Value, strData) != 0)
                pos.Value = strData;

            ModifyFlags(nRemFlags, nAddFlags);
            m_pos++;
        }

        #endregion

        #region HELPER ================================================================================================================================

        /// <summary>
        /// Translates the item's flags to the old bits, masks them with nFlags and advances; bits
        /// outside the ten translated ones are always 0 in the result.
        /// </summary>
        public int ExtractFlags(int nFlags)
        {
            ITreeItem pos = m_data[m_pos++];
            return XlateNewFlags(pos.parameterFlags) & nFlags;
        }

        /// <summary>
        /// Uses the same translation as ExtractFlags, but without masking and without moving the
        /// cursor.
        /// </summary>
        public int GetFlags()
        {
            ITreeItem pos = m_data[m_pos];
            return XlateNewFlags(pos.parameterFlags);
        }

        /// <summary>
        /// Clears removeFlags and then sets addFlags on the current item without moving the cursor,
        /// so a bit present in both ends up set.
        /// </summary>
        public void ModifyFlags(int removeFlags, int addFlags)
        {
            ITreeItem pos = m_data[m_pos];

            try
            {
                if (pos != null)
                {
                    // Items found among the directory table's values get their directory flags
                    // changed, and all other items get their parameter flags changed; if
                    // pos.database or its tables are null, the exception is caught below and
                    // nothing changes.
                    bool isCompiledParameter = pos.database.directoryTable.directories.Values.Contains(pos);
                    if (!isCompiledParameter)
                    {
                        bool wasVisible = (pos.parameterFlags & TParameterFlags.Visible) != 0;
                        string test = pos.ToString();
                        test.Trim();
                        if (String.Compare(test, "IXRIRIO.CompiledDatabase.C_PARAMETER+CParameter831") == 0)
                        {
                        }
                        pos.parameterFlags &= ~XlateOldFlags(removeFlags);
                        pos.parameterFlags |= XlateOldFlags(addFlags);
                        bool isVisible = (pos.parameterFlags & TParameterFlags.Visible) != 0;
                        if (String.Compare(test, "IXRIRIO.CompiledDatabase.C_PARAMETER+CParameter831") == 0)
                        {
                        }
                        var newFlags = pos.parameterFlags;
                        // wird immer versteckt beschrieben, da Trovis die Visible Flag noch braucht, auch wenn sie in CoDeSys versteckt sind
                        if (((addFlags & F_STATE_VISIBLE) != 0) && ((newFlags & TParameterFlags.Visible) == 0))
                            pos.parameterFlags |= TParameterFlags.Visible;
                    }
                    else
                    {
                        // The TParameterFlags value from the translation is reused bit for bit as
                        // a TDirectoryFlags number, so the old visible bit 8 lands on whichever
                        // directory flag has the value 8.
                        pos.directoryFlags &= (TDirectoryFlags)~XlateOldFlags(removeFlags);
                        pos.directoryFlags |= (TDirectoryFlags)XlateOldFlags(addFlags);
                        var newFlags = pos.treeItemFlags;
                        // In this branch the visible request is enforced on treeItemFlags rather
                        // than on directoryFlags.
                        if (((addFlags & F_STATE_VISIBLE) != 0) && ((newFlags & TTreeItemFlags.Visible) == 0))
                            pos.treeItemFlags |= TTreeItemFlags.Visible;
                    }
                }
            }
            catch (Exception e)
            { }
        }

        #endregion

        #region ENABLE ================================================================================================================================

        /// <summary>
        /// Sets or clears F_STATE_LOCKED on the current item and then runs SanityCheck on that same
        /// item; the cursor doesn't move, so a following Extract reads this item.
        /// </summary>
        public void EnableLock(bool bLock)
        {
            if (bLock)  ModifyFlags(F_STATE_NO, F_STATE_LOCKED);
            else        ModifyFlags(F_STATE_LOCKED, F_STATE_NO);

            SanityCheck();
        }

        public void EnableVisible(bool bVisible)
        {
            if (bVisible)   ModifyFlags(F_STATE_NO, F_STATE_VISIBLE);
            else            ModifyFlags(F_STATE_VISIBLE, F_STATE_NO);

            SanityCheck();
        }

        /// <summary>
        /// Unlike EnableLock and EnableVisible, this method does not run SanityCheck afterwards.
        /// </summary>
        public void EnableFlags(bool bSet, int nFlags)
        {
            if (bSet)   ModifyFlags(F_STATE_NO, nFlags);
            else        ModifyFlags(nFlags, F_STATE_NO);
        }

        /// <summary>
        /// LINQ Count() on an IList returns the total number of items, not the number left after
        /// the cursor.
        /// </summary>
        public int GetCount()
        {
            return m_data.Count();
        }

        #endregion

        #region HELPER ================================================================================================================================

        // Invalid Flags check
        public void SanityCheck()
        {
            // check for invalid parameters determined by FLIP::renvotix_dllxx and set FS_INVALID flag and default value, otherwise I can not modify them 
            ITreeItem pos = m_data[m_pos];

            // Only items found among the current parameter table's values are checked, and only
            // when their invalidFlag is set; the cursor is not moved.
            if (pos != null)
            {
                bool isCompiledParameter = pos.database.currentParameterTable.parameters.Values.Contains(pos);
                if (isCompiledParameter)
                {
                    // The cast expects every item of the parameter table to implement
                    // IBaseParameter; otherwise pPar is null and reading invalidFlag throws, and
                    // nothing in this method catches that.
                    IBaseParameter pPar = (pos as IBaseParameter);
                    if (pPar.invalidFlag == true)
                    {
                        // For a readable invalid parameter holding one of the listed codes, one
                        // limit bit is cleared and Value is reset to defaultValue: UpperLimit if
                        // it is set, otherwise LowerLimit, and never both in one call.
                        if ((pos.parameterFlags & TParameterFlags.Readable) != 0)
                        {
                            if (pPar.intValue == 255 || pPar.intValue == 65553 || pPar.intValue == 225) // one or the others renvotix return these values for not readable parameters
                            {
                                if ((pos.parameterFlags & TParameterFlags.UpperLimit) != 0) // limit is reverse
                                {
                                    pos.parameterFlags &= ~TParameterFlags.UpperLimit;
                                    pos.Value = pos.defaultValue;
                                }
                                else if ((pos.parameterFlags & TParameterFlags.LowerLimit) != 0) // limit is reverse
                                {
                                    pos.parameterFlags &= ~TParameterFlags.LowerLimit;
                                    pos.Value = pos.defaultValue;
                                }
                            }
                        }
                        else  if (pPar.name == "Firmwareversion" || pPar.id == 2)
                        {
                            // Reached only when the parameter is not readable and is named
                            // Firmwareversion or has id 2; with UpperLimit set, that bit is
                            // cleared and the value becomes maxValue as text.
                            if ((pos.parameterFlags & TParameterFlags.UpperLimit) != 0)
                            {
                                pos.parameterFlags &= ~TParameterFlags.UpperLimit;
                                pos.Value = pPar.Value = pPar.maxValue.ToString();
                            }
                        }


                    }

                }
            }
        }
        #endregion
    }
}
