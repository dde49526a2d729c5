// Stands in for Actipro SyntaxEditor's trigger: a language's named reaction to typed characters.
namespace ActiproSoftware.SyntaxEditor
{
    public class Trigger
    {
        internal Trigger(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
