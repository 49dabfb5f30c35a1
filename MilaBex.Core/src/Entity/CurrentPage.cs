
/*
 * Records the current page as a name held as any object, together with its Enums.PageType.
 */
namespace MilaBex.Core.Entity
{
    public class CurrentPage
    {
        private object _PageName;
        private Enums.PageType _PageType;

        public object PageName
        {
            get { return _PageName; }
            set { _PageName = value; }
        }

        public Enums.PageType PageType
        {
            get { return _PageType; }
            set { _PageType = value; }
        }
    }
}
