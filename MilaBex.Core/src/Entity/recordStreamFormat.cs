/*
 * Holds one stored reading as a header byte and eight int fields: systolic, diastolic and pulse
 * rate, then month, day, hour, minute and year. The public names carry a digit prefix from 1 to 9
 * that matches the field order; the private fields do not. No range checks are made, so any int is
 * kept.
 */
namespace MilaBex.Core.Entity
{
    public class recordStreamFormat
    {
        private byte _header;

        public byte _1header
        {
            get { return this._header; }
            set { this._header = value; }
        }
        private int _systolic;

        public int _2systolic
        {
            get { return this._systolic; }
            set { this._systolic = value; }
        }
        private int _diastolic;

        public int _3diastolic
        {
            get { return this._diastolic; }
            set { this._diastolic = value; }
        }
        private int _pulseRate;

        public int _4pulseRate
        {
            get { return this._pulseRate; }
            set { this._pulseRate = value; }
        }
        /// <summary>
        /// The date parts are separate ints, not a DateTime, so an impossible date such as month 13
        /// is stored as given.
        /// </summary>
        private int _month;

        public int _5month
        {
            get { return this._month; }
            set { this._month = value; }
        }
        private int _day;

        public int _6day
        {
            get { return this._day; }
            set { this._day = value; }
        }
        private int _hour;

        public int _7hour
        {
            get { return this._hour; }
            set { this._hour = value; }
        }
        private int _minute;

        public int _8minute
        {
            get { return this._minute; }
            set { this._minute = value; }
        }
        private int _year;

        public int _9year
        {
            get { return this._year; }
            set { this._year = value; }
        }
    }
}
