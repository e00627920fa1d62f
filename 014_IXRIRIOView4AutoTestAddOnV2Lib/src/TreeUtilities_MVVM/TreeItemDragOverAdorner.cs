using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// Marks where a dragged tree item would go: a line above the target row (upper fifth), a frame
/// around it (middle: into the item) or a line below it (lower fifth).
/// </summary>
public class TreeItemDragOverAdorner : Adorner
{
    private readonly AdornerLayer m_layer;
    private double m_dVerticalPercentage;

    public TreeItemDragOverAdorner(UIElement a_adornedElement, double a_dVerticalPercentage) : base(a_adornedElement)
    {
        m_dVerticalPercentage = a_dVerticalPercentage;
        IsHitTestVisible = false;
        m_layer = a_adornedElement != null ? AdornerLayer.GetAdornerLayer(a_adornedElement) : null;
        m_layer?.Add(this);
    }

    public void Update(double a_dVerticalPercentage)
    {
        m_dVerticalPercentage = a_dVerticalPercentage;
        InvalidateVisual();
    }

    public void Remove()
    {
        m_layer?.Remove(this);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        Size size = AdornedElement.RenderSize;
        Pen pen = new Pen(Brushes.DodgerBlue, 2);
        if (m_dVerticalPercentage < 20)
        {
            drawingContext.DrawLine(pen, new Point(0, 0), new Point(size.Width, 0));
        }
        else if (m_dVerticalPercentage > 80)
        {
            drawingContext.DrawLine(pen, new Point(0, size.Height), new Point(size.Width, size.Height));
        }
        else
        {
            drawingContext.DrawRectangle(null, pen, new Rect(size));
        }
    }
}
