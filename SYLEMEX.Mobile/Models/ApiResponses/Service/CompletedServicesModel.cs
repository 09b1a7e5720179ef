/*
 * Flat row joining a service to its job and store. Id and ServiceID are separate fields.
 * StoreNumber is an int here, while Store.StoreNumber is a string.
 */
using System;

namespace SYLEMEX.Mobile.Models.ApiResponses.Service
{
    /// <summary>
    /// A completed service for listing.
    /// </summary>
    public class CompletedServicesModel
    {
        public int Id { get; set; }
        public int ServiceID { get; set; }
        public string JobNumber { get; set; }
        public string Description { get; set; }
        public int StoreID { get; set; }
        public int StoreNumber { get; set; }
        public string StoreName { get; set; }
        public DateTime CompletedDate { get; set; }
    }
}
