namespace MilaBex.Core.Entity
{
    using System;

    /// <summary>
    /// Provides information about Lookup Master
    /// </summary>
    public class LookupMaster
    {
        /// <summary>
        /// Gets or sets LookupMaster id.
        /// </summary>
        /// <value>
        /// The LookupMaster id.
        /// </value>
        public int LookupMasterId { get; set; }

        /// <summary>
        /// Gets or sets LookupMaster name.
        /// </summary>
        /// <value>
        /// The LookupMaster name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets valueFormat of a lookup.
        /// </summary>
        /// <value>
        /// The ValueFormat.
        /// </value>
        public string ValueFormat { get; set; }

        /// <summary>
        /// Gets or sets LookupMaster's created date.
        /// </summary>
        /// <value>
        /// The created date.
        /// </value>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets LookupMaster's updated date.
        /// </summary>
        /// <value>
        /// The updated date.
        /// </value>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets LookupMaster's deleted date.
        /// </summary>
        /// <value>
        /// The deleted date.
        /// </value>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// Gets or sets LookupMasters revision.
        /// </summary>
        /// <value>
        /// The revision.
        /// </value>
        public int Revision { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is deleted; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleted { get; set; }
    }
}
