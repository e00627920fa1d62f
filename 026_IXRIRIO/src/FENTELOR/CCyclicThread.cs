/*
 * Keeps a list of parameters refreshed from the device in an endless loop on a worker thread.
 * readParametersCyclic replaces the parameter list under m_listLock. While the module is not
 * online, it first reads the device's whole image and saves it to a file. It then builds one
 * CKTCommItem per parameter id from the XML database and groups each item's registers into HR or
 * coil blocks. threadMain runs passes under the same lock: it runs the pre-command action and
 * reads each item, then copies each value or a communication error into the matching parameters,
 * until the stop event is set.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using IXRIRIO.GalvaVio;
using System.Threading;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.FENTELOR
{
    class CCyclicThread : CCommThread
    {
        /// <summary>
        /// Static, so all instances share one lock; it guards the parameter list and item
        /// dictionary between the loop and readParametersCyclic.
        /// </summary>
        protected static object m_listLock = new object();
        /// <summary>
        /// Items keyed by parameter id, cleared and rebuilt on each readParametersCyclic call.
        /// </summary>
        Dictionary<string, CKTCommItem> m_EvteRiaItems;
        /// <summary>
        /// Items add their registers to these block lists, which are not cleared with the items, so
        /// blocks from earlier calls stay in them.
        /// </summary>
        public List<C55xxBlock> m_55xxHRBlocks;
        public List<C55xxBlock> m_55xxCoilsBlocks;
        /// <summary>
        /// Holds the caller's parameter objects; results are written into them in place.
        /// </summary>
        List<CReadWriteParameter> m_ParameterList;

        public CCyclicThread(CFENTELOR ktsppscm)
        {
            m_ktsppscm = ktsppscm;
            m_ParameterList = new List<CReadWriteParameter>();
            m_EvteRiaItems = new Dictionary<string, CKTCommItem>();
            m_55xxHRBlocks = new List<C55xxBlock>();
            m_55xxCoilsBlocks = new List<C55xxBlock>();
        }

        public override void threadMain()
        {
            // Thread-Loop
            int nResult = 0;
            // Reset here because the previous run ended with m_bStop true; without this a restart
            // would exit at once.
            m_bStop = false;
            foreach (KeyValuePair<string, CKTCommItem> pair in m_EvteRiaItems)
            {
                pair.Value.ResetTimeStamps();
            }
            Trace.WriteLine("CCyclicThread::threadMain count=" + m_EvteRiaItems.Count +
                " stop :" + m_bStop.ToString());
            while (!m_bStop)
            {
                // Held for a whole pass, so readParametersCyclic can only swap in a new list
                // between passes.
                lock (m_listLock)
                {
                    foreach (KeyValuePair<string, CKTCommItem> pair in m_EvteRiaItems)
                    {
                        Trace.WriteLine("CFENTELOR::CReadThread : Read Data loop current item : " + pair.Value.m_strID);
                        RWParameterErrorEnum parameterError;
                        string strPreActionError;
                        // Runs before every item read; a non-OK result marks the item bad and
                        // skips its read.
                        parameterError = m_ktsppscm.preCommandAction(out strPreActionError);
                        if (parameterError != RWParameterErrorEnum.OK)
                        {
                            // Fehlerbehandlung
                            CReadWriteParameter cParameter =
                                m_ParameterList.Find(c => c.id == pair.Value.m_strID);

                            pair.Value.m_bValueOK = false;
                            if (cParameter != null)
                            {
 
                                // Recorded here, but the update loop below sets errorEnum to
                                // ERROR_COMMUNICATION and clears errorText for every item whose
                                // m_bValueOK is false, this one included.
                                cParameter.errorEnum = parameterError;
                                cParameter.errorText = strPreActionError;
                                cParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        else
                        {
                            // Parameter lesen
                            // Lesen
                            Trace.WriteLine("CFENTELOR::readParametersCyclic : Read Data loop current item : " + pair.Value.m_strID);
                            nResult = pair.Value.ReadData(false);
                        }

                        // nResult changes only when a read runs, so after a failed pre-action it
                        // keeps the last read's result. A non-zero result ends the pass early;
                        // items not reached then report a communication error, because their flag
                        // was cleared on the previous pass.
                        if (nResult != 0)
                            break;

                    }

                    // Parameterliste aktualisieren
                    foreach (KeyValuePair<string, CKTCommItem> pair in m_EvteRiaItems)
                    {
                        // Parameterliste auswerten

                        foreach (CReadWriteParameter parameter in m_ParameterList)
                        {
                            // Every parameter with the item's id is updated, so duplicate ids in
                            // the list all get the same value.
                            if (parameter.id == pair.Value.m_strID)
                            {
                                if ( pair.Value.m_bValueOK == true )
                                {
                                    parameter.data = pair.Value.m_strValue;
                                    parameter.errorEnum = RWParameterErrorEnum.OK;
                                    parameter.errorText = null;
                                    parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                }
                                else // Lesefehler
                                {
                                    parameter.errorEnum = RWParameterErrorEnum.ERROR_COMMUNICATION;
                                    parameter.errorText = null;
                                    parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                }
                            }
                        }
                        // Cleared once reported, so an item that the next pass does not read
                        // is reported as a read error and not with its old value.
                        pair.Value.m_bValueOK = false;
                    }
                    // Polls the stop event without blocking; there is no wait between passes, and
                    // stop takes effect only after a full pass.
                    m_bStop = m_StopEvent.WaitOne(0);
                }
            }
        }
        /// <summary>
        /// Callers pass the new parameter objects; the loop picks them up on its next pass.
        /// </summary>
        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            lock (m_listLock)
            {
                // Items are rebuilt from scratch, so every id is looked up in the XML database
                // again.
                m_ParameterList.Clear();
                m_EvteRiaItems.Clear();
                m_ParameterList.AddRange(a_ParameterList);

                // prüfen ob evteria online ist
                ushort[] buffer = new ushort[4];
                int nResult = 0;
                // Reads four words starting at register 1 and ignores the result code; word 2 is
                // used below as the device version and word 3 as the hardware version.
                CKTCommPInvoke.EvteRiaPIReadHRBlock(1, 4, buffer);
          

                // Only a call made while not online reads and saves the full image; m_bOnlineMode
                // is then set true even if that read failed.
                if (m_ktsppscm.m_bOnlineMode == false)
                {
                    // altes Format ÜbertragungsAbbild mit 4000 HW-Register komplett lesen
                    bool bnew12 = (buffer[0] == 0x15ca) && (buffer[3] == 9 || buffer[3] == 1 || buffer[3] >= 10) && (buffer[2] >= 250);

                    // bnew12 picks the larger read: when true, 2625 words are read with first
                    // argument 50000, otherwise 2048 words with first argument 4000.
                    ushort nBufferSize = bnew12 == true ? (ushort)50000 : (ushort)4000;
                    ushort nNUMMAXOPERAND = bnew12 == true ? (ushort)2625 : (ushort)2048;
                    int nStart = 0;
                    // From version 185 the copy is capped at the image's Length, so a longer read
                    // cannot overrun m_aDatentraegerabbild.
                    if (buffer[2] >= 185)
                    {
                        // ist der aktuelle EvteRiaEmulator lässt sich das gesamte SCM-Abbild über den Speicher HR im Addressbezirk 50000-52621 lesen
                        // die hier verwendeten Parameter dienen dazu diesen Adressbezirk zu testen

                        ushort[] bufferTest = new ushort[nNUMMAXOPERAND];

                        nResult = CKTCommPInvoke.EvteRiaPIReadHRBlock(nBufferSize, nNUMMAXOPERAND, bufferTest);

                        Buffer.BlockCopy(bufferTest, 0, m_ktsppscm.m_aDatentraegerabbild, nStart * 2, Math.Min(m_ktsppscm.m_aDatentraegerabbild.Length, (int)nNUMMAXOPERAND * 2));
                    }
                    else
                    {
                        // Below version 154 only 2000 words are read; this copy is not capped, so
                        // the image must hold nNUMMAXOPERAND*2 bytes, e.g. 4000 bytes for 2000
                        // words.
                        if (buffer[2] < 154)
                            nNUMMAXOPERAND = 2000;

                        ushort[] bufferTest = new ushort[nNUMMAXOPERAND];
                        nResult += CKTCommPInvoke.EvteRiaPIReadHRBlock(nBufferSize, nNUMMAXOPERAND, bufferTest);
                        Buffer.BlockCopy(bufferTest, 0, m_ktsppscm.m_aDatentraegerabbild, 0, (int)nNUMMAXOPERAND * 2);
                    }
                    // The image is only saved when nResult is 0; in the first branch it holds that
                    // read's result, in the second the read result is added to 0.
                    if (nResult == 0)
                    {

                        // One extra leading byte: byte 0 is set to 2 and the image follows from
                        // byte 1.
                        byte[] aAbbildTmp = new byte[m_ktsppscm.m_aDatentraegerabbild.Length + 1];

                        aAbbildTmp[0] = (byte)2;

                        // Below version 121 the buffer first goes through TestAndPackAbbild; both
                        // branches then copy the image in from byte 1.
                        if (buffer[2] < 121)
                        {
                            // Abbild auf -256 bis -2 komprimieren
                            m_ktsppscm.TestAndPackAbbild(ref aAbbildTmp);
                            Buffer.BlockCopy(m_ktsppscm.m_aDatentraegerabbild, 0, aAbbildTmp, 1, m_ktsppscm.m_aDatentraegerabbild.Length);
                        }
                        else
                            Buffer.BlockCopy(m_ktsppscm.m_aDatentraegerabbild, 0, aAbbildTmp, 1, m_ktsppscm.m_aDatentraegerabbild.Length);

                        
                        // Compares the 16-bit value at byte 1579 with header word 2 and overwrites
                        // it if they differ; BlockCopy offsets are in bytes, so source offset 4 is
                        // buffer[2] (2 words × 2 bytes).
                        ushort nVmax = BitConverter.ToUInt16(aAbbildTmp, 1579);
                        if (nVmax != buffer[2])
                        {
                            Buffer.BlockCopy(buffer, 4, aAbbildTmp, 1579, 2);
                        }

                        // Saved under the local application data folder, which is created if
                        // missing; FileMode.Create replaces any earlier file.
                        string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\LandeBex\MibeTor\";
                        if (!Directory.Exists(strPath))
                        {
                            Directory.CreateDirectory(strPath);
                        }
                        strPath = Path.Combine(strPath, "Abbild.bin");
                        FileStream fs = new FileStream(strPath, FileMode.Create);
                        // BinaryFormatter writes the array's serialized form, not just the raw
                        // bytes. A serialization failure is only traced, and the stream is closed
                        // either way.
                        BinaryFormatter sericalize = new BinaryFormatter();
                        try
                        {
                            sericalize.Serialize(fs, aAbbildTmp);
                        }
                        catch (SerializationException e)
                        {
                            Trace.WriteLine("Failed to serialize. Reason: " + e.Message);                           
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                    m_ktsppscm.m_bOnlineMode = true;
                }

                foreach (CReadWriteParameter parameter in m_ParameterList)
                {
                    // Id "0" is marked OK at once with empty data and gets no item, so the loop
                    // never reads it.
                    if (parameter.id == "0")
                    {
                        // SSPS abgleichen
                        parameter.data = "";

                        parameter.errorEnum = RWParameterErrorEnum.OK;
                        parameter.errorText = null;
                        parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                        continue;
                    }
                    try
                    {
                        // The XML database's monitor is held while looking up and building the
                        // item; the finally releases it on every path, including the continue.
                        Monitor.Enter(m_ktsppscm.m_xmlDBase);
                        CKTCommItem item;
                        // An id already in the dictionary, e.g. a duplicate in the list, is not
                        // built a second time.
                        if (!m_EvteRiaItems.TryGetValue(parameter.id, out item))
                        {
                            // A non-numeric id makes int.Parse throw out of the method. An id
                            // without a database entry is skipped, and its parameter is never
                            // updated by the loop.
                            DB_ENTRY entry = new DB_ENTRY();
                            // hole Datensatz aus reinen XML-Dokument
                            if (!m_ktsppscm.m_xmlDBase.XMLGetItemData(int.Parse(parameter.id.Trim()), ref entry))
                                continue;



                            // Version and hardware version come from the header words read at the
                            // start.
                            item = new CKTCommItem(m_ktsppscm.m_xmlDBase.m_strTopic, m_ktsppscm.m_Logger,false);
                            item.m_version = buffer[2];
                            item.m_hwversion = buffer[3];
                            item.initialize(entry, parameter.id);
                            m_EvteRiaItems.Add(parameter.id, item);

                            item.m_version = buffer[2];// EvteRia-Version

                            item.m_hwversion = buffer[3];// EvteRia-HWVersion

                            // packe in HR- oder Coil -Blöcke
                            if (item.m_MDBtype == MDBTYPE.HR)
                                item.AddRegistersToBlocks(ref m_55xxHRBlocks);
                            else
                                item.AddRegistersToBlocks(ref m_55xxCoilsBlocks);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(m_ktsppscm.m_xmlDBase);
                    }
                    // Yields the rest of the time slice after each parameter.
                    Thread.Sleep(0);
                }

                // Traces the block ranges, which include blocks kept from earlier calls.
                foreach (C55xxBlock cb in m_55xxHRBlocks)
                {
                    Trace.WriteLine("HR Block start=" + cb.nStart + "  end=" + cb.nEnd);
                }
                foreach (C55xxBlock cb in m_55xxCoilsBlocks)
                {
                    Trace.WriteLine("Coil Block start=" + cb.nStart + "  end=" + cb.nEnd);
                }
            }
        }


    }
}
