/*
 * Pairs display text with an integer value.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public class LabelValueModel
    {
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
