/*
 * Plain data holder that pairs a shown text with a stored value and a default flag; each property
 * reads and writes its own backing field without any checks.
 */
namespace MilaBex.Core.Entity
{
    public class ComboBoxValues
    {
        private string _DisplayMemeber;

        public string DisplayMember
        {
            get { return this._DisplayMemeber; }
            set { this._DisplayMemeber = value; }
        }

        private string _ValueMember;

        public string ValueMember
        {
            get { return this._ValueMember; }
            set { this._ValueMember = value; }
        }

        private bool _IsDefualt;

        public bool IsDefualt
        {
            get { return this._IsDefualt; }
            set { this._IsDefualt = value; }
        }
    }
}
