/*
 * Calls a window implements so that a dragged tab can enter and leave it and be hit-tested against
 * it and its tab area.
 */
using System.Windows;

namespace CyleRix.Components.Interface
{
  public interface IDragToTabWindow
  {
    void OnDragEnter(Point mousePosition);

    void OnDrageLeave();

    void OnMouseLeaveTabControl(Point mousePosition);

    bool IsDragMouseOver(Point mousePosition);

    bool IsDragMouseOverTabZone(Point mousePosition);
  }
}
