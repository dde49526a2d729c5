// Stand-in for FarPoint.PluginCalendar.WinForms.DayElement (FarPoint Spread calendar plug-in): one day of a
// calendar drop-down. The program only creates one at start to load the library early, so it holds nothing.
namespace FarPoint.PluginCalendar.WinForms
{
  public class DayElement
  {
  }
}
