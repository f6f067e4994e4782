/*
 * CaptureItem imports ElvoFen.Properties; the program keeps no generated resources or settings
 * there, so the namespace holds nothing.
 */
namespace ElvoFen.Properties
{
}
