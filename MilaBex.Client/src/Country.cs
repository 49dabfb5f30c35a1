/*
 * Stores two strings, Name1 and Capital, through settable properties backed by private fields,
 * with no validation.
 */
using System.Windows.Controls;

namespace MilaBex.Client
{
    public class Country
    {
        private string name1;
        private string capital;

        public string Name1 { get => name1; set => name1 = value; }
        public string Capital { get => capital; set => capital = value; }
    }
}
