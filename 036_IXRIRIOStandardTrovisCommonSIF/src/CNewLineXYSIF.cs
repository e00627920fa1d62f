/*
 * Fills a set of X/Y point-and-line graphs from a flat parameter list. A full rebuild creates
 * every graph with its name, y axis, colour, line and point styles and points. It runs on the
 * first update, after clearAllData, or when the graph count changes. Otherwise only names and
 * points are replaced and the existing styles are kept, and shade marks are read from the
 * parameters that remain.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    public class CNewLineXYSIF : CNewLineXYSIFBase
    {
        /// <summary>
        /// True until a rebuild completes; clearAllData sets it again so the next update rebuilds.
        /// </summary>
        bool m_bApplyDefaultValues = true;

        protected override void clearAllData()
        {
            m_bApplyDefaultValues = true;
        }

        /// <summary>
        /// Layout: the graph count, then for each graph its name, short name, y axis index, colour,
        /// dash style, point style, one skipped item, point count and x,y pairs; the shade-mark
        /// parameters follow.
        /// </summary>
        protected override void onUpdateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo)
        {
            invokeObject.invoke(() =>
            {
                int nParameter = 0;

                int nGraphInfoCount = a_params[nParameter].intValue;
                nParameter++;

                // The existing array no longer matches the graph count, so a rebuild is forced.
                if (nGraphInfoCount != graphInfos.Length)
                {
                    m_bApplyDefaultValues = true;
                }

                if (m_bApplyDefaultValues)
                {
                    graphInfos = new CPointLineGraphInfo[nGraphInfoCount];
                    for (int nGraphInfo = 0; nGraphInfo < graphInfos.Length; nGraphInfo++)
                    {
                        graphInfos[nGraphInfo] = new CPointLineGraphInfo();

                        graphInfos[nGraphInfo].graphMetaData.fixedXFormatString = m_strFixedXFormatString;
                        graphInfos[nGraphInfo].graphMetaData.fixedYFormatString = m_strFixedYFormatString;

                        // On rebuild, '¶' in the name becomes a space; the update branch stores
                        // names unchanged.
                        graphInfos[nGraphInfo].graphMetaData.graphName = a_params[nParameter].Value.Replace('¶', ' ');
                        nParameter++;

                        graphInfos[nGraphInfo].graphMetaData.graphShortName = a_params[nParameter].Value;
                        nParameter++;

                        // The integer indexes yAxesPureCores, while every graph shares the single
                        // x axis core.
                        graphInfos[nGraphInfo].axeBound.yAxeCore = yAxesPureCores[a_params[nParameter].intValue];
                        nParameter++;

                        graphInfos[nGraphInfo].axeBound.xAxeCore = xAxePureCore;

                        graphInfos[nGraphInfo].graphMetaData.color = a_params[nParameter].Value;
                        nParameter++;

                        graphInfos[nGraphInfo].pointLineGraphMetaData.drawPointColor = graphInfos[nGraphInfo].graphMetaData.color;

                        string strDashStyle = a_params[nParameter].Value;
                        nParameter++;

                        // A dash style may carry a TLineConnectStyle member name after ':'. For
                        // "1:Name" the connect style is parsed from "Name" and the dash style from
                        // "1". Without ':' the connect style keeps its constructed value.
                        if (strDashStyle.Contains(":"))
                        {
                            graphInfos[nGraphInfo].pointLineGraphMetaData.lineConnectStyle = (TLineConnectStyle)System.Enum.Parse(typeof(TLineConnectStyle), strDashStyle.Substring(strDashStyle.IndexOf(':') + 1));
                            strDashStyle = strDashStyle.Substring(0, strDashStyle.IndexOf(':'));
                        }

                        graphInfos[nGraphInfo].lineGraphMetaData.dashStyle = (DashStyle)int.Parse(strDashStyle);

                        graphInfos[nGraphInfo].pointLineGraphMetaData.drawPointStyle = (TDrawPointStyles)a_params[nParameter].intValue;
                        nParameter++;

                        // This item is skipped in both branches.
                        nParameter++;

                        graphInfos[nGraphInfo].dataCore = new CLoggingDataCore();

                        int nPointCount = a_params[nParameter].intValue;
                        nParameter++;

                        for (int nPoint = 0; nPoint < nPointCount; nPoint++)
                        {
                            bool _visible = true;
                            // A pair with an empty x or y string still adds a point, so each pair
                            // keeps one entry, but that point is marked invisible.
                            if (a_params[nParameter].Value == "" || a_params[nParameter + 1].Value == "")
                            {
                                _visible = false;
                            }

                            graphInfos[nGraphInfo].dataCore.graphPoints.Add(
                                new TGraphPoint()
                                {
                                    x = a_params[nParameter].doubleValue,
                                    y = a_params[nParameter + 1].doubleValue,
                                    isVisible = _visible
                                });

                            nParameter += 2;
                        }

                        graphInfos[nGraphInfo].dataCore.dataUpdated();
                    }
                    // Later updates with the same graph count take the lighter branch below.
                    m_bApplyDefaultValues = false;
                }
                else
                {
                    List<IValueTableGraph> orderedTableGraphInfos = new List<IValueTableGraph>();
                    // The count already matches graphInfos, so the existing graphs are walked in
                    // place.
                    foreach (CPointLineGraphInfo graphInfo in graphInfos)
                    {
                        graphInfo.graphMetaData.graphName = a_params[nParameter].Value;
                        nParameter++;

                        graphInfo.graphMetaData.graphShortName = a_params[nParameter].Value;
                        nParameter++;

                        // The axis, colour, dash style, point style and skipped item are passed
                        // over, so the styles set by the rebuild stay in effect.
                        nParameter++;

                        nParameter++;

                        nParameter++;

                        nParameter++;

                        nParameter++;

                        int nPointCount = a_params[nParameter].intValue;
                        nParameter++;

                        // Points are replaced, not merged.
                        graphInfo.dataCore.graphPoints.Clear();
                        for (int nPoint = 0; nPoint < nPointCount; nPoint++)
                        {
                            bool _visible = true;
                            if (a_params[nParameter].Value == "" || a_params[nParameter + 1].Value == "")
                            {
                                _visible = false;
                            }

                            graphInfo.dataCore.graphPoints.Add(
                                new TGraphPoint()
                                {
                                    x = a_params[nParameter].doubleValue,
                                    y = a_params[nParameter + 1].doubleValue,
                                    isVisible = _visible
                                });

                            nParameter += 2;
                        }

                        graphInfo.dataCore.dataUpdated();
                    }
                }

                // The value table is refreshed only when a GUI is attached.
                gui?.updateValueTable();

                // nParameter now points just past the last graph's points, where the shade-mark
                // parameters begin.
                updateShadeMarks(a_params, ref nParameter);
            });
        }
    }
}
