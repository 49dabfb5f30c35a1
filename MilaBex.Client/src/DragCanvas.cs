/*
 * A Canvas subclass that adds nothing beyond an empty static constructor.
 */
using System.Windows.Controls;

namespace MilaBex.Client
{
    public class DragCanvas : Canvas
    {
        #region Constructors
        static DragCanvas()
        {
        }
        #endregion Constructors
    }
}
