/*
 * Shows a time string that the buttons step up or down through a range of whole step indices. The
 * text in m_strTime is parsed into an index, shifted by m_nDelta and written back both as new text
 * and as the Value dependency property. Every assignment to Value is coerced to 0..95. Its change
 * callback copies m_strTime into the text block and raises the bubbling ValueChanged event, so
 * m_strTime must be updated before Value is set, and it must contain a colon before the control
 * loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxCtls
{
	public partial class C55xxTimeSpinCtrl : UserControl
	{
		public string m_strTime = null;        // Zeit               
		public string m_strName = null;        // Name        
		public decimal m_nMinValue = 0; // 00:00 im Profil
		public decimal m_MaxValue = 100; // 47:45 im Profil
		/// <summary>
		/// Step per click; it is truncated to an int before use, so 1.5 steps by 1, and Grid_Loaded
		/// resets it to 1.
		/// </summary>
		public decimal m_nDelta = 1;
		public C55xxTimeSpinCtrl()
		{
			this.InitializeComponent();
			m_nMinValue = 0; // 00:00 im Profil
			m_MaxValue = 100; // 47:45 im Profil
			m_nDelta = 1;
		}

		/// <summary>
		/// The default can use MinValue although it is declared below, because a const is a
		/// compile-time constant rather than a runtime-initialized field.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(decimal), typeof(C55xxTimeSpinCtrl),
			new FrameworkPropertyMetadata(MinValue, OnValueChanged, CoerceValue));

		public decimal Value
		{
			get
			{
				return (decimal)GetValue(ValueProperty);
			}
			set
			{
				SetValue(ValueProperty, value);
			}
		}

		const decimal MinValue = 0;
		const decimal MaxValue = 95;

		/// <summary>
		/// Pins any assigned value into 0..95, so 120 becomes 95 and -3 becomes 0.
		/// </summary>
		static object CoerceValue(DependencyObject element, object value)
		{
			decimal newValue = (decimal)value;

			newValue = Math.Max(MinValue, Math.Min(MaxValue, newValue));

			return newValue;
		}

		/// <summary>
		/// Refreshes the text first, so ValueChanged handlers see the updated display.
		/// </summary>
		static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C55xxTimeSpinCtrl c55xxTimeSpinCtrl = (C55xxTimeSpinCtrl)obj;

			c55xxTimeSpinCtrl.UpdateTextBlock();

			RoutedPropertyChangedEventArgs<decimal> newArgs = new RoutedPropertyChangedEventArgs<decimal>(
			   (decimal)args.OldValue, (decimal)args.NewValue, C55xxTimeSpinCtrl.ValueChangedEvent);

			c55xxTimeSpinCtrl.OnValueChanged(newArgs);
		}

		public static readonly RoutedEvent ValueChangedEvent =
			EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
			typeof(RoutedPropertyChangedEventHandler<decimal>),
			typeof(C55xxTimeSpinCtrl));

		public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}

		protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal> args)
		{
			RaiseEvent(args);
		}

		void UpdateTextBlock()
		{
			valueText.Text = m_strTime;
		}
		// decimal     [System.Decimal]     128-bit exact decimal value (28 sig. digits) 
		// http://msdn.microsoft.com/en-us/library/system.windows.dependencyproperty(v=vs.110).aspx
		// 2.4.1. Zeitformat(=TimeFormat) , "47:45", [2Byte HEX] parameter continues in the next byte 
		void upButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				int posX = m_strTime.IndexOf(':');
				Debug.Assert(posX != -1);
				// The hour part times (int)(1 / Globals.FRAC), plus the minute part divided by
				// Globals.DEL and truncated, gives the step index; a part that is not an integer
				// makes Convert throw, and the catch below reports it.
				int value = Convert.ToInt32(m_strTime.Substring(0, posX)) * (int)(1.0 / Globals.FRAC) + (int)(Convert.ToInt32(m_strTime.Substring(posX + 1)) / Globals.DEL);
				value += (int)m_nDelta;
				value = Math.Max(value, 0);
				// An index of 96 after stepping is held at 95, and -1 is held at 0.
				value = Math.Min(value, 95);
				int posMinute = (value % (int)(1.0 / Globals.FRAC)) * (int)Globals.DEL;
				// {0:d} adds no zero padding, so a minute part of 0 is written as one digit.
				m_strTime = string.Format("{0:d}:{1:d}", (int)(value * Globals.FRAC), posMinute);
				Value = (decimal)value;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message + " \r\n " + m_strTime);
			}
		}

		void downButton_Click(object sender, RoutedEventArgs e)
		{
			int posX = m_strTime.IndexOf(':');
			Debug.Assert(posX != -1);
			int value = Convert.ToInt32(m_strTime.Substring(0, posX)) * (int)(1.0 / Globals.FRAC) + (int)(Convert.ToInt32(m_strTime.Substring(posX + 1)) / Globals.DEL);
			value -= (int)m_nDelta;
			value = Math.Max(value, 0);
			value = Math.Min(value, 95);
			int posMinute = (value % (int)(1.0 / Globals.FRAC)) * (int)Globals.DEL;
			m_strTime = string.Format("{0:d}:{1:d}", (int)(value * Globals.FRAC), posMinute);
			Value = (decimal)value;
		}

		private void Grid_Loaded(object sender, RoutedEventArgs e)
		{
			m_nDelta = 1;
			int posX = m_strTime.IndexOf(':');
			Debug.Assert(posX != -1);
			int value = Convert.ToInt32(m_strTime.Substring(0, posX)) * (int)(1.0 / Globals.FRAC) + (int)(Convert.ToInt32(m_strTime.Substring(posX + 1)) / Globals.DEL);
			value = Math.Max(value, 0);
			value = Math.Min(value, 95);
			Value = (decimal)value;
			// If the parsed index equals the current Value, no change callback runs, so the text
			// is refreshed here explicitly.
			UpdateTextBlock();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			int posX = m_strTime.IndexOf(':');
			Debug.Assert(posX != -1);
			int value = Convert.ToInt32(m_strTime.Substring(0, posX)) * (int)(1.0 / Globals.FRAC) + (int)(Convert.ToInt32(m_strTime.Substring(posX + 1)) / Globals.DEL);
			value = Math.Max(value, 0);
			value = Math.Min(value, 95);
			Value = (decimal)value;
			UpdateTextBlock();
		}
	}

}
