/*
 * Contract for types that handle a context-menu request at a given click point, reporting the
 * outcome as a bool.
 */
using System.Windows;
namespace CyvaVio.Toolkit.Utah.EikonBox.RMC
{
  public interface ISupportContextMenu
  {
    bool ShowContextMenu(Point clickPoint);
  }
}
