/*
 * Describes a parameter in test creation: its display areas and data, raw and translated names, a
 * read-only special name, an ID, a display-check flag, read-only item and tree IDs, and its
 * CTestInstruction.
 */
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;

/// <summary>
/// Basic parameter.
/// </summary>
public interface IAutoTestAddOnParameter
{
    List<string> displayArea { get; set; }
    List<string> displayData { get; set; }

    string name { get; set; }    
    
    string translatedParameterName { get; set; }
    
    string SpecialParameterName { get; }

    int id { get; set; }

    bool isDisplayCheckEnabled { get; set; }

    int itemId { get; }

    int treeId { get; }
    
    CTestInstruction TestInstruction { get; }

}
