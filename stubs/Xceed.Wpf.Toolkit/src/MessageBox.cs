// Stand-in for the message box of the Xceed WPF toolkit (not served here): the calls of the
// automated test add-on, shown with the message box of WPF.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string a_strText, string a_strCaption, MessageBoxButton a_Button, MessageBoxImage a_Image)
        {
            return System.Windows.MessageBox.Show(a_strText, a_strCaption, a_Button, a_Image);
        }

        public static MessageBoxResult Show(string a_strText, string a_strCaption, MessageBoxButton a_Button, MessageBoxImage a_Image, MessageBoxResult a_DefaultResult)
        {
            return System.Windows.MessageBox.Show(a_strText, a_strCaption, a_Button, a_Image, a_DefaultResult);
        }

        public static MessageBoxResult Show(string a_strText, string a_strCaption, MessageBoxButton a_Button)
        {
            return System.Windows.MessageBox.Show(a_strText, a_strCaption, a_Button);
        }

        public static MessageBoxResult Show(string a_strText, string a_strCaption)
        {
            return System.Windows.MessageBox.Show(a_strText, a_strCaption);
        }

        public static MessageBoxResult Show(string a_strText)
        {
            return System.Windows.MessageBox.Show(a_strText);
        }
    }
}
