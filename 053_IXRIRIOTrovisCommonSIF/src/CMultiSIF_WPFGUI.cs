/*
 * Hosts a list of child SIF GUIs and passes the container's show, hide, dispose and print calls on
 * to each of them in list order. Subclasses call createGuiChild once per component description; it
 * builds the child, wires it to its data core and to this container's print event, and appends it
 * to sifGuiChildren. The order of that list then sets the vertical stacking in getMinPrintSize and
 * print.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF
{
    public abstract class CMultiSIF_WPFGUI : CBaseSifWPFGui<CMultiSIF>
    {
        private const double PRINT_DIST = 1;

        /// <summary>
        /// Filled only through createGuiChild, in creation order.
        /// </summary>
        protected IList<IfSIF4GUI> sifGuiChildren { get; } = new List<IfSIF4GUI>();

        public override void Dispose()
        {
            foreach (IfSIF4GUI childSifGui in sifGuiChildren)
            {
                childSifGui.Dispose();
            }
        }

        /// <summary>
        /// Stacks the children vertically: the width is that of the widest child, and the height is
        /// the sum of all heights plus PRINT_DIST between neighbours. Children of 100x50 and 80x30
        /// give 100 by 50+1+30 = 81.
        /// </summary>
        public override object getMinPrintSize()
        {
            Size sifGuiSize = new Size();
            foreach (IfSIF4GUI childSifGui in sifGuiChildren)
            {
                Size minSize = (Size)childSifGui.getMinPrintSize();
                sifGuiSize.Width = Math.Max(sifGuiSize.Width, minSize.Width);
                // The height is zero only before the first child, so the gaps fall between
                // children and never before the first.
                if (sifGuiSize.Height > 0)
                {
                    sifGuiSize.Height += PRINT_DIST;
                }
                sifGuiSize.Height += minSize.Height;
            }

            return sifGuiSize;
        }

        protected override void onHide()
        {
            base.onHide();
            foreach (IfSIF4GUI childSifGui in sifGuiChildren)
            {
                childSifGui.hide();
            }
        }

        protected override void onShow()
        {
            base.onShow();
            foreach (IfSIF4GUI childSifGui in sifGuiChildren)
            {
                childSifGui.show();
            }
        }

        public override void print(object a_graphics, object a_Rect)
        {
            Rect baseRect = (Rect)a_Rect;

            double top = baseRect.Top;
            // Each child gets an equal share of the height left after the gaps between children; a
            // rect 103 high with two children gives (103 - 1) / 2 = 51 each.
            double height = (baseRect.Height - ((sifGuiChildren.Count - 1) * PRINT_DIST)) / sifGuiChildren.Count;
            int i = 0;
            foreach (IfSIF4GUI childSifGui in sifGuiChildren)
            {
                // From the second child on, a black line is drawn half a unit above its top to
                // separate it from the previous child, at 51.5 in the example above.
                if (i > 0)
                {
                    DrawingContext dc = (DrawingContext)a_graphics;
                    dc.DrawLine(new Pen(Brushes.Black, 1.0f), new Point(baseRect.Left, top - 0.5), new Point(baseRect.Right + 1, top - 0.5));
                }

                Rect childRect = new Rect(baseRect.Left, top, baseRect.Width, height);
                childSifGui.print(a_graphics, childRect);
                top += height + 1;
                i++;
            }
        }

        protected IfSIF4GUI createGuiChild(CMultiSIFComponentsInfo a_sifComponentsInfo)
        {
            IfSIF4GUI childGui = null;
            // Known types are matched on the text "assembly:type" and built directly. Any other
            // key goes to onCreateGuiChild, and a null result there throws, so one unknown SIF
            // stops the whole build.
            switch (a_sifComponentsInfo.sifAssemblyName + ":" + a_sifComponentsInfo.sifGuiTypeName)
            {
                case "TrovisCommonSIF.dll:CLineXYSIF_WPFGUI": childGui = new CLineXYSIF_WPFGUI(); break;
                case "TrovisCommonSIF.dll:CMultiGraphicDiagramSifGui": childGui = new CMultiGraphicDiagramSifGui(); break;
                case "TrovisCommonSIF.dll:CMultiSIF_WPFStackPanelGUI": childGui = new CMultiSIF_WPFStackPanelGUI(); break;
                case "TrovisCommonSIF.dll:CMultiSIF_WPFTabGUI": childGui = new CMultiSIF_WPFTabGUI(); break;
                default:
                    childGui = onCreateGuiChild(a_sifComponentsInfo);
                    if (childGui == null)
                    {
                        throw new Exception($"Das SIF {a_sifComponentsInfo.sifGuiTypeName} in {a_sifComponentsInfo.sifAssemblyName} konnte nicht gefunden werden.");
                    }
                    break;
            }

            // The child's print requests are raised again as this container's WM_PrintEvent, so a
            // host subscribed only to the container still receives them.
            childGui.IfSIF4DataCore = (IfSIF4DataCore)a_sifComponentsInfo.sifDataCore;
            childGui.WM_PrintEvent += (a_eventArgs, a_sender) =>
            {
                WM_PrintEvent?.Invoke(a_eventArgs, a_sender);
            };
            sifGuiChildren.Add(childGui);
            return childGui;
        }

        /// <summary>
        /// Hook for subclasses to build further child types; returning null makes createGuiChild
        /// throw.
        /// </summary>
        protected virtual IfSIF4GUI onCreateGuiChild(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            return null;
        }
    }
}
