// Stand-in: managed replacements for the Microsoft C runtime functions that glibc, which is
// msvcrt.dll under Mono, does not have (strupr, memicmp, filelength) or has with a 64-bit long (atol).
using System.Runtime.InteropServices;

internal partial class Module1
{
    [DllImport("libc.so.6", CallingConvention = CallingConvention.Cdecl)]
    private static extern long lseek(int fd, long offset, int whence);

    [DllImport("libc.so.6", CallingConvention = CallingConvention.Cdecl)]
    private unsafe static extern long strtol(sbyte* str, sbyte** end, int radix);

    /// <summary>
    /// Upper-cases the ASCII letters of the string in place and returns it.
    /// </summary>
    internal unsafe static sbyte* strupr(sbyte* str)
    {
        for (sbyte* p = str; *p != 0; p++)
        {
            if (*p >= 'a' && *p <= 'z')
            {
                *p = (sbyte)(*p - 32);
            }
        }

        return str;
    }

    /// <summary>
    /// Compares count bytes with ASCII letters folded to lower case: negative, 0 or positive.
    /// </summary>
    internal unsafe static int memicmp(void* buf1, void* buf2, uint count)
    {
        byte* a = (byte*)buf1;
        byte* b = (byte*)buf2;
        for (uint i = 0; i < count; i++)
        {
            int ca = (a[i] >= 'A' && a[i] <= 'Z') ? a[i] + 32 : a[i];
            int cb = (b[i] >= 'A' && b[i] <= 'Z') ? b[i] + 32 : b[i];
            if (ca != cb)
            {
                return ca - cb;
            }
        }

        return 0;
    }

    /// <summary>
    /// The length of the open file: seeks to its end and back to where it was; -1 on error.
    /// </summary>
    internal static int filelength(int fd)
    {
        long position = lseek(fd, 0, 1);
        long length = lseek(fd, 0, 2);
        lseek(fd, position, 0);
        return (int)length;
    }

    /// <summary>
    /// msvcrt's atol, whose long is 32-bit: the decimal number, LONG_MAX or LONG_MIN past that range.
    /// </summary>
    internal unsafe static int atol(sbyte* str)
    {
        long value = strtol(str, null, 10);
        return value > int.MaxValue ? int.MaxValue : value < int.MinValue ? int.MinValue : (int)value;
    }
}
