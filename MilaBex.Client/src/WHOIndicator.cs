/*
 * Plain data holder pairing an integer value with a line brush and a decimal BMI value.
 */
using System.Windows.Media;

namespace MilaBex.Client
{
    public class WHOIndicator
    {
        public int value { get; set; }
        public Brush lineColor { get; set; }
        public decimal valueBMI { get; set; }
    }
}
