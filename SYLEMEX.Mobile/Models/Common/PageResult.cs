using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.Common
{
    /// <summary>
    /// The Result DTO for paginated/Filtered Data
    /// </summary>
    /// <typeparam name="TEntity">The type of the entity.</typeparam>
    /// <typeparam name="TMeta">The type of the meta.</typeparam>
    public class PageResult<TEntity, TMeta> where TEntity : class, new()
    {
        /// <summary>
        /// Gets or sets the payload.
        /// </summary>
        /// <value>
        /// The payload.
        /// </value>
        public IEnumerable<TEntity> Payload { get; set; }

        /// <summary>
        /// Gets or sets the total records.
        /// </summary>
        /// <value>
        /// The total records.
        /// </value>
        public int TotalRecords { get; set; }

        /// <summary>
        /// Gets or sets the total filtered records.
        /// </summary>
        /// <value>
        /// The total filtered records.
        /// </value>
        public int TotalFilteredRecords { get; set; }

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>
        /// The page number.
        /// </value>
        public int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>
        /// The size of the page.
        /// </value>
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        public TMeta Metadata { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="PageResult{TEntity, TMeta}"/> class.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <param name="totalFilteredRecords">The total filtered records.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="metadata">The metadata.</param>
        public PageResult(IEnumerable<TEntity> payload, int totalRecords, int totalFilteredRecords, int pageNumber,
            int pageSize, TMeta metadata = default)
        {
            // Values are kept as given; the counts are not checked against the payload.
            Payload = payload;
            TotalRecords = totalRecords;
            TotalFilteredRecords = totalFilteredRecords;
            PageNumber = pageNumber;
            PageSize = pageSize;
            // When omitted, Metadata is the default of TMeta, which is null for reference types.
            Metadata = metadata;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageResult{TEntity, TMeta}"/> class.
        /// </summary>
        public PageResult()
        {
        }
    }

}
