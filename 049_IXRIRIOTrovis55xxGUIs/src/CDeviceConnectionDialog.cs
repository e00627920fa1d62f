/*
 * Lets the user choose how to connect to a device (USB, RS-232 or TCP/IP) and edit the settings
 * for that connection, with the window bound to itself as DataContext. Callers set the public
 * properties before showing the dialog. Window_Loaded localizes the labels, copies those
 * properties into the controls and checks one transport radio button. That button's Checked
 * handler enables its own control group and disables the others. Within the TCP group, the
 * hostname/IP choice and the AES checkbox further gate single fields. On OK the logical tree is
 * validated and the chosen values are passed to saveSetting, while the IP control writes back to
 * IPAddress as it changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xxCtls;
using IXRIRIO;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis55xxGUIs
{

	public partial class CDeviceConnectionDialog : Window
	{
		public List<String> SerialPorts
		{
			get { return serialPorts; }
			set { serialPorts = value; }
		}
		

		/// <summary>
		/// Control groups that the enable* helpers toggle together. They are filled in the
		/// constructor, where textBox_station is put into both the TCP and the RS-232 group.
		/// </summary>
		private List<Object> tcpCtrls = new List<Object>();
		private List<Object> rs232Ctrls = new List<Object>();
		private List<Object> usbCtrls = new List<Object>();
		private List<String> serialPorts = new List<String>();

		/// <summary>
		/// Mask for a dotted IPv4 address: in MaskedTextProvider syntax each 0 is a required digit
		/// and \. is a literal dot.
		/// </summary>
		private System.ComponentModel.MaskedTextProvider provider = 
												new MaskedTextProvider(@"0\.000\.000\.000");


		/// <summary>
		/// Transport flags. Each radio handler sets all three, so exactly one is true after any
		/// transport button is checked.
		/// </summary>
		private bool _usb;
		private bool _rs232;
		private bool _tcpip;

		public String Port
		{
			get => port;
			set => port = value;
		}

		/// <summary>
		/// Both baud properties share b9600, which defaults to true, so setting BaudIs19200 to true
		/// is the same as setting BaudIs9600 to false.
		/// </summary>
		public bool BaudIs9600
		{
			get => b9600;
			set => b9600 = value;
		}
		public bool BaudIs19200
		{
			get => !b9600;
			set => b9600 = !value;
		}


		

		public String Hostname
		{
			get { return hostname; }
			set { hostname = value; }
		}

		public string Phone
		{
			get { return _phone; }
			set { _phone = value;}
		}

		public String StationModem
		{
			get { return _stationModem; }
			set { _stationModem = value; }
		}

		public String Station
		{
			get { return _station; }
			set { _station = value; }
		}

		public String KeyCode
		{
			get { return _keyCode; }
			set { _keyCode = value; }
		}

		public String IPAddress
		{
			get { return strIP; }
			set { strIP = value; }
		}

		public String GatewayPort
		{
			get { return strGatewayPort; }
			set { strGatewayPort = value; }
		}

		public String AESKey
		{
			get { return strAESKey; }
			set { strAESKey = value; }
		}

		public bool IsAES256
		{
			get { return (_isAES256); }
			set { _isAES256 = value; }
		}

		public bool IsHostname
		{
			get { return _isHostname; }
			set
			{
				_isHostname = value;

			}
		}

		/// <summary>
		/// Inverse view of the same _isHostname flag. That flag defaults to false, so IP address
		/// mode is the initial choice.
		/// </summary>
		public bool IsIPAddress
		{
			get { return !_isHostname; }
			set {_isHostname = !value; }
		}

		public bool Usb
		{
			get { return _usb; }
			set {_usb = value;}
		}
		public bool Rs232
		{
			get { return _rs232; }
			set { _rs232 = value; }
		}

		public bool Tcpip
		{
			get {return _tcpip; }
			set{ _tcpip = value; }
		}

		/// <summary>
		/// Re-entrancy guard for iPControl1_TextChanged.
		/// </summary>
		private bool breenter;
		private bool _isHostname = false;
		private bool _isAES256 = false;
		private bool b9600 = true;
		private string strIP;
		private string hostname;
		private string _keyCode;
		private string _station;
		private string _stationModem;
		private string _phone;
		private String port;
		private String strGatewayPort;
		private String strAESKey;

		private CWPFLanguageResourceManager m_rm;



		/// <summary>
		/// Icon and owner come from Application.Current.MainWindow, so a main window must exist
		/// before construction. The control groups are built after InitializeComponent because the
		/// named controls only exist from then on.
		/// </summary>
		public CDeviceConnectionDialog(CWPFLanguageResourceManager a_rm)
		{
			Icon = Application.Current.MainWindow.Icon;
			Owner = Application.Current.MainWindow;
			m_rm = a_rm;
			InitializeComponent();
			DataContext = this;


			tcpCtrls.Add(textBox_hostname);
			tcpCtrls.Add(iPControl1);
			tcpCtrls.Add(radioButton_hostname);
			tcpCtrls.Add(radioButton_ipaddress);
			tcpCtrls.Add(textBox_station);
			tcpCtrls.Add(textBox_gatewayPort);

			rs232Ctrls.Add(textBox_station);
			rs232Ctrls.Add(comboBox_serial);

			tcpCtrls.Add(textBox_AESKey);
			tcpCtrls.Add(checkBox_AES);
		}

		/// <summary>
		/// A resource string that comes back empty leaves the XAML text in place.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			string temp = string.Empty;

			temp = m_rm.getString("DLG_COMMUNICATION_TITLE");
			if (temp != string.Empty)
			{
				Title = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_TYPE");
			if (temp != string.Empty)
			{
				groupBox_kommunikation.Header = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_RADIO1");
			if (temp != string.Empty)
			{
				radioButton_usb.Content = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_RADIO2");
			if (temp != string.Empty)
			{
				radioButton_rs232.Content = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_STA");
			if (temp != string.Empty)
			{
				label_stationaddress.Content = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_KEYCODE");
			if (temp != string.Empty)
			{
				checkBox_keyCode.Content = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_PORT");
			if (temp != string.Empty)
			{
				label_serial.Content = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_BAUD");
			if (temp != string.Empty)
			{
				groupBox_baudRate.Header = temp;
			}

			temp = m_rm.getString("DLG_COMMUNICATION_IP");
			if (temp != string.Empty)
			{
				label_ipAddress.Content = temp;
			}

			cCancelButton1.translate();
			cOKButton1.translate();

			// Key code entry starts disabled on every load, and checkBox_keyCode_Click turns it
			// back on.
			checkBox_keyCode.IsChecked = false;
			textBox_keyCode.IsEnabled = false;

			// USB wins over RS-232, and TCP/IP is the fallback when neither flag is set. Checking
			// a radio button raises its Checked handler when the state changes, which sets the
			// flags and enables the matching group.
			if(Usb)
			{
				radioButton_usb.IsChecked = true;
			}
			else if(Rs232)
			{
				radioButton_rs232.IsChecked = true;
			}
			else
			{
				radioButton_tcp.IsChecked = true;
			}

			textBox_hostname.Text = Hostname;
			textBox_gatewayPort.Text = GatewayPort;
			iPControl1.SetValue(IPControl.IPAddressProperty, IPAddress);

			// The AES key text is filled in either way, but the box is only editable when IsAES256
			// is set.
			if (IsAES256)
			{
				checkBox_AES.IsChecked = true;
				textBox_AESKey.Text = AESKey;
				textBox_AESKey.IsEnabled = true;
			}
			else
			{
					checkBox_AES.IsChecked = false;
					textBox_AESKey.Text = AESKey;
					textBox_AESKey.IsEnabled = false;
			}
		}

		private void cOKButton1_Click(object sender, RoutedEventArgs e)
		{
			IsValid(this);
			saveSetting();
	
			if (DialogResult.HasValue)
			{
				DialogResult = true;
			}
		}

		/// <summary>
		/// Assigns only while no result is set; setting DialogResult on a modal window closes it.
		/// </summary>
		private void cCancelButton1_Click(object sender, RoutedEventArgs e)
		{
			if (!DialogResult.HasValue)
			{
				DialogResult = false;
			}
		}

		private void addToKTInfo(String key,object value)
		{
		}

		/// <summary>
		/// Compares only against string.Empty, so a null Phone also gives true.
		/// </summary>
		private bool canEnableModemController()
		{
			return Phone != string.Empty;
		}
		

		/// <summary>
		/// Each call passes its own flag assignment as the argument, so the flag and the enabled
		/// state change together. The group being switched on goes last because textBox_station is
		/// in both the TCP and RS-232 groups, and the final call decides its state. For example,
		/// RS-232 leaves it enabled and USB leaves it disabled. The baud buttons are enabled only
		/// for RS-232.
		/// </summary>
		private void radioButton_usb_Checked(object sender, RoutedEventArgs e)
		{
			this.enableRS232Ctrls(_rs232 = false);
			this.enableTcpCtrls(_tcpip = false);
			this.enableUsbCtrls(_usb = true);

			this.enableBaudCtrls(false);
		}

		private void radioButton_rs232_Checked(object sender, RoutedEventArgs e)
		{
			this.enableUsbCtrls(_usb = false);
			this.enableTcpCtrls(_tcpip = false);
			this.enableRS232Ctrls(_rs232 = true);

			this.enableBaudCtrls(true);
		}

		private void radioButton_tcp_Checked(object sender, RoutedEventArgs e)
		{
			this.enableRS232Ctrls(_rs232 = false);
			this.enableUsbCtrls(_usb = false);
			this.enableTcpCtrls(_tcpip = true);

			this.enableBaudCtrls(false);
		}


		/// <summary>
		/// foreach casts every list entry to Control, so each control added must derive from
		/// Control. The hostname box and IP control also follow their radio buttons, and the AES
		/// key box follows checkBox_AES, so enabling the group never turns on an unselected field.
		/// </summary>
		private void enableTcpCtrls(bool enable = true)
		{
			foreach(Control ctrl in tcpCtrls)
			{
				if (ctrl.Name == textBox_hostname.Name
					|| ctrl.Name == iPControl1.Name)
				{
					
					if (ctrl.Name == textBox_hostname.Name)
						ctrl.IsEnabled =  enable && (radioButton_hostname.IsChecked == true);

					else if (ctrl.Name == iPControl1.Name)
						ctrl.IsEnabled = enable && radioButton_ipaddress.IsChecked == true;

				}
				else if (ctrl.Name == textBox_AESKey.Name)
				{
					ctrl.IsEnabled = enable && checkBox_AES.IsChecked == true;
 				}
				else
				{
					ctrl.IsEnabled = enable;
				}
			}
		}

		private void enableBaudCtrls(bool enable = true)
		{
			radioButton9600.IsEnabled = enable;
			radioButton19200.IsEnabled = enable;
		}

		private void enableRS232Ctrls(bool enable = true)
		{
			foreach(Control ctrl in rs232Ctrls)
			{
				ctrl.IsEnabled = enable;
			}
		}
		private void enableUsbCtrls(bool enable = true)
		{
			foreach (Control ctrl in usbCtrls)
			{
					ctrl.IsEnabled = enable;
			}
		}
		/// <summary>
		/// Also requires _tcpip, so choosing hostname while another transport is active keeps the
		/// field disabled.
		/// </summary>
		private void radioButton_hostname_Checked(object sender, RoutedEventArgs e)
		{
			textBox_hostname.IsEnabled = radioButton_hostname.IsChecked == true && _tcpip;
			iPControl1.IsEnabled = false;

			IsHostname = true;
		}

		private void radioButton_ipaddress_Checked(object sender, RoutedEventArgs e)
		{
			iPControl1.IsEnabled = radioButton_ipaddress.IsChecked == true && _tcpip;
			textBox_hostname.IsEnabled = false;

			IsHostname = false;
		}

		private void checkBox_keyCode_Click(object sender, RoutedEventArgs e)
		{
			textBox_keyCode.IsEnabled = checkBox_keyCode.IsChecked == true;
		}

		/// <summary>
		/// The key code is passed only when its box is checked, and the baud rate is "9600" unless
		/// 19200 is checked. The hostname flag goes only for TCP/IP, and the hostname text only in
		/// hostname mode.
		/// </summary>
		private void saveSetting()
		{
			addToKTInfo("EvteRiaBoolTcpip", _tcpip);
			addToKTInfo("EvteRiaBoolUsb", _usb);
			addToKTInfo("EvteRiaBoolRs232", _rs232);
			addToKTInfo("EvteRiaStrStation", textBox_station.Text);


			if (checkBox_keyCode.IsChecked == true)
			{
				addToKTInfo("EvteRiaStrKeyCode", textBox_keyCode.Text);
			}

			if (radioButton19200.IsChecked == true)
			{
				addToKTInfo("EvteRiaStrBaudrate", "19200");
			}
			else
			{
				addToKTInfo("EvteRiaStrBaudrate", "9600");
			}

			if (_tcpip)
			{
				addToKTInfo("EvteRiaBoolHostname", IsHostname);
				if (IsHostname)
				{
            		addToKTInfo("EvteRiaStrTCPIP", textBox_hostname.Text);
				}
			}
		}


		private void iPControl1_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (breenter)
				return;
			if (iPControl1 == null)
				return;

			// Set before any work and cleared at the end, so changes made while handling do not
			// run this handler again.
			breenter = true;
			e.Handled = true;

			string amalgam = "";

			if(isDisplayableIP(amalgam))
			{
				String[] parts = amalgam.Split('.');

				e.Handled = true;

				
				if (provider.MaskCompleted)
				{
					
				}
			}
			else
			{
				TextChange tc = e.Changes.Last<TextChange>();

				e.Handled = true;

			}

			breenter = false;
		}

		private bool isDisplayableIP(String strIP)
		{
			bool ret = true;

			String[] parts = strIP.Split('.');

			if (parts.Length != 4)
				return false;


			foreach (String part in parts)
			{
				try
				{
					byte.Parse(part);
				}
				catch(Exception)
				{
					
					if (part.Trim() != "")
					{
						ret = false;
						break;
					}
				}

			}
			return ret;
		}

		/// <summary>
		/// Depth-first over the logical tree, starting with the node itself. At the first node
		/// where Validation.GetHasError is true, it shows a message, focuses that node if it is an
		/// IInputElement, and returns false without checking the rest.
		/// </summary>
		private bool IsValid(DependencyObject node)
		{
			// Check if dependency object was passed
			if (node != null)
			{
				// Check if dependency object is valid.
				// NOTE: Validation.GetHasError works for controls that have validation rules attached
				if (Validation.GetHasError(node))
				{
					MessageBox.Show("is NOT Valid: " + node.ToString());
					// If this dependency object is invalid, and it can receive the focus,
					// set the focus
					if (node is IInputElement) Keyboard.Focus((IInputElement)node);
					return false;
				}
			}

			// If this dependency object is valid, check all child dependency objects
			foreach (object obj in LogicalTreeHelper.GetChildren(node))
			{
				if (obj is DependencyObject)
				{
					// If a child dependency object is invalid, return false immediately,
					// otherwise keep checking
					if (IsValid((DependencyObject)obj) == false) return false;
				}
			}

			// All dependency objects are valid
			return true;
		}

		/// <summary>
		/// Keeps IPAddress in step with the control, which is only written to in Window_Loaded.
		/// </summary>
		private void iPControl1_IPChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
		{
					IPAddress = e.NewValue;
		}

		/// <summary>
		/// When validation fails, the event is cancelled and DialogResult is reset to null.
		/// </summary>
		private void cOKButton1_Clicking(object sender, CancelEventArgs e)
		{
			if (!IsValid(this))
			{
				e.Cancel = true;
				DialogResult = null;
			}
		}

		private void comboBox_serial_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// The AES key box is editable exactly while the checkbox is checked.
		/// </summary>
		private void checkbox_AES_Click(object sender, RoutedEventArgs e)
		{
			textBox_AESKey.IsEnabled = checkBox_AES.IsChecked == true;
		}
	}
}
