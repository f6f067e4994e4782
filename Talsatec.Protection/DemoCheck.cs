/*
 * The start's demo check: Talsatec.Protection.DemoProtect.Check run on the program's folder,
 * where micCall.exe lies. It grants nothing by itself.
 */
using System.Windows.Forms;

namespace DemoProtect
{
    public static class DemoCheck
    {
        public static bool Check()
        {
            return Talsatec.Protection.DemoProtect.Check(Application.StartupPath);
        }
    }
}
