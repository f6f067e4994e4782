/*
 * Test helpers: reading a private field, clicking a private menu item, and letting the window's
 * messages run. Windows Forms under Mono is used from one test at a time.
 */
using System.Linq;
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

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(owner, args);
        }

        /// <summary>
        /// A shown main window holding one text item for each title, as captures add them.
        /// </summary>
        public static frmElvoFen WindowWithItems(params string[] titles)
        {
            frmElvoFen window = new frmElvoFen("");
            window.Show();
            foreach (string title in titles)
                Call(window, "AddItem", new C_CaptureItemData(title, title + " text", System.DateTime.Now, "src"), "");
            Pump();
            return window;
        }

        public static C_CapturedCollection Items(frmElvoFen window)
        {
            return Get<C_CapturedCollection>(window, "mCapturedCollection");
        }

        public static void Click(object owner, string menuItem)
        {
            object item = Get<object>(owner, menuItem);
            if (item is ToolStripItem)
                ((ToolStripItem)item).PerformClick();
            else
                ((Button)item).PerformClick();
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
