/*
 * Stand-in for the Office core interop types (Microsoft.Office.Core), which no package registry
 * serves: the tri-state value that the Word and PowerPoint calls take.
 */
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}
