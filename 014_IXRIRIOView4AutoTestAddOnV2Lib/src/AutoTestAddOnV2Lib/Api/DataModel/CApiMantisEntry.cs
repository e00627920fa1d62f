/*
 * Defines the status table entry loaded from a local XML file, and the mantis entry returned by
 * CApi. The mantis entry's loadModifier flattens the nested status id so that it binds to
 * StatusId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json.Linq;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Globals.CGlobals;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel
{
    /// <summary>
    /// The Tab value names the same "_Status" table that loadStatusXml reads, and each Col value
    /// names a column.
    /// </summary>
    [Description("Tab=_Status")]
    public class CMantisStatus : CXmlLoaderHelper
    {
        public CMantisStatus()
        {
        }

        [Description("Col=Id")]
        public int Id { get; set; }
        [Description("Col=Value")]
        public int Value { get; set; }
        [Description("Col=Name")]

        public string Name { get; set; }

        [Description("Col=Order")]
        public int Order { get; set; }

        [Description("Col=Color")]
        public string Color { get; set; }

        /// <summary>
        /// Reads Data/MantisStatus.xml under CProjectSourcePath.Value and fills a dictionary keyed
        /// by Id. A missing file throws. A missing or empty "_Status" table gives an empty
        /// dictionary, a row whose read returns false is skipped, and a duplicate Id makes
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<int, CMantisStatus> loadStatusXml()
        {
            try
            {
                string sMantisStatusPath = Path.Combine(CProjectSourcePath.Value, "Data/MantisStatus.xml");
                
                if (!File.Exists(sMantisStatusPath))
                {
                    throw new Exception("File: " + sMantisStatusPath + " not exist");
                }

                var fi = new FileInfo(sMantisStatusPath);
                if (fi == null)
                {
                    throw new Exception("FileInfo: " + sMantisStatusPath + " fails");
                }
                CTurboDataSet turboDataSet = new CTurboDataSet();
                turboDataSet.readXml(sMantisStatusPath);
                CTurboDataTable dTable = turboDataSet.getTable("_Status");
                Dictionary<int, CMantisStatus> CMantisStatus = new Dictionary<int, CMantisStatus>();

                if (dTable != null && dTable.rowCount > 0)
                {
                    for (var nIt = 0; nIt < dTable.rowCount; nIt++)
                    {
                        var tmpLine = new CMantisStatus();
                        if (tmpLine.ReadLineFromTurboDataTable(nIt, tmpLine, dTable))
                        {
                            CMantisStatus.Add(tmpLine.Id, tmpLine);
                        }
                    }
                }
                return CMantisStatus;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class CApiMantisEntry
    {
        public int Id { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string AdditionalInformation { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// Copies status.id to a top-level "status_id", which CApi then renames to StatusId. An
        /// entry without "status" throws, and GetMantisEntriesAsync then returns null.
        /// </summary>
        public static JObject loadModifier(JObject data)
        {
            data["status_id"] = data["status"]["id"];
            return data;
        }
    }
}
