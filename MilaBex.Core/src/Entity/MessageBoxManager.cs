/*
 * Declares an empty public class in the entity namespace with no members.
 */
using System.Windows.Forms;

namespace MilaBex.Core.Entity
{
    public class MessageBoxManager
    {
    }
}
