// Stands in for Actipro SyntaxEditor's Position: a line and a character in it, both zero-based.
namespace ActiproSoftware.SyntaxEditor
{
    public struct Position
    {
        public Position(int line, int character)
        {
            Line = line;
            Character = character;
        }

        public int Line { get; private set; }
        public int Character { get; private set; }
    }
}
