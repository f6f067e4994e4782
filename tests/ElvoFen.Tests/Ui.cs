/*
 * Test helpers: reading a private field, clicking a private menu item, and letting the window's
 * messages run. Windows Forms under Mono is used from one test at a time.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElvoFen.Tests
{
    internal static class Ui
    {
        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        public static void Click(object owner, string menuItem)
        {
            Get<ToolStripItem>(owner, menuItem).PerformClick();
            Pump();
        }

        public static void Pump(int times = 5)
        {
            for (int i = 0; i < times; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
