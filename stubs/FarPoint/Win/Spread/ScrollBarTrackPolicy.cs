// Stand-in for FarPoint.Win.Spread.ScrollBarTrackPolicy (FarPoint Spread for WinForms): which scroll bars move the view while dragged.
namespace FarPoint.Win.Spread
{
  public enum ScrollBarTrackPolicy
  {
    Off, Vertical, Horizontal, Both
  }
}
