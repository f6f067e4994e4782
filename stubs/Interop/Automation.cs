/*
 * Stand-in for UI Automation (System.Windows.Automation, UIAutomationClient), which Mono lacks and
 * which needs Windows' accessibility tree. The desktop root here has no children and no element
 * supports a pattern, so every search finds nothing and C_Capture falls back to its labels.
 */
using System;

namespace System.Windows.Automation
{
    /// <summary>
    /// Imitates the UI Automation types that ElvoFen uses, with no live accessibility tree behind
    /// them.
    /// </summary>
    public enum TreeScope { Element = 1, Children = 2, Descendants = 4 }

    public class AutomationProperty
    {
    }

    public class AutomationPattern
    {
    }

    public class Condition
    {
    }

    public class PropertyCondition : Condition
    {
        public PropertyCondition(AutomationProperty property, object value)
        {
        }
    }

    public class ControlType
    {
        public static readonly ControlType Edit = new ControlType();
        public static readonly ControlType TitleBar = new ControlType();
    }

    public class CacheRequest
    {
        private class Activation : IDisposable
        {
            public void Dispose()
            {
            }
        }

        public void Add(AutomationProperty property)
        {
        }

        public IDisposable Activate()
        {
            return new Activation();
        }
    }

    public class ValuePattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern();

        public struct ValuePatternInformation
        {
            public string Value { get; set; }
        }

        public ValuePatternInformation Current { get; set; }
    }

    public class AutomationElement
    {
        public static readonly AutomationProperty ClassNameProperty = new AutomationProperty();
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty();
        public static readonly AutomationProperty ProcessIdProperty = new AutomationProperty();

        public struct AutomationElementInformation
        {
            public int NativeWindowHandle { get; set; }
            public string Name { get; set; }
        }

        private AutomationElement(IntPtr handle)
        {
            Current = new AutomationElementInformation { NativeWindowHandle = (int)handle, Name = string.Empty };
        }

        public AutomationElementInformation Current { get; private set; }

        public static AutomationElement RootElement
        {
            // Gives a new element with a zero handle and an empty name on each read, unlike UI
            // Automation, whose root is the desktop element.
            get { return new AutomationElement(IntPtr.Zero); }
        }

        public static AutomationElement FromHandle(IntPtr handle)
        {
            return new AutomationElement(handle);
        }

        /// <summary>
        /// No element has children here, so nothing is found.
        /// </summary>
        public AutomationElement FindFirst(TreeScope scope, Condition condition)
        {
            return null;
        }

        public object GetCurrentPattern(AutomationPattern pattern)
        {
            // Every pattern is refused here, where UI Automation throws this only for a pattern
            // the element does not support.
            throw new InvalidOperationException("Unsupported pattern.");
        }
    }
}
