/*
 * Shows a dialog with a countdown: once visible, waitTime is animated down to 0, and the OK button
 * closes the dialog with a positive result. Texts are translated by the shared resource manager
 * during construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für COldBetaDlg.xaml
    /// </summary>
    public partial class COldBetaDlg : Window
    {
        public static readonly DependencyProperty waitTimeProperty = DependencyProperty.Register("waitTime", typeof(int), typeof(COldBetaDlg), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));
        public COldBetaDlg()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(COldBetaDlg_IsVisibleChanged);

            /***** Übersetzungen behandeln ****/
            CGUIResourceManager.resourceManager.translateControl(this);
        }

        /// <summary>
        /// Starts two seconds after each time the window becomes visible and lasts waitTime
        /// seconds; with no From value it counts down from the current waitTime, so 10 runs from 10
        /// to 0 between seconds 2 and 12.
        /// </summary>
        private void COldBetaDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(IsVisible)
            {
                Int32Animation da = new Int32Animation();
                da.To = 0;
                da.Duration = new Duration(new TimeSpan(0,0,waitTime));
                da.BeginTime = new TimeSpan(0,0,2);				
                this.BeginAnimation(waitTimeProperty, da);
            }
        }

        public int waitTime
        {
            get { return (int)GetValue(waitTimeProperty); }
            set { SetValue(waitTimeProperty, value); }
        }

        private void m_ctrlOKWaitButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
