/*
 * Tests for the bounded output stream in Module1 (COutStream). Each test points a stream at a
 * stackalloc buffer with InitStream, chains writer calls, and reads the text back up to
 * GetCurrentPosition. Writers return the stream pointer, so one call can take another's result as
 * its stream, as WriteChar and Bar are used here to put a separator before the next field. Out
 * packs its string arguments into one pinned block and gives the writer a pointer to each piece.
 * Overflow is seen through OutStream_GetFlag and a position that stops at the buffer's capacity.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class OutStreamTests
{
    /// <summary>
    /// z[i] points at the i-th text passed to Out, each ending in its own terminator.
    /// </summary>
    delegate void Writer(COutStream* s, sbyte** z);

    // a 128-byte stream; z[i] = texts[i]
    static string Out(Writer write, params string[] texts)
    {
        COutStream s;
        sbyte* buf = stackalloc sbyte[128];
        // One slot more than there are texts is allocated; the loop below fills only texts.Length
        // of them.
        sbyte** z = stackalloc sbyte*[texts.Length + 1];
        // Joining with "\0" and Z's own terminator gives every text a terminator inside one pinned
        // array; for "abcdef", "ab" the bytes are "abcdef\0ab\0".
        fixed (byte* p = Native.Z(string.Join("\0", texts)))
        {
            // at moves on by each text's length plus its terminator, so for "abcdef", "ab" z[0] is
            // at offset 0 and z[1] at offset 7.
            for (int i = 0, at = 0; i < texts.Length; at += texts[i++].Length + 1)
            {
                z[i] = (sbyte*)p + at;
            }
            Module1.InitStream(&s, buf, 128);
            // The writer runs inside fixed because z points into the pinned array, which may move
            // once the block ends.
            write(&s, z);
        }
        // The buffer is not terminated; only the bytes before the current position are stream
        // text.
        return new string(buf, 0, (int)Module1.GetCurrentPosition(&s));
    }

    /// <summary>
    /// Writes a '|' and returns the same stream, so it can stand in for the stream argument of the
    /// next writer.
    /// </summary>
    static COutStream* Bar(COutStream* s)
    {
        return Module1.WriteChar(s, (sbyte)'|');
    }

    // A date as the list window writes it, fields, a number; a short buffer cuts and flags.
    [Fact]
    public void WritesFieldsAndFlagsOverflow()
    {
        COutStream s;
        sbyte* buf = stackalloc sbyte[32];
        Module1.InitStream(&s, buf, 32);
        // A null separator puts one space between date and time, 19 characters in all.
        Module1.DispDateAndTimeEU(&s, 5, 3, 2024, null, 7, 8, 9);
        fixed (byte* pkg = Native.Z("pkg"), empty = Native.Z(""))
        {
            // Width 6 is more than the 3 characters of "pkg", so three spaces go before it.
            Module1.WriteString(&s, (sbyte*)pkg, 6);
            // An empty string adds no characters.
            Module1.WriteString(&s, (sbyte*)empty);
            // WriteChar returns the stream, so the hex digits follow the ':' directly.
            Module1.WriteHex(Module1.WriteChar(&s, (sbyte)':'), 0xBEEF);
            // 30 of 32 bytes are used, so the flag is not yet set.
            Assert.False(Module1.OutStream_GetFlag(&s));
            // Only 2 bytes are left, so the write is cut to "pk" and the flag is set.
            Module1.WriteString(&s, (sbyte*)pkg);
        }
        // 19 + 6 + 1 + 4 = 30: 2 of "pkg" fit
        Assert.Equal("05/03/2024 07:08:09   pkg:BEEFpk", new string(buf, 0, 32));
        // The position stops at the capacity, 32, not at the 33 the whole text would need.
        Assert.Equal(32u, Module1.GetCurrentPosition(&s));
        Assert.True(Module1.OutStream_GetFlag(&s));
    }

    // Width 0: all; smaller: cut; negative: pad right; positive: pad left. Raw the same.
    [Fact]
    public void StringFieldWidths()
    {
        // Traced: width 0 gives all of "abcdef"; -3 cuts it to "abc"; -5 gives "ab" and three
        // spaces; 5 gives three spaces and "ab". The raw writer with 4 gives "abcd", with -4 "ab
        // ", with 4 "  ab".
        Assert.Equal("abcdef|abc|ab   |   ab#abcdef|abcd|ab  |  ab", Out((s, z) =>
        {
            Module1.WriteString(s, z[0], 0);
            Module1.WriteString(Bar(s), z[0], -3);
            Module1.WriteString(Bar(s), z[1], -5);
            Module1.WriteString(Bar(s), z[1], 5);
            Module1.WriteStringRaw(Module1.WriteChar(s, (sbyte)'#'), z[0]);
            Module1.WriteStringRaw(Bar(s), z[0], 4);
            Module1.WriteStringRaw(Bar(s), z[1], -4);
            Module1.WriteStringRaw(Bar(s), z[1], 4);
        }, "abcdef", "ab"));
    }

    // Number width = minimum digits (sign apart), 0 in width 0 is empty, hex uppercase; -2^63, 2^64 - 1.
    [Fact]
    public void NumbersWithWidths()
    {
        // " -005" is width 5 and minimum 3 digits: "005", its sign, and one space before. "00FF  "
        // is 4 digits padded on the right to 6. WriteUInt(0, 0, 0) writes nothing, which is the
        // empty field between the two bars.
        Assert.Equal(" -005|0|-2147483648|4294967295||ABCDEF|00FF  ", Out((s, z) =>
        {
            Module1.WriteInt(s, -5, 5, 3);
            Module1.WriteInt(Bar(s), 0);
            Module1.WriteInt(Bar(s), int.MinValue);
            Module1.WriteUInt(Bar(s), uint.MaxValue);
            Module1.WriteUInt(Bar(s), 0, 0, 0);
            Module1.WriteHex(Bar(s), 0xABCDEF);
            Module1.WriteHex(Bar(s), 0xFF, -6, 4);
        }));
        // WriteInt64(-1, 4) is one digit and a sign padded on the left to width 4.
        Assert.Equal("-9223372036854775808|18446744073709551615|FFFFFFFFFFFFFFFF|001F  |  -1", Out((s, z) =>
        {
            Module1.WriteInt64(s, long.MinValue);
            Module1.WriteUInt64(Bar(s), ulong.MaxValue);
            Module1.WriteHex64(Bar(s), ulong.MaxValue);
            Module1.WriteHex64(Bar(s), 0x1F, -6, 4);
            Module1.WriteInt64(Bar(s), -1, 4);
        }));
    }

    // MAC: 17 characters, padded past 17; n octets; IPv4 (host-order) unpadded or 3-digit; IPv6 full.
    [Fact]
    public void Addresses()
    {
        byte[] mac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0xFE };
        cIP_Addr v4, v6;
        cIP_Addr* a = &v4;
        cIP_Addr* b = &v6;
        uint host = 0xC0A80114;
        Module1.IPAddr_SetIPv4(a, &host);
        Module1.IPAddr_InitIPv6(b);
        // The first four bytes and byte 15 of the address are set directly; all the rest stays
        // zero from IPAddr_InitIPv6, so the text shows six "0000" groups.
        Marshal.Copy(new byte[] { 0x20, 1, 0x0D, 0xB8 }, 0, (IntPtr)b, 4);
        ((byte*)b)[15] = 1;
        fixed (byte* v = mac)
        {
            byte* m = v;
            // Width 18 puts one space before the 17 characters and -18 one after; width 5 is less
            // than 17 and still writes all of them. DispHwAddress writes 3 octets from m + 2, and
            // with 0 octets it writes nothing.
            Assert.Equal(" 00-1A-2B-3C-4D-FE|00-1A-2B-3C-4D-FE |00-1A-2B-3C-4D-FE|2B-3C-4D||", Out((s, z) =>
            {
                Module1.WriteMacAddress(s, (cMAC_Addr*)m, 18);
                Module1.DispMacAddress(Bar(s), m, -18);
                Module1.WriteMacAddress(Bar(s), (cMAC_Addr*)m, 5);
                Module1.DispHwAddress(Bar(s), m + 2, 3);
                Module1.DispHwAddress(Bar(s), m, 0);
                // The final Bar makes the empty last field show as a trailing '|'.
                Bar(s);
            }));
        }
        // WriteIpAddress with width 17 and true writes each octet as 3 digits, 15 characters, with
        // two spaces before. DispIpAddress with 1 gives the same 3-digit form for 10.0.0.1.
        Assert.Equal("192.168.1.20|  192.168.001.020|010.000.000.001|2001:0DB8:0000:0000:0000:0000:0000:0001", Out((s, z) =>
        {
            Module1.WriteIpAddress(s, a);
            Module1.WriteIpAddress(Bar(s), a, 17, true);
            Module1.DispIpAddress(Bar(s), 0x0A000001, 1);
            Module1.WriteIpAddress(Bar(s), b);
        }));
    }

    // EU dd/mm/yyyy, ISO 8601 yyyy-mm-dd, separator or space; sTM fields as stored; zones.
    [Fact]
    public void DatesTimesAndZones()
    {
        sTM tm;
        sTM* t = &tm;
        int* f = (int*)t;
        // Ints are set by index: 1 second, 2 minute, 3 hour, 4 day, 5 month, 6 year. The expected
        // text shows month 3 and year 2024 written as stored, with no offset added. Index 0 is
        // left unset.
        f[1] = 9; f[2] = 8; f[3] = 7; f[4] = 5; f[5] = 3; f[6] = 2024;
        // z[0] is " - ", the EU separator, and z[1] is "T", the ISO separator; the calls on t pass
        // null and get a space.
        Assert.Equal("05/03/2024 - 07:08:09|2024-03-05T07:08:09|05/03/2024 07:08:09|2024-03-05 07:08:09", Out((s, z) =>
        {
            Module1.DispDateAndTimeEU(s, 5, 3, 2024, z[0], 7, 8, 9);
            Module1.DispDateAndTimeISO8601(Bar(s), 2024, 3, 5, z[1], 7, 8, 9);
            Module1.DispDateAndTimeEU(Bar(s), t, null);
            Module1.DispDateAndTimeISO8601(Bar(s), t, null);
        }, " - ", "T"));
        // -19800 s = -5 h 30 min; 6300 s = 1 h 45 min
        Assert.Equal("-05:30|Z|+01:45", Out((s, z) =>
        {
            Module1.DispZoneISO8601(s, -19800);
            // An offset of 0 is written as "Z", not "+00:00".
            Module1.DispZoneISO8601(Bar(s), 0);
            Module1.DispZoneISO8601(Bar(s), 6300);
        }));
    }

    // Centered: (8 - 3) / 2 = 2 before, 3 after, text clamped; padding: 3 + 1 + 2 + 1 of 10 - 1, fill 3.
    // Cause,diag in hex; '*' mask or spaces; length-prefixed vector; sign 0xFF is '-'.
    [Fact]
    public void PaddedStringsAndFields()
    {
        // vectors "xyz" and empty, then offsets sign, hour, minute: -05:30, +01:00
        byte[] bytes = { 3, (byte)'x', (byte)'y', (byte)'z', (byte)'!', 0, (byte)'x', 0xFF, 5, 30, 0, 1, 0 };
        fixed (byte* v = bytes)
        {
            byte* pv = v;
            Assert.Equal("**abc***|abcd|... ab ...|1F,0A|****|   |xyz|-05:30|+01:00", Out((s, z) =>
            {
                // "abcdef" in width 4 is cut to "abcd" and gets no fill.
                Module1.DispStringCentered(s, z[0], 8, (sbyte)'*');
                Module1.DispStringCentered(Bar(s), z[1], 4, (sbyte)'*');
                Module1.DispStringWithPadding(Bar(s), z[2], (sbyte)'.', 3, 10);
                Module1.DispCauseAndDiag(Bar(s), 0x1F, 0x0A);
                // The second argument chooses the fill: 1 gives four '*', 0 gives three spaces.
                Module1.DispMaskedPassword(Bar(s), 1, 4);
                Module1.DispMaskedPassword(Bar(s), 0, 3);
                // The length byte 3 limits the output to "xyz"; the '!' after it is not written.
                Module1.DispVector(Bar(s), pv);
                // These calls take no Bar: the vector at pv + 5 has length 0 and the null vector
                // writes nothing, so "xyz" and the next '|' touch.
                Module1.DispVector(s, pv + 5);
                Module1.DispVector(s, null);
                // pv + 7 holds sign 0xFF, hour 5, minute 30, giving "-05:30"; pv + 10 holds 0, 1,
                // 0, giving "+01:00".
                Module1.DispTimeOffset(Bar(s), (sTZOFFSET*)(pv + 7));
                Module1.DispTimeOffset(Bar(s), (sTZOFFSET*)(pv + 10));
            }, "abc", "abcdef", "ab"));
        }
    }

    // TruncateAtChars cuts at the first listed character, clears the flag; AttachBuffer restarts.
    [Fact]
    public void TruncateAttachAndNoBuffer()
    {
        COutStream s;
        sbyte* buf = stackalloc sbyte[13];
        sbyte* other = stackalloc sbyte[5];
        // 13 bytes are allocated but the stream is given 12.
        Module1.InitStream(&s, buf, 12);
        fixed (byte* p = Native.Z("key=value;xyz"), stop = Native.Z(";="), none = Native.Z("#"))
        {
            // The text has 13 characters, so 12 fit and the flag is set.
            Module1.WriteStringRaw(&s, (sbyte*)p);
            Assert.True(Module1.OutStream_GetFlag(&s));
            // "#" occurs nowhere and a null set is given, so neither call changes anything and the
            // position stays 12.
            Module1.TruncateAtChars(&s, (sbyte*)none);
            Module1.TruncateAtChars(&s, null);
            Assert.Equal(12u, Module1.GetCurrentPosition(&s));
            // '=' at index 3 comes before ';' at index 9, so the stream is cut to "key", 3
            // characters.
            Module1.TruncateAtChars(&s, (sbyte*)stop);
            Assert.Equal(3u, Module1.GetCurrentPosition(&s));
            Assert.False(Module1.OutStream_GetFlag(&s));
            Module1.WriteString(&s, (sbyte*)p);
            // AttachBuffer starts again at position 0 of other, with capacity 5; whatever the
            // WriteString before it put in buf plays no part.
            Module1.AttachBuffer(&s, other, 5);
            Module1.WriteRepeated(Module1.WriteInt(&s, 42), (sbyte)'-', 3);
            // "42---" fills all 5 bytes exactly, and the flag stays clear, so a write that just
            // fits does not set it.
            Assert.Equal("42---", new string(other, 0, 5));
            Assert.False(Module1.OutStream_GetFlag(&s));
            // With no buffer the position stays 0, and after the write and the truncation the flag
            // ends up set.
            Module1.InitStream(&s);
            Module1.WriteString(&s, (sbyte*)p);
            Module1.TruncateAtChars(&s, (sbyte*)stop);
            Assert.Equal(0u, Module1.GetCurrentPosition(&s));
            Assert.True(Module1.OutStream_GetFlag(&s));
        }
    }
}
