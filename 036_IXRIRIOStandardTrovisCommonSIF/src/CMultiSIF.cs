/*
 * Combines several child SIF data cores into one and forwards each operation to every child in
 * list order. CMultiSIFComponentsInfo parses one child's assembly and type names, and CMultiSIF
 * stores in it the child's core, short name and read and write item counts. onCreateDataCore must
 * run first, because it builds the child list that the other members iterate. Parameter lists are
 * split into length-prefixed blocks by getNextParams, streams into length-prefixed byte blocks,
 * and child progress is shifted by the cached counts of the children already handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    public class CMultiSIFComponentsInfo
    {
        public string sifAssemblyName { get; private set; }
        public CBaseSIFDataCore sifDataCore { get; internal set; }
        /// <summary>
        /// Holds the value last stored by CMultiSIF.getReadItemCount; onRead adds it to the
        /// progress offset of the children that follow.
        /// </summary>
        public int sifDataCoreReadItemCount { get; internal set; }
        public string sifDataCoreTypeName { get; private set; }
        /// <summary>
        /// Like the read count, but it is stored only by getWriteItemCount and used by onWrite; it
        /// stays 0 until that method runs.
        /// </summary>
        public int sifDataCoreWriteItemCount { get; internal set; }
        public string sifGuiTypeName { get; private set; }
        public string sifShortName { get; internal set; }

        private CMultiSIFComponentsInfo()
        {
        }

        /// <summary>
        /// Expects "assembly, dataCoreType; guiType", so "Lib.dll, CCore; CGui" gives "Lib.dll",
        /// "CCore" and "CGui", each trimmed. A string without a comma or without a semicolon throws
        /// IndexOutOfRangeException, and text after a second comma or semicolon is ignored.
        /// </summary>
        public static CMultiSIFComponentsInfo parse(string a_assemblyAndClassNamesString)
        {
            string[] assemblyNameAndSifClasses = a_assemblyAndClassNamesString.Split(',');
            string assemblyName = assemblyNameAndSifClasses[0].Trim();
            string[] dataCoreTypeNameAndGUITypeName = assemblyNameAndSifClasses[1].Split(';');
            string dataCoreTypeName = dataCoreTypeNameAndGUITypeName[0].Trim();
            string guiTypeName = dataCoreTypeNameAndGUITypeName[1].Trim();
            return new CMultiSIFComponentsInfo() { sifAssemblyName = assemblyName, sifDataCoreTypeName = dataCoreTypeName, sifGuiTypeName = guiTypeName };
        }
    }

    public class CMultiSIF : CBaseSIFDataCore
    {
        List<CMultiSIFComponentsInfo> m_sifComponentsInformation;

        public IEnumerable<CMultiSIFComponentsInfo> sifComponentsInformation { get { return m_sifComponentsInformation; } }

        public override void Dispose()
        {
            base.Dispose();

            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.Dispose();
            }
        }

        public override void exportToDataSet(CTurboDataSet a_dataSet)
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.exportToDataSet(a_dataSet);
            }
        }

        /// <summary>
        /// Refreshes every child's cached count before summing. With children reporting 4 and 6,
        /// the result is 10, and in onRead the second child's progress starts at 4.
        /// </summary>
        public override int getReadItemCount()
        {
            foreach (CMultiSIFComponentsInfo a_sifComponentInfo in m_sifComponentsInformation)
            {
                a_sifComponentInfo.sifDataCoreReadItemCount = a_sifComponentInfo.sifDataCore.getReadItemCount();
            }
            int nCount = m_sifComponentsInformation.Sum(a_sifComponentInfo => a_sifComponentInfo.sifDataCoreReadItemCount);

            return nCount;
        }

        /// <summary>
        /// Works like getReadItemCount and is where the write counts used by onWrite are stored.
        /// </summary>
        public override int getWriteItemCount()
        {
            foreach (CMultiSIFComponentsInfo a_sifComponentInfo in m_sifComponentsInformation)
            {
                a_sifComponentInfo.sifDataCoreWriteItemCount = a_sifComponentInfo.sifDataCore.getWriteItemCount();
            }
            int nCount = m_sifComponentsInformation.Sum(a_sifComponentInfo => a_sifComponentInfo.sifDataCoreWriteItemCount);

            return nCount;
        }

        public override bool isModified
        {
            get
            {
                // True when any child's checkModified returns true; an empty child list gives
                // false.
                return m_sifComponentsInformation.Any(a_sifComponentInfo => a_sifComponentInfo.sifDataCore.checkModified());
            }
            // Only clearing is forwarded: false calls clearModified on every child, true does
            // nothing, and before onCreateDataCore has built the list nothing happens.
            protected set
            {
                if ((!value) && (m_sifComponentsInformation != null))
                {
                    foreach (CMultiSIFComponentsInfo sifInfo in m_sifComponentsInformation)
                    {
                        sifInfo.sifDataCore.clearModified();
                    }
                }
            }
        }

        /// <summary>
        /// Parameters are a child count N, then N type strings, then for each child its short name
        /// and a length-prefixed block for its create. For example, [2, typeA, typeB, nameA, 1, p,
        /// nameB, 0] gives the first child the single parameter p and the second child none.
        /// </summary>
        protected override void onCreateDataCore(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nParameter = 0;
            int nSifDataCoreCount = a_params[nParameter].intValue;
            nParameter++;
            m_sifComponentsInformation = new List<CMultiSIFComponentsInfo>(nSifDataCoreCount);
            for (int nSifDataCoreIndex = 0; nSifDataCoreIndex < nSifDataCoreCount; nSifDataCoreIndex++)
            {
                string strTypeInformation = a_params[nParameter].Value;
                nParameter++;
                CMultiSIFComponentsInfo multiSifInfo = CMultiSIFComponentsInfo.parse(strTypeInformation);
                CBaseSIFDataCore sifDataCore = createDataCoreObject(multiSifInfo);
                multiSifInfo.sifDataCore = sifDataCore;
                m_sifComponentsInformation.Add(multiSifInfo);
            }
            // All children are instantiated before any is created, so every type string must come
            // before the first short name.
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifShortName = a_params[nParameter].Value;
                nParameter++;
                multiSifInfo.sifDataCore.create(getNextParams(a_params, ref nParameter), a_applicationInfo);
                multiSifInfo.sifDataCore.setLanguage(language);
                // Child update events are re-raised as this object's own, and any child property
                // change is reported as a change of isModified.
                multiSifInfo.sifDataCore.WM_UpdateEvent += (a_eventArgs, a_sender) => { WM_UpdateEvent?.Invoke(a_eventArgs, a_sender); };
                multiSifInfo.sifDataCore.PropertyChanged += (sender, e) => { raisePropertyChangedEvent(nameof(isModified)); };
            }
            // The call fills every child's cached read count, so the first onRead gets correct
            // progress offsets.
            int nReadItemCount = getReadItemCount();
        }

        protected override void onLanguageChanged(string a_language)
        {
            // Before onCreateDataCore has run, there are no children to update.
            if (m_sifComponentsInformation == null) return;

            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.setLanguage(a_language);
            }
        }

        protected override TParameterErrorInfo onRead(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            int nParameter = 0;
            int nProgressOffset = 0;
            int nSifIndex = 0;
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                // Each child gets the next length-prefixed block, with no short name in front. Its
                // progress is shifted by earlier children's counts: with cached counts 10 and 5,
                // the second child's report of 3 reaches a_ProgressDelegate as 13.
                TParameterErrorInfo errorInfo = multiSifInfo.sifDataCore.read(getNextParams(a_params, ref nParameter), 
                    a_applicationInfo, 
                    (a_count, a_errorInfo, a_sifActionName) => { a_ProgressDelegate(nProgressOffset + a_count, a_errorInfo, a_sifActionName); } );
                // The first child error stops the loop and is returned, so later children are not
                // read.
                if (!errorInfo.hasError)
                    nProgressOffset += multiSifInfo.sifDataCoreReadItemCount;
                else
                    return errorInfo;

                nSifIndex++;
            }
            return TParameterErrorInfo.NO_ERROR;
        }

        protected override void onSetCommunication(IClientConnection a_clientConnection)
        {
            base.onSetCommunication(a_clientConnection);
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.setCommunication(a_clientConnection);
            }
        }

        protected override TParameterErrorInfo onWrite(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate)
        {
            int nParameter = 0;
            int nProgressOffset = 0;
            int nSifIndex = 0;
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                // Mirrors onRead with the cached write counts; the first child error is returned
                // and the remaining children are skipped.
                TParameterErrorInfo errorInfo = multiSifInfo.sifDataCore.write(getNextParams(a_params, ref nParameter),
                    a_applicationInfo,
                    (a_count, a_errorInfo, a_sifActionName) => { a_ProgressDelegate(nProgressOffset + a_count, a_errorInfo, a_sifActionName); });
                if (!errorInfo.hasError)
                    nProgressOffset += multiSifInfo.sifDataCoreWriteItemCount;
                else
                    return errorInfo;

                nSifIndex++;
            }
            return TParameterErrorInfo.NO_ERROR;
        }

        public override void readFromFile(CTroFile a_file)
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.readFromFile(a_file);
            }
        }

        public override void reinitialize()
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.reinitialize();
            }
        }

        /// <summary>
        /// Each child takes its short name, which replaces the stored one, and then its
        /// length-prefixed block, as in onCreateDataCore after the type strings.
        /// </summary>
        protected override void onUpdateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nParameter = 0;
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifShortName = a_params[nParameter].Value;
                nParameter++;
                multiSifInfo.sifDataCore.updateFromSIF(getNextParams(a_params, ref nParameter), a_applicationInfo);
            }
        }

        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            int nParameter = 0;
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifShortName = a_params[nParameter].Value;
                nParameter++;
                IList<ITreeItem> subParams = getNextParams(a_params, ref nParameter);
                multiSifInfo.sifDataCore.updateToSIF(subParams, a_applicationInfo);
            }
        }

        public override void writeToFile(CTroFile a_file)
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.writeToFile(a_file);
            }
        }

        /// <summary>
        /// No export interfaces are offered, and getExportInterface throws NotSupportedException
        /// for every T.
        /// </summary>
        public override IEnumerable<Type> exportInterfaces { get { return new Type[] { }; } }

        public override T getExportInterface<T>()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the layout writeToStream produces: for each child in list order, a 4-byte
        /// BitConverter length and then that many bytes. The child reads them from its own
        /// MemoryStream, limited to its block.
        /// </summary>
        public override void readFromStream(Stream a_parentStream)
        {
            // An empty stream leaves every child unchanged.
            if (a_parentStream.Length <= 0)
            { 
                return; 
            }
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                byte[] dataSizeBytes = new byte[4];
                a_parentStream.Read(dataSizeBytes, 0, 4);
                int length = BitConverter.ToInt32(dataSizeBytes, 0);

                byte[] sifDataBytes = new byte[length];
                a_parentStream.Read(sifDataBytes, 0, sifDataBytes.Length);
                
                using (var desrializedStream = new MemoryStream(sifDataBytes))
                {
                    multiSifInfo.sifDataCore.readFromStream(desrializedStream);
                }
            }
        }

        public override bool requiresParentDirectoryDataForReading
        {
            get
            {
                bool needsParentDirectoryDataForReading = false;
                foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
                {
                    // Every child is asked, because |= does not short-circuit; any true makes the
                    // result true.
                    needsParentDirectoryDataForReading |= multiSifInfo.sifDataCore.requiresParentDirectoryDataForReading;
                }
                return needsParentDirectoryDataForReading;
            }
        }

        public override void verifyOnlineMode()
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                multiSifInfo.sifDataCore.setOperatingMode(isOnlineModeActive);
            }
        }

        public override void writeToStream(Stream a_parentStream)
        {
            foreach (CMultiSIFComponentsInfo multiSifInfo in m_sifComponentsInformation)
            {
                // Each child writes to its own MemoryStream, so its size is known before the
                // length prefix is written; a child producing 20 bytes adds 24 to a_parentStream.
                using (var memoryStream = new MemoryStream())
                {
                    multiSifInfo.sifDataCore.writeToStream(memoryStream);

                    byte[] sifDataBytes = memoryStream.ToArray();
                    byte[] lengthBytes = BitConverter.GetBytes(sifDataBytes.Length);
                    a_parentStream.Write(lengthBytes, 0, lengthBytes.Length);
                    a_parentStream.Write(sifDataBytes, 0, sifDataBytes.Length);
                }
            }
        }

        /// <summary>
        /// Looks children up by "assembly:type". Three TrovisCommonSIF.dll types are built
        /// directly, among them CMultiSIF itself, so groups can be nested. Any other key goes to
        /// onCreateDataCoreObject, and a null result throws an Exception naming the type and
        /// assembly.
        /// </summary>
        private CBaseSIFDataCore createDataCoreObject(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            CBaseSIFDataCore o;
            string typeName = a_multiSifComponentsInfo.sifAssemblyName + ":" + a_multiSifComponentsInfo.sifDataCoreTypeName;
            switch (typeName)
            {
                case "TrovisCommonSIF.dll:CLineXYSelfReadSIF":
                    return new CLineXYSelfReadSIF();
                case "TrovisCommonSIF.dll:CMultiGraphicDiagramSif":
                    return new CMultiGraphicDiagramSif();
                case "TrovisCommonSIF.dll:CMultiSIF":
                    return new CMultiSIF();
                default:
                    o = onCreateDataCoreObject(a_multiSifComponentsInfo);
                    if (o == null)
                        throw new Exception("Das SIF " + a_multiSifComponentsInfo.sifDataCoreTypeName + " in " + a_multiSifComponentsInfo.sifAssemblyName + " konnte nicht gefunden werden.");
                    break;
            }
            return o;
        }

        /// <summary>
        /// Reads a block length at a_nOffset, copies that many following items and leaves a_nOffset
        /// just past them. With offset 3 and item 3 holding 2, items 4 and 5 are returned and the
        /// offset becomes 6. An empty a_params yields an empty block and leaves the offset
        /// unchanged.
        /// </summary>
        private IList<ITreeItem> getNextParams(IList<ITreeItem> a_params, ref int a_nOffset)
        {
            if (a_params.Count == 0)
                return new List<ITreeItem>();

            int nParamLength = a_params[a_nOffset].intValue; a_nOffset++;
            List<ITreeItem> subparams = new List<ITreeItem>(nParamLength);
            for (int nParam = 0; nParam < nParamLength; nParam++)
            {
                subparams.Add(a_params[a_nOffset]);
                a_nOffset++;
            }
            return subparams;
        }

        /// <summary>
        /// Subclasses override this to supply types outside the built-in switch; null makes
        /// createDataCoreObject throw.
        /// </summary>
        protected virtual CBaseSIFDataCore onCreateDataCoreObject(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            return null;
        }
    }
}
