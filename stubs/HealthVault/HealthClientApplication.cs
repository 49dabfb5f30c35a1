// Stand-in for the HealthVault SDK's connection classes. The HealthVault service is gone: no
// person has authorized the application, searches find nothing, and items handed in are sent
// nowhere.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Health
{
    /// <summary>
    /// The desktop application registered with the service.
    /// </summary>
    public class HealthClientApplication
    {
        private HealthClientApplication()
        {
            this.ApplicationConnection = new ApplicationConnection();
        }

        public ApplicationConnection ApplicationConnection { get; private set; }

        /// <summary>
        /// The service addresses lead nowhere.
        /// </summary>
        public static HealthClientApplication Create(Guid applicationId, Guid masterApplicationId, Uri shellUrl, Uri healthServiceUrl)
        {
            return new HealthClientApplication();
        }

        public ApplicationInfo GetApplicationInfo()
        {
            return new ApplicationInfo();
        }

        /// <summary>
        /// Nothing to start: there is no service to create the application on.
        /// </summary>
        public void StartApplicationCreationProcess()
        {
        }

        /// <summary>
        /// Nothing to start: there is no service where a person could authorize the application.
        /// </summary>
        public void StartUserAuthorizationProcess()
        {
        }

        public HealthClientAuthorizedConnection CreateAuthorizedConnection(Guid personId)
        {
            return new HealthClientAuthorizedConnection(personId);
        }
    }

    public class ApplicationInfo
    {
    }

    public class ApplicationConnection
    {
        /// <summary>
        /// No one has authorized the application, so the list is empty.
        /// </summary>
        public IList<PersonInfo> GetAuthorizedPeople()
        {
            return new List<PersonInfo>();
        }
    }

    public class HealthClientAuthorizedConnection
    {
        public HealthClientAuthorizedConnection(Guid personId)
        {
        }
    }

    public class PersonInfo
    {
        public PersonInfo()
        {
            this.AuthorizedRecords = new Dictionary<Guid, HealthRecordInfo>();
        }

        public Guid PersonId { get; set; }

        public Dictionary<Guid, HealthRecordInfo> AuthorizedRecords { get; private set; }

        public HealthRecordInfo SelectedRecord { get; set; }
    }

    public class HealthRecordInfo
    {
        public Guid Id { get; set; }
    }

    /// <summary>
    /// One person's record.
    /// </summary>
    public class HealthRecordAccessor
    {
        public HealthRecordAccessor(HealthClientAuthorizedConnection connection, Guid id)
        {
        }

        public HealthRecordSearcher CreateSearcher()
        {
            return new HealthRecordSearcher();
        }

        /// <summary>
        /// Sent nowhere: there is no service.
        /// </summary>
        public void NewItem(HealthRecordItem item)
        {
        }

        /// <summary>
        /// Sent nowhere: there is no service.
        /// </summary>
        public void NewItems(IList<HealthRecordItem> items)
        {
        }

        /// <summary>
        /// Nothing to remove: no authorization is held anywhere.
        /// </summary>
        public void RemoveApplicationAuthorization()
        {
        }
    }

    public class HealthRecordFilter
    {
        public HealthRecordFilter(Guid typeId)
        {
        }
    }

    public class HealthRecordSearcher
    {
        public HealthRecordSearcher()
        {
            this.Filters = new List<HealthRecordFilter>();
        }

        public List<HealthRecordFilter> Filters { get; private set; }

        /// <summary>
        /// One collection for each filter, in the filters' order; each is empty, as no record
        /// holds anything.
        /// </summary>
        public ReadOnlyCollection<HealthRecordItemCollection> GetMatchingItems()
        {
            var matches = new List<HealthRecordItemCollection>();
            foreach (HealthRecordFilter filter in this.Filters)
            {
                matches.Add(new HealthRecordItemCollection());
            }
            return matches.AsReadOnly();
        }
    }

    public class HealthRecordItemCollection : Collection<HealthRecordItem>
    {
    }

    /// <summary>
    /// Base of every item type.
    /// </summary>
    public abstract class HealthRecordItem
    {
        protected HealthRecordItem()
        {
            this.CommonData = new CommonItemData();
        }

        public CommonItemData CommonData { get; private set; }
    }

    public class CommonItemData
    {
        public string Note { get; set; }
    }
}
