/*
 * Parent of an online reading thread: reports startup completion and receives read parameters.
 */
namespace IXRIRIO.StandardTrovisCommonSIF
{
	using IXRIRIO.BaseInterfacesAndTypes;
    using System.Collections.Generic;

    public interface IParentSifForOnlineThread
	{
		bool isSifStartupComplete { get; }
		void onlineParameterReaded(IEnumerable<CReadWriteParameter> a_parameters);
	}
}
