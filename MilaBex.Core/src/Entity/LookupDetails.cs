namespace MilaBex.Core.Entity
{
    using System;

    /// <summary>
    /// Provides information about Lookup Details
    /// </summary>
    public class LookupDetails:LookupMaster
    {
        /// <summary>
        /// Gets or sets LookupDetails id.
        /// </summary>
        /// <value>
        /// The LookupDetails id.
        /// </value>
        public int LookupDetailsId { get; set; }
    
        /// <summary>
        /// Gets or sets foriegn key for LookupMaster.
        /// </summary>
        /// <value>
        /// The LookupMaster id.
        /// </value>
        public int LookupMasterId { get; set; }

        /// <summary>
        /// Gets or sets culture.
        /// </summary>
        /// <value>
        /// The culture.
        /// </value>
        public string Culture { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets displayText.
        /// </summary>
        /// <value>
        /// The displayText.
        /// </value>
        public string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets printText.
        /// </summary>
        /// <value>
        /// The printText.
        /// </value>
        public string PrintText { get; set; }

        /// <summary>
        /// Gets or sets Sequence.
        /// </summary>
        /// <value>
        /// The Sequence.
        /// </value>
        public int? Sequence { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the default.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is the default; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets CreatedDate.
        /// </summary>
        /// <value>
        /// The createdDate.
        /// </value>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets UpdatedDate.
        /// </summary>
        /// <value>
        /// The UpdatedDate.
        /// </value>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets DeletedDate.
        /// </summary>
        /// <value>
        /// The DeletedDate.
        /// </value>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// Gets or sets Revision.
        /// </summary>
        /// <value>
        /// The Revision.
        /// </value>
        public int? Revision { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleted { get; set; }
    }
}
