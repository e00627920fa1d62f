/*
 * Base for activity mapping readers: set TrovisViewModuleVersion first, then LoadFromTurboDataSet
 * fills subclass properties from named tables.
 */
using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;

public abstract class ActivitySpecificMappingData
{
	protected ActivitySpecificMappingData()
	{
		
	}

	public Int32 TrovisViewModuleVersion { get; internal set; }

	public abstract void LoadFromTurboDataSet(CTurboDataSet a_turboDataSet);
}
