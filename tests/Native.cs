using System.Text;

/// <summary>
/// C strings for the tests: Z("abc") is the bytes of "abc" and a terminator, to pin with fixed.
/// </summary>
internal static unsafe class Native
{
    internal static byte[] Z(string text)
    {
        return Encoding.ASCII.GetBytes(text + "\0");
    }

    internal static string Text(void* str)
    {
        return new string((sbyte*)str);
    }
}
