using IXRIRIO.IGfAllBase;

namespace IXRIRIO.StandardTrovisCommonSIF
{
	/// ------------------------------------------------------------------------
	/// <summary>
	/// IGF data core interface base.
	/// </summary>
	public interface IIGf_DataCoreBase
	{
		/// <summary>
		/// graphic title.
		/// </summary>
		string title { get; }
		/// <summary>
		/// graphic comment.
		/// </summary>
		string comment { get; }
		/// <summary>
		/// current language.
		/// </summary>
		string language { get; }
		/// <summary>
		/// if the legend is visible.
		/// </summary>
		bool isLegendVisible { get; }
		/// <summary>
		/// if the value table is visible.
		/// </summary>
		bool isValueTableVisible { get; }
		/// <summary>
		/// grid informations.
		/// </summary>
		CGridInfo[] gridInfos { get; }
		/// <summary>
		/// client GUI object.
		/// </summary>
		IIGf_GUI_SIFBase gui { get; }
		/// <summary>
		/// shade mark informations.
		/// </summary>
		CShadeMarkInfo[] shadeMarkInfos { get; }
	}
}
