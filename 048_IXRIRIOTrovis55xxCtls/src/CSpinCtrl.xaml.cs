/*
 * Lets the user step a floating-point position up or down by its own delta, within the public
 * start and end fields. The position and the step travel together in a SpinData object held in the
 * Value dependency property. Each click builds a new SpinData. Setting it fires the change
 * callback, which raises the bubbling DeltaPosition event with the old and new objects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using IXRIRIO.Trovis55xx;
namespace IXRIRIO.Trovis55xxCtls
{
    /// <summary>
    /// Interaction logic for CSpinCtrl.xaml
    /// </summary>
    public partial class CSpinCtrl : UserControl
    {
        /// <summary>
        /// start and end are inclusive bounds for pos and default to 0, so with a pos of 0 and a
        /// step of 1 neither button moves until a caller sets them.
        /// </summary>
        public double start, end, step, initialValue, pos;

        public CSpinCtrl()
        {
            // Any exception, including one from InitializeComponent, goes to the trace output
            // instead of propagating.
            try
            {
                InitializeComponent();

                Trace.WriteLine("SpinCtrl:  {0}", "constructor 2");
                myData = new SpinData(0, 1);
                // Gives the control its own instance, so the shared defValue stays the default.
                Value = new SpinData(0, 1);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public class SpinData
        {
            public double pos;
            public double delta;

            /// <summary>
            /// init with 0
            /// </summary>

            public SpinData()
            {
                pos = 0;
                // The parameterless form steps by 0.1, unlike the step of 1 used for the control's
                // defaults.
                delta = 0.1;
            }

            public SpinData(double pos, double delta)
            {
                this.pos = pos;
                this.delta = delta;
            }
        }

        private static SpinData defValue = new SpinData(0, 1);
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(SpinData), typeof(CSpinCtrl),
           new FrameworkPropertyMetadata(defValue, OnValueChanged));

        public SpinData Value
        {
            get
            {
                return (SpinData)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public SpinData myData;

        static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            CSpinCtrl spinCtrl = (CSpinCtrl)obj;

            RoutedPropertyChangedEventArgs<SpinData> newArgs = new
           RoutedPropertyChangedEventArgs<SpinData>((SpinData)args.OldValue,
           (SpinData)args.NewValue, CSpinCtrl.DeltaPositionEvent);
            if (spinCtrl != null)
                spinCtrl.OnValueChanged(newArgs);
        }

        public static readonly RoutedEvent DeltaPositionEvent =
           EventManager.RegisterRoutedEvent("DeltaPosition", RoutingStrategy.Bubble,
           typeof(RoutedPropertyChangedEventHandler<SpinData>),
           typeof(CSpinCtrl));

        public event RoutedPropertyChangedEventHandler<SpinData> DeltaPosition
        {
            add { AddHandler(DeltaPositionEvent, value); }
            remove { RemoveHandler(DeltaPositionEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<SpinData> args)
        {
            RaiseEvent(args);
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value != null)
            {
                // With pos 4, delta 1 and end 5, one click reaches 5 and the next is refused.
                if (Value.pos + Value.delta <= end)
                {
                    // A fresh object is needed because SetValue with the same reference counts as
                    // no change, so no DeltaPosition event would fire.
                    SpinData val = new SpinData(Value.pos, Value.delta);
                    val.pos += val.delta;
                    SetValue(ValueProperty, val);
                }
            }
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value != null)
            {
                SpinData val = new SpinData(Value.pos, Value.delta);
                // Works like the up button with start as the inclusive lower bound, but here a
                // null Value is reported in a message box.
                if (val.pos - val.delta >= start)
                {
                    val.pos -= val.delta;
                    SetValue(ValueProperty, val);
                }
            }
            else
            {
                MessageBox.Show("Value ist null");
            }
        }

    }
}
