/*
 * Store location tied to a retailer. Latitude is a string while Longitude is a double. ToString
 * joins StoreNumber and Retailer with " - ", so "42" and "North" give "42 - North". A null part is
 * treated as empty, giving " - North".
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public class Store
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string StoreNumber { get; set; }
        public int RetailerId { get; set; }
        public string Retailer { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsTravelRegion { get; set; }

        public override string ToString()
        {
            return StoreNumber + " - " + Retailer;
        }
    }
}
