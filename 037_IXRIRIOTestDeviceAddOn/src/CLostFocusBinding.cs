using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXRIRIO.TestDeviceAddOn
{
  /// <summary>
  /// Attached property: with Update set to true, a text box writes its text to the bound source
  /// when it loses the keyboard focus, also where the binding would otherwise wait.
  /// </summary>
  public static class CLostFocusBinding
  {
    public static readonly DependencyProperty UpdateProperty = DependencyProperty.RegisterAttached(
        "Update", typeof(bool), typeof(CLostFocusBinding), new PropertyMetadata(false, onUpdateChanged));

    public static bool GetUpdate(DependencyObject a_obj)
    {
      return (bool)a_obj.GetValue(UpdateProperty);
    }

    public static void SetUpdate(DependencyObject a_obj, bool a_bValue)
    {
      a_obj.SetValue(UpdateProperty, a_bValue);
    }

    private static void onUpdateChanged(DependencyObject a_obj, DependencyPropertyChangedEventArgs e)
    {
      TextBox textBox = a_obj as TextBox;
      if (textBox == null)
        return;
      textBox.LostKeyboardFocus -= textBox_LostKeyboardFocus;
      if ((bool)e.NewValue)
        textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
    }

    private static void textBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
      BindingExpression binding = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
      if (binding != null)
        binding.UpdateSource();
    }
  }
}
