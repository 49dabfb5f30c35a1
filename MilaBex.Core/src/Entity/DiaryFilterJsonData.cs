/*
 * Pairs a patient id with two forms of that patient's filter: a raw string and a DiaryFilter
 * object. Nothing here converts between them or keeps them consistent.
 */
namespace MilaBex.Core.Entity
{
    public class DiaryFilterJsonData
    {
        private int userId;

        public int PatientId
        {
            get { return userId; }
            set { userId = value; }
        }

        private string filterData;

        public string FilterData
        {
            get { return filterData; }
            set { filterData = value; }
        }

        private DiaryFilter userFilterData;

        public DiaryFilter UserFilterData
        {
            get { return userFilterData; }
            set { userFilterData = value; }
        }
    }
}
