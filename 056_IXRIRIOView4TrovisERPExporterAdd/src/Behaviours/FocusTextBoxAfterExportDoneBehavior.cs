/*
 * Enables and focuses a TextBox when an export service raises ExportDone. The handler is
 * subscribed in OnAttached to whatever ExportService holds at that moment and removed in
 * OnDetaching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Behaviours
{
    public class FocusTextBoxAfterExportDoneBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Registered as an attached property but read and written through the behavior instance.
        /// </summary>
        public static readonly DependencyProperty ExportServiceProperty = DependencyProperty.RegisterAttached(
            nameof(ExportService), typeof(IExportService), typeof(FocusTextBoxAfterExportDoneBehavior));

        public IExportService ExportService
        {
            get => (IExportService)GetValue(ExportServiceProperty);
            set => SetValue(ExportServiceProperty, value);
        }


        //events

        private void ExportService_ExportDone(object sender, EventArgs e)
        {
            // Comes before the focus calls because a disabled element cannot take focus.
            AssociatedObject.IsEnabled = true;
            // Keyboard.Focus sets keyboard focus, and Focus also sets logical focus in the
            // TextBox's focus scope.
            Keyboard.Focus(AssociatedObject);
            AssociatedObject.Focus();
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            ExportService.ExportDone += ExportService_ExportDone;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            ExportService.ExportDone -= ExportService_ExportDone;
        }
    }
}
