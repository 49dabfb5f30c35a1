/*
 * Plain data record for a device class holding an id, name, display text, sort sequence, creation
 * date, deletion flag and image string. Besides the empty constructor, a copy constructor
 * duplicates these seven values from another instance.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class DeviceClasses
    {
        private int _deviceClassId;
        public int DeviceClassId
        {
            get { return _deviceClassId; }
            set { _deviceClassId = value; }
        }

        private string _deviceClassName;
        public string DeviceClassName
        {
            get { return _deviceClassName; }
            set { _deviceClassName = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        private int _sequence;
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        private DateTime? _createdDate;
        public DateTime? CreatedDate
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        /// <summary>
        /// This flag is non-nullable, so a new instance starts as not deleted (false).
        /// </summary>
        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        private string _image;
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }


        public DeviceClasses()
        {
        }

        /// <summary>
        /// Values are copied through the setters, and the strings are shared rather than cloned. A
        /// null argument throws NullReferenceException on the first read. A Devices argument
        /// supplies its base-class values, not the members it hides with new.
        /// </summary>
        public DeviceClasses(DeviceClasses from)
        {
            DeviceClassId = from.DeviceClassId;
            DeviceClassName = from.DeviceClassName;
            Text = from.Text;
            Sequence = from.Sequence;
            CreatedDate = from.CreatedDate;
            Image = from.Image;
            IsDeleted = from.IsDeleted;

        }
    }
}
