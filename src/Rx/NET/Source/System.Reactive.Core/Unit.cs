/*
 * Declares an empty struct with no fields, so all its instances are alike.
 */
namespace System.Reactive
{
    public struct Unit
    {
    }
}
