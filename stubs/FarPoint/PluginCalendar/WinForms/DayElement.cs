// Stand-in for FarPoint.PluginCalendar.WinForms.DayElement (FarPoint Spread calendar plug-in): one day of a
// calendar drop-down, which the program creates once at start to load the library early.
using System;

namespace FarPoint.PluginCalendar.WinForms
{
  public class DayElement
  {
    public DayElement()
    {
      Date = DateTime.Today;
    }

    public DateTime Date { get; set; }
  }
}
