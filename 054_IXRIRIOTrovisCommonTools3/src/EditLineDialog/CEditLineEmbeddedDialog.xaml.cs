/*
 * Wraps a CEditLineUserControl in an embeddable dialog. It hosts the control in a presenter and
 * hides the control's own OK/Cancel buttons. When private dialogs are disabled, it also hides the
 * control's load and save characteristic buttons. This dialog's own OK and Cancel handlers raise
 * events and then report Yes or No through dialogCallbacks, which must be set before either button
 * is clicked. Loading refreshes the inner control's ranges, and becoming visible trims and zooms
 * its line. The modified state comes from flags on a slice of the argument list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.DiagramLogic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonTools3.EditLineDialog
{
    /// <summary>
    /// Interaction logic for CEditLineEmbeddedDialog.xaml
    /// </summary>
    internal partial class CEditLineEmbeddedDialog : UserControl, IEmbeddedDialog
    {
        internal event EventHandler CancelButtonClicked;
        internal event EventHandler OkButtonClicked;
        internal event EventHandler Shown;

        /// <summary>
        /// Compared with the runtime type name of each argument; items of this type are ignored
        /// when checking for modifications.
        /// </summary>
        const String CONST_INT_TREE_ITEM = "TConstIntITreeItem";

        private IList<ITreeItem> m_arguments;
        public CEditLineUserControl editLineUserControl { get; private set; }

        public CEditLineEmbeddedDialog(IApplicationInfo a_applicationInfo, String a_strXName, String a_strYName, IList<ITreeItem> a_arguments)
        {
            InitializeComponent();
            m_arguments = a_arguments;

            editLineUserControl = new CEditLineUserControl(a_applicationInfo, a_strXName, a_strYName);

            m_editLineDialogPresenter.Content = editLineUserControl;


            // The additional value is unboxed straight to Boolean, so a missing (null) or
            // non-boolean value makes this cast throw.
            if (!(Boolean)a_applicationInfo.getAdditionalValue("arePrivateDialogsEnabled"))
            {
                editLineUserControl.m_ctrlLoadCharacteristicButton.Visibility = System.Windows.Visibility.Hidden;
                editLineUserControl.m_ctrlSaveCharacteristicButton.Visibility = System.Windows.Visibility.Hidden;
            }

            // The inner control's OK/Cancel row is collapsed because this dialog supplies its own
            // buttons and callbacks.
            editLineUserControl.okCancelButtonVisibility = System.Windows.Visibility.Collapsed;

            CStaticLanguage.rm.translateObject(this);
        }

        private void m_ctrlCancelButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (this.CancelButtonClicked != null)
            {
                this.CancelButtonClicked(this, EventArgs.Empty);
            }

            // Subscribers are notified first, then the host is told the dialog closed with No.
            dialogCallbacks.onClosed(ProviderMessageBoxResultEx.No);
        }

        private void m_ctrlOkButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Interpolation runs before subscribers are notified, so OkButtonClicked handlers see
            // the interpolated line.
            editLineUserControl.interpolateToMinPointCount();

            if (this.OkButtonClicked != null)
            {
                this.OkButtonClicked(this, EventArgs.Empty);
            }
            dialogCallbacks.onClosed(ProviderMessageBoxResultEx.Yes);
        }

        private void m_ctrlParentUserControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            editLineUserControl.updateRangeTextBoxesAndLabels();
            editLineUserControl.updateMinmumRange();
        }

        private void m_ctrlParentUserControl_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            if (this.IsVisible)
            {
                // Trailing equal points are removed before zooming, so the zoom works on the
                // trimmed point list.
                editLineUserControl.removeEqualLastPointsIfRequired();
                editLineUserControl.zoomXAxe();
            }
        }
        #region IEmbeddedDialog Members

        public object frameworkElement
        {
            get
            {
                return this;
            }
        }
        public object tag { get; set; }

        public IEmbeddedDialogCallbacks dialogCallbacks { get; set; }

        public Boolean isCloseButtonVisible
        {
            // The host's close button is never shown; the dialog is closed only through OK or
            // Cancel.
            get { return (false); }
        }

        public Boolean isDataModified
        {
            get
            {
                // Scans the entries after index 21, two per unit of the count stored at index 21.
                // For example, a count of 5 gives indices 22 through 31.
                Int32 intStart = 22;
                Int32 intEnd = intStart + m_arguments[21].intValue * 2;
                for (Int32 intIndex = intStart; intIndex < intEnd; intIndex++)
                {
                    // An entry counts as modified only if its type is not the constant-int item
                    // and its IS_MODIFIED flag bit is set.
                    if (m_arguments[intIndex].GetType().Name != CONST_INT_TREE_ITEM &&
                        ((Int32)m_arguments[intIndex].parameterFlags & (Int32)TParameterFlags.IS_MODIFIED) == (Int32)TParameterFlags.IS_MODIFIED)
                    {
                        return (true);
                    }
                }

                return (false);
            }
        }

        public void onShow()
        {
            if (this.Shown != null)
            {
                // Raised only when the host calls onShow.
                this.Shown(this, EventArgs.Empty);
            }
        }

        public String title { get; set; }

        #endregion
    }
}
