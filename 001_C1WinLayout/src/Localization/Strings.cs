/*
 * Holds the menu entries' texts as compile-time constants, grouped in a nested class by the menu
 * that shows them.
 */
namespace C1.Win.Layout.Localization
{
    internal static class Strings
    {
        /// <summary>The texts of the tool icon's menu.</summary>
        internal static class ContextMenu
        {
            internal const string Maximize = "Maximize";
            internal const string Restore = "Restore";
            internal const string Hide = "Hide";
            internal const string ShowAll = "Show all";
        }
    }
}
