// Stand-in for FarPoint.CalcEngine.BooleanExpression (FarPoint Spread calculation engine): a constant
// true/false term of a formula, which the program creates once at start to load the library early.
namespace FarPoint.CalcEngine
{
  public class BooleanExpression
  {
    public BooleanExpression(bool value)
    {
      Value = value;
    }

    public bool Value { get; }

    public override string ToString()
    {
      return Value ? "TRUE" : "FALSE";
    }
  }
}
