/*
 * Routed event data carrying an email address and whether it was verified.
 */
using System.Windows;

namespace MilaBex.Client
{
    public class ChangePageEventArgs : RoutedEventArgs
    {

        public bool IsEmailVarified { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Leaves RoutedEvent unset, so callers must assign it before raising.
        /// </summary>
        public ChangePageEventArgs() : base() {

        }
    }
}
