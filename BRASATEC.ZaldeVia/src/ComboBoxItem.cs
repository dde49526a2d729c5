/*
 * Pairs display text with a typed value; list controls show Text via ToString.
 */
namespace BRASATEC.ZaldeVia
{
    internal struct ComboBoxItem<T>
    {
        public string Text { get; set; }
        public T Value { get; set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
