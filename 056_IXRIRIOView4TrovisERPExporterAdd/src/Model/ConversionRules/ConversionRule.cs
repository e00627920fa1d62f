namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules;

/// <summary>
/// The base class for all conversion rules used by the SAP exporter
/// to convert values obtained by a device to match an automation technologies
/// specific property.
/// </summary>
public abstract class ConversionRule
{
	protected ConversionRule()
	{
	}

	/// <summary>
	/// Applies the business logic of the rule with the values given on the <see cref="ITrovisERPExporterDataRecord"/>.
	/// Might change the values as needed.
	/// </summary>
	/// <param name="a_exportDataRecord"></param>
	public abstract void ApplyRuleForDataRecord(ITrovisERPExporterDataRecord a_exportDataRecord);
}
