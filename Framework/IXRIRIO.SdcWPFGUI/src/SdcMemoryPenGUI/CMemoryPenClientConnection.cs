using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SdcWPFGUI.SdcMemoryPenGUI
{
    /// <summary>
    /// Connection to the memory pen. An item is a command of the pen's EEPROMs (see
    /// CMemoryPenItem: the header "s0;2" ... "s13;1", the logging header "l0;10" ..., a logging
    /// block "l40;16:10") or a name that the device database maps to one (table "Parameters": ID,
    /// COMMAND). The regions protected by a CRC-16 (see CMemoryPenRegion) are those of the device
    /// database (table "Blocks") and those the communication parameters whose names start with
    /// "CRC_" name (the logging header and blocks of the memory pen add-on): an item in one is
    /// read only while the CRC holds, and written with the region's new CRC.
    /// </summary>
    public class CMemoryPenClientConnection : CMemoryClientConnection
    {
        private const string CRC_PREFIX = "CRC_";

        private Dictionary<string, CTurboDataTableRow> m_commands = new Dictionary<string, CTurboDataTableRow>();
        private List<CMemoryPenRegion> m_databaseRegions = new List<CMemoryPenRegion>();
        private readonly Dictionary<string, CMemoryPenRegion> m_parameterRegions = new Dictionary<string, CMemoryPenRegion>();

        public CMemoryPenClientConnection(string a_strConnection)
            : base(a_strConnection)
        {
        }

        protected override void setParameter(string a_strName, string a_strValue)
        {
            if (a_strName.StartsWith(CRC_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                lock (m_parameterRegions)
                {
                    m_parameterRegions[a_strName] = CMemoryPenRegion.parse(a_strValue);
                }
            }
        }

        protected override void loadDatabase(CTurboDataSet a_database)
        {
            m_commands = rowsById(a_database, "Parameters");
            m_databaseRegions = blocks(a_database).Select(CMemoryPenRegion.parse).ToList();
        }

        private CMemoryPenItem item(string a_strId)
        {
            CTurboDataTableRow row;
            return CMemoryPenItem.parse(a_strId != null && m_commands.TryGetValue(a_strId, out row) ? row["COMMAND"] : a_strId);
        }

        /// <summary>
        /// Each region that holds items is read once (on a write with FillWithZero it starts
        /// empty instead) and written back whole after its items were put in; items outside the
        /// regions are read and written by themselves.
        /// </summary>
        protected override void transferItems(IList<CReadWriteParameter> a_items, bool a_bWrite)
        {
            List<CMemoryPenRegion> regions;
            lock (m_parameterRegions)
            {
                regions = m_databaseRegions.Concat(m_parameterRegions.Values).ToList();
            }
            Dictionary<CMemoryPenRegion, byte[]> regionData = new Dictionary<CMemoryPenRegion, byte[]>();
            Dictionary<CMemoryPenRegion, List<CReadWriteParameter>> written = new Dictionary<CMemoryPenRegion, List<CReadWriteParameter>>();
            foreach (CReadWriteParameter parameter in a_items)
            {
                try
                {
                    CMemoryPenItem item = this.item(parameter.id);
                    if (item == null)
                    {
                        fail(parameter, RWParameterErrorEnum.ERROR_UNKNOWN, m_rm.getString("strUnknownItem") + " " + parameter.id);
                        continue;
                    }
                    CMemoryPenRegion region = regions.FirstOrDefault(r => r.contains(item));
                    if (region == null)
                    {
                        transferItem(item, parameter, a_bWrite);
                        continue;
                    }
                    byte[] data;
                    if (!regionData.TryGetValue(region, out data))
                    {
                        data = a_bWrite && m_bFillWithZero ? new byte[region.length] : region.read(m_memory, m_rm);
                        regionData[region] = data;
                        written[region] = new List<CReadWriteParameter>();
                    }
                    if (a_bWrite)
                    {
                        item.encode(parameter.data).CopyTo(data, item.address - region.start);
                        written[region].Add(parameter);
                    }
                    else
                    {
                        parameter.data = item.decode(data, item.address - region.start);
                        succeed(parameter);
                    }
                }
                catch (Exception x)
                {
                    fail(parameter, RWParameterErrorEnum.ERROR_EXCEPTION, x.Message);
                }
            }
            foreach (KeyValuePair<CMemoryPenRegion, List<CReadWriteParameter>> region in written.Where(r => r.Value.Count > 0))
            {
                try
                {
                    region.Key.write(m_memory, regionData[region.Key]);
                    region.Value.ForEach(succeed);
                }
                catch (Exception x)
                {
                    region.Value.ForEach(p => fail(p, RWParameterErrorEnum.ERROR_EXCEPTION, x.Message));
                }
            }
        }

        private void transferItem(CMemoryPenItem a_item, CReadWriteParameter a_parameter, bool a_bWrite)
        {
            if (a_bWrite)
            {
                m_memory.write(a_item.address, a_item.encode(a_parameter.data), a_item.large, null);
                succeed(a_parameter);
                return;
            }
            byte[] data = m_memory.read(a_item.address, a_item.size, a_item.large, null);
            if (data == null)
            {
                fail(a_parameter, RWParameterErrorEnum.ERROR_COMMUNICATION, m_rm.getString("strBlockNotRead"));
                return;
            }
            a_parameter.data = a_item.decode(data, 0);
            succeed(a_parameter);
        }
    }
}
