/*
 * Pairs a decimal value with its y position as a double.
 */
namespace MilaBex.Core.Entity
{
    public class YCoordinates
    {
        public decimal value;
        public double y;
    }
}
