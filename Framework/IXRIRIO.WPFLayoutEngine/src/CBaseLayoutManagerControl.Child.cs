using System.Windows;

namespace IXRIRIO.BaseLayoutEngine
{
    public partial class CBaseLayoutManagerControl
    {
        /// <summary>The element the layout built (the control's content).</summary>
        public UIElement Child
        {
            get { return Content as UIElement; }
            set { Content = value; }
        }
    }
}
