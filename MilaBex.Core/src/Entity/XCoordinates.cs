/*
 * Pairs a DateTime value with its x position as a double.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class XCoordinates
    {
        public DateTime value;
        public double x;
    }
}
