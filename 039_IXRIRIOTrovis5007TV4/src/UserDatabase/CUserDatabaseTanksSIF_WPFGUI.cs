using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.TrovisCommonSIF;

namespace IXRIRIO.Trovis5007_TV4.UserDatabase
{
  /// <summary>
  /// Shows the tank of the user database that the device holds (the data core's current tank
  /// info): one line for each of its values; disabled in online mode.
  /// </summary>
  public class CUserDatabaseTanksSIF_WPFGUI : CBaseSifWPFGui<CUserDatabaseTanksSIF>
  {
    /// <summary>
    /// Built once and shared by the screen view and print; updateTankInfo refills it in place.
    /// </summary>
    private readonly Grid m_grid = new Grid() { Margin = new Thickness(5) };

    public override object getMinPrintSize()
    {
      // An unbounded measure gives the full size of every row, not only the part the scroll viewer
      // shows.
      m_grid.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      return m_grid.DesiredSize;
    }

    public override void print(object a_graphics, object a_rect)
    {
      // a_rect must be a WPF Rect and a_graphics a DrawingContext, else the casts throw.
      Rect rect = (Rect)a_rect;
      ((DrawingContext)a_graphics).DrawRectangle(new VisualBrush(m_grid) { Stretch = Stretch.Uniform, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, rect);
    }

    protected override FrameworkElement createGuiObject()
    {
      m_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
      m_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
      // Any change on the data core, not only one to the tank, rebuilds the whole list.
      dataCore.PropertyChanged += (s, e) => invokeObject.invoke(new System.Action(updateTankInfo));
      dataCore.UpdateToSIFExecuted += (s, e) => invokeObject.invoke(new System.Action(updateTankInfo));
      updateTankInfo();
      return new ScrollViewer() { Content = m_grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    protected override void onShow()
    {
      updateTankInfo();
    }

    private void updateTankInfo()
    {
      // Rows and children are both cleared, so a rebuild never stacks on the last one; with no
      // tank the grid stays empty.
      m_grid.Children.Clear();
      m_grid.RowDefinitions.Clear();
      // This is set before the null check, so the online state applies even with no tank.
      m_grid.IsEnabled = !dataCore.isOnlineModeActive;
      CUserDatabaseTankInfo tankInfo = dataCore.GetCurrentTankInfo();
      if (tankInfo == null)
      {
        return;
      }
      // Indexers are skipped because GetValue would need their arguments.
      foreach (PropertyInfo property in tankInfo.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
      {
        m_grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
        TextBlock name = new TextBlock() { Text = property.Name, Margin = new Thickness(0, 1, 10, 1) };
        TextBlock value = new TextBlock() { Text = System.Convert.ToString(property.GetValue(tankInfo), System.Globalization.CultureInfo.CurrentCulture), Margin = new Thickness(0, 1, 0, 1) };
        // This is the row just added. For example, the third property makes Count 3, so it goes in
        // row 2.
        Grid.SetRow(name, m_grid.RowDefinitions.Count - 1);
        Grid.SetRow(value, m_grid.RowDefinitions.Count - 1);
        Grid.SetColumn(value, 1);
        m_grid.Children.Add(name);
        m_grid.Children.Add(value);
      }
    }
  }
}
