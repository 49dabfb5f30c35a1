/*
 * Plain data holder that pairs a name and display text with an image string, each kept in a
 * private field behind a get/set property.
 */
namespace MilaBex.Core.Entity
{
    public class ComboBoxImage
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }


        private string _image;
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }
    }
}
