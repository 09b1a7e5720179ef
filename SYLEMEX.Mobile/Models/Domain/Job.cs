/*
 * Job record with retailer, supplier and account manager ids stored beside their names. ToString
 * returns JobNumber, so any control that shows the object through ToString displays the job
 * number, or an empty entry when it is null.
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public class Job
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string JobNumber { get; set; }
        public int RetailerId { get; set; }
        public string Retailer { get; set; }
        public int SupplierId { get; set; }
        public string Supplier { get; set; }
        public int AcctManagerId { get; set; }
        public string AcctManager { get; set; }

        public override string ToString()
        {
            return JobNumber;
        }
    }
}
