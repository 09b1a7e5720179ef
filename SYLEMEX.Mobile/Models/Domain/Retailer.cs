/*
 * Retailer with an id, name and code. Key mirrors Id, and ToString shows Code.
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public class Retailer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }

        public int Key => Id;

        public override string ToString()
        {
            return Code;
        }
    }
}
