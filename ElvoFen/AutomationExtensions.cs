/*
 * Finds a direct child of a UI Automation element by process or by any condition; C_Capture uses
 * it to reach a reader's or a browser's top-level window under the desktop root.
 */
using System.Windows.Automation;

namespace ElvoFen
{
    public static class AutomationExtensions
    {
        /// <summary>
        /// Returns the first child of element owned by the process, or null.
        /// </summary>
        public static AutomationElement FindChildByProcessId(AutomationElement element, int pid)
        {
            return FindChildByCondition(element, new PropertyCondition(AutomationElement.ProcessIdProperty, pid));
        }

        /// <summary>
        /// Returns the first child of element that meets condition, or null.
        /// </summary>
        public static AutomationElement FindChildByCondition(AutomationElement element, Condition condition)
        {
            return element.FindFirst(TreeScope.Children, condition);
        }
    }
}
