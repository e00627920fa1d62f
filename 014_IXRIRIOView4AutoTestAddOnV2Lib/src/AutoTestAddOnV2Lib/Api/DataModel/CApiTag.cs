/*
 * Tag record with an optional parent and position; Children holds the child ids that
 * convertTagRespChildren extracts.
 */
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel
{
    public class CApiTag
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int? ParentId { get; set; }
        public int? Position { get; set; }
        public List<int> Children { get; set; }
    }
}
