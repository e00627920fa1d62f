/*
 * Reads a fixed list of tree-node parameters and turns their combined bytes into a pixel image.
 * The constructor resolves the converter type by name, looks up every node id in the current tree
 * table, and creates the converter. Both read methods read all nodes and then call
 * makeDisplayBytes. That call rebuilds DisplayBytesRaw, DisplayPixelsAndBytes and DisplayPixel and
 * raises OnDisplayRefresh, so these properties hold the last read until the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

using IXRIRIO.Common;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display
{
    public class CProcessDisplay
    {
        private ITestEnvironmentProvider m_TestEnvironmentProvider;

        private IBaseTreeNode[] m_DisplayBufferTreeNodes;

        private byte[] m_DisplayBytesRaw = Array.Empty<byte>();
        private byte[] m_DisplayPixel = Array.Empty<byte>();

        private IParameterValuesToPixels m_ParameterValuesToPixels;

        /// <summary>
        /// Raised after every read, on the thread that runs makeDisplayBytes.
        /// </summary>
        public EventHandler<(byte[] Pixels, byte[] RawBytes)>? OnDisplayRefresh;

        public byte[] DisplayBytesRaw { get => m_DisplayBytesRaw; set => m_DisplayBytesRaw = value; }
        public byte[] DisplayPixel { get => m_DisplayPixel; set => m_DisplayPixel = value; }

        public RDisplayPixelsAndBytes DisplayPixelsAndBytes { get; private set; }

        public IParameterValuesToPixels ParameterValuesToPixels { get => m_ParameterValuesToPixels; }

        public static Type GetDisplayToBitmapType(string a_DisplayToBitmapTypeName)
        {
            // The name is joined to the Types namespace and looked up only in the executing
            // assembly. For example, "CParameterValuesToPixelsTrovis" resolves to that class in
            // Types. An unknown name gives null, and the method throws DllNotFoundException.
            string displayTypeFullName = "IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types." + a_DisplayToBitmapTypeName;

            var resultType = Type.GetType(System.Reflection.Assembly.CreateQualifiedName(System.Reflection.Assembly.GetExecutingAssembly().FullName, displayTypeFullName));
            if(resultType == null)
            {
                throw new DllNotFoundException("Display Class " + a_DisplayToBitmapTypeName + " not found in loaded assemblies");
            }

            return resultType;
        }

        public CProcessDisplay(ITestEnvironmentProvider a_TestEnvironmentProvider, IEnumerable<int> a_DisplayBufferTreeNodeIds, string a_DisplayToBitmapTypeName)
        {
            Type type = GetDisplayToBitmapType(a_DisplayToBitmapTypeName);

            // The array keeps the order of the ids, and that order later decides the order of the
            // raw display bytes. A duplicate id adds the same node twice.
            m_DisplayBufferTreeNodes = new IBaseTreeNode[a_DisplayBufferTreeNodeIds.Count()];

            m_TestEnvironmentProvider = a_TestEnvironmentProvider;

            int i = 0;
            foreach (int a_DisplayBufferTreeNodeId in a_DisplayBufferTreeNodeIds)
            {
                // An id missing from nodeDictionary throws KeyNotFoundException, so no instance is
                // built.
                var item = m_TestEnvironmentProvider.Database.currentTreeTable.nodeDictionary.GetValueOrDefault(a_DisplayBufferTreeNodeId);
                if (item != null)
                {
                    m_DisplayBufferTreeNodes[i] = item;
                }
                else
                {
                    throw new KeyNotFoundException($"The tree node with id {a_DisplayBufferTreeNodeId} was not found in the database");
                }
                i++;
            }

            // The created object must implement IParameterValuesToPixels. Otherwise construction
            // fails with TypeInitializationException.
            if(System.Activator.CreateInstance(type) is IParameterValuesToPixels parameterValuesToPixels)
            {
                m_ParameterValuesToPixels = parameterValuesToPixels;
            }
            else
            {
                throw new TypeInitializationException(type.ToString(), new ArgumentException($"{type} could not be created"));
            }
        }

        public RDisplayPixelsAndBytes MakeBytesToPixels(byte[] a_DisplayBytes, DateTime a_TakenOn)
        {
            return m_ParameterValuesToPixels.BytesToPixels(a_DisplayBytes, a_TakenOn);
        }

        public async Task<CAsyncCommunicationResult> ReadDisplayData()
        {
            CAsyncCommunicationResult communicationResult = new();
            // The blocking read runs on a thread-pool thread, and its result is stored in the
            // captured variable before the await completes.
            await Task.Run(() =>
            {
                communicationResult = new CCommunicationHelper(m_TestEnvironmentProvider, false).ReadParameters(m_DisplayBufferTreeNodes, null, 20000, true, null, false);
                return;
            });

            // Conversion runs whatever communicationResult holds, using the values the nodes have
            // at this point.
            makeDisplayBytes();

            return communicationResult;
        }

        public CAsyncCommunicationResult ReadDisplayDataSync()
        {
            var communicationResult =  new CCommunicationHelper(m_TestEnvironmentProvider, false).ReadParameters(m_DisplayBufferTreeNodes, null, 20000, true, null, false);

            makeDisplayBytes();

            return communicationResult;
        }

        public bool NodesAreReadable()
        {
            // Returns true for an empty node list, because All is true on an empty sequence.
            return m_DisplayBufferTreeNodes.All(node => node.isItemVisible && node.isItemReadable);
        }

        private void makeDisplayBytes()
        {
            // Each node's parameter Value is passed through CHexEncoding.getBytes, and the results
            // are joined in node order into one new array.
            DisplayBytesRaw = [.. m_DisplayBufferTreeNodes.SelectMany(node => CHexEncoding.getBytes(((IXRIRIO.CoreObjects.ITreeItem)node.treeItemParameter).Value))];
            // The timestamp is taken at conversion time, after the read has finished.
            DisplayPixelsAndBytes = m_ParameterValuesToPixels.BytesToPixels(DisplayBytesRaw, DateTime.Now);
            DisplayPixel = DisplayPixelsAndBytes.Pixels;

            // Handlers receive the same array instances that the properties hold, not copies.
            OnDisplayRefresh?.Invoke(this, (m_DisplayPixel, DisplayBytesRaw));
        }
    }
}
