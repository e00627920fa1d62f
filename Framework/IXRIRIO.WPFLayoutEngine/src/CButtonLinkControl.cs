using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.TermResolver;

namespace IXRIRIO.BaseLayoutEngine
{
    /// <summary>
    /// Shows the entry that follows it in a layout as a button (or, as a link container, as that
    /// entry itself with a hand cursor) that runs its link when clicked. The link (the property
    /// "link") is a list of links and commands; what they mean is left to the layout's callbacks:
    /// checkLinkCallback sets isLinkEditable and isLinkVisible (whenever the layout updates),
    /// doLinkActionCallback runs the link.
    /// </summary>
    public class CButtonLinkControl : Button
    {
        public CButtonLinkControl(bool a_bButton)
        {
            link = "";
            if (!a_bButton)
            {
                Template = new ControlTemplate(typeof(Button)) { VisualTree = new FrameworkElementFactory(typeof(ContentPresenter)) };
                Cursor = Cursors.Hand;
            }
        }

        public string link { get; set; }

        public ILinkResolver linkResolver { get; set; }

        public Action<CButtonLinkControl> checkLinkCallback { get; set; }

        public Action<CButtonLinkControl> doLinkActionCallback { get; set; }

        public bool isLinkEditable
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool isLinkVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void checkLink()
        {
            checkLinkCallback?.Invoke(this);
        }

        protected override void OnClick()
        {
            base.OnClick();
            doLinkActionCallback?.Invoke(this);
        }
    }
}
