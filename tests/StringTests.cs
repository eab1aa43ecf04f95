/*
 * Tests for Module1's C-string helpers: character-set checks, numeric parsing and formatting,
 * netmask and IP range checks, DLCI decoding, wildcard compares, CTI routing strings and macros,
 * search, replace, trim and quoted-printable decoding, and checks on signed float values. The
 * private delegates give each group of native signatures one type, so a method group or lambda can
 * go to a shared helper. The helper pins terminated input with Native.Z, makes the call, and gives
 * back a managed result: a bool with the possibly changed text, null for a failed parse or output,
 * or an offset with -1 for no match.
 */
using System.Text;
using Xunit;
using static Module1;

public unsafe class StringTests
{
    /// <summary>
    /// Every delegate here is the common shape of a group of Module1 functions, so each group can
    /// share one helper.
    /// </summary>
    private delegate bool Chk(sbyte* s);
    private delegate bool ChkLen(sbyte* s, int len);
    /// <summary>
    /// T must be unmanaged so the helper can take the address of a local T and pass it as T*.
    /// </summary>
    private delegate bool Parse<T>(sbyte* s, T* v) where T : unmanaged;
    private delegate int CmpFn(sbyte* pattern, sbyte* s, int lp, int ls, bool sensitive);
    private delegate sbyte* Find(sbyte* s1, uint l1, sbyte* s2, uint l2);
    private delegate void Dst(sbyte* src, sbyte* dst, uint size);
    private delegate bool Out(sbyte* dst, int size);
    private delegate bool Rep(sbyte* s, sbyte* key, sbyte* with, sbyte* dst, uint size);
    private delegate bool Flt(cCX32_SIGFLTVAL* c);

    // f on s in a 32-byte buffer; then the buffer's text.
    private static (bool, string) Run(Chk f, string s)
    {
        // The zero-filled 32-byte buffer keeps inputs of up to 31 bytes terminated, and gives
        // checkers that change the text in place room to do so.
        byte[] b = new byte[32];
        Encoding.ASCII.GetBytes(s).CopyTo(b, 0);
        fixed (byte* p = b)
        {
            // The text is read after f runs, so the pair shows any change f made in place, such as
            // upper-casing or cutting.
            return (f((sbyte*)p), Native.Text(p));
        }
    }

    private static void Yes(Chk f, params string[] all)
    {
        foreach (string s in all)
        {
            // The input string is the assertion message, so a failure names the input that failed.
            Assert.True(Run(f, s).Item1, s);
        }
    }

    private static void No(Chk f, params string[] all)
    {
        foreach (string s in all)
        {
            Assert.False(Run(f, s).Item1, s);
        }
    }

    private static Chk L(ChkLen f)
    {
        // Adapts a checker that takes a length by measuring the text with strlen.
        return s => f(s, (int)strlen(s));
    }

    private static T? P<T>(Parse<T> f, string s) where T : unmanaged
    {
        T v;
        fixed (byte* p = Native.Z(s))
        {
            // v is read only when the parse reports success; a failure becomes null.
            return f((sbyte*)p, &v) ? v : (T?)null;
        }
    }

    private static int Cmp(CmpFn f, string pattern, string s, bool sensitive = false)
    {
        fixed (byte* a = Native.Z(pattern), b = Native.Z(s))
        {
            // The lengths are those of the managed strings and do not count the terminator.
            return f((sbyte*)a, (sbyte*)b, pattern.Length, s.Length, sensitive);
        }
    }

    private static int At(Find f, string s1, int l1, string s2)
    {
        fixed (byte* a = Native.Z(s1), b = Native.Z(s2))
        {
            // l1 limits how much of s1 is searched; for "abcdef" with 3, "cd" is not found.
            sbyte* r = f((sbyte*)a, (uint)l1, (sbyte*)b, (uint)s2.Length);
            // The returned pointer becomes an offset from the start of s1.
            return r == null ? -1 : (int)(r - (sbyte*)a);
        }
    }

    private static string Copy(Dst f, string s, uint size)
    {
        sbyte* o = stackalloc sbyte[32];
        fixed (byte* a = Native.Z(s))
        {
            f((sbyte*)a, o, size);
            // The output is read as terminated text, so f is expected to terminate it within size.
            return new string(o);
        }
    }

    private static string Text(Out f, int size)
    {
        sbyte* o = stackalloc sbyte[32];
        // On failure null is returned and the buffer is not read.
        return f(o, size) ? new string(o) : null;
    }

    private static string Replace(Rep f, string s, string k1, string k2, uint size)
    {
        sbyte* o = stackalloc sbyte[32];
        fixed (byte* a = Native.Z(s), b = Native.Z(k1), c = Native.Z(k2))
        {
            return f((sbyte*)a, (sbyte*)b, (sbyte*)c, o, size) ? new string(o) : null;
        }
    }

    private static string Qp(string s)
    {
        uint len = (uint)s.Length;
        fixed (byte* p = Native.Z(s))
        {
            // len goes in as the input length and comes back as the decoded length; "=41=42" gives
            // "AB" and 2, shown as "AB/2".
            return DecodeQuotedPrintable((sbyte*)p, &len) ? Native.Text(p) + "/" + len : null;
        }
    }

    private static bool Fv(Flt f, int mantissa)
    {
        // exponent is left at 0.
        cCX32_SIGFLTVAL v = new cCX32_SIGFLTVAL { mantissa = mantissa };
        return f(&v);
    }

    // A user FQDN is name characters, '@', then an FQDN; ISDN fields are cut at 20 and upper-cased.
    [Fact]
    public void CharacterSetChecks()
    {
        Yes(CheckUserFqdnCharSet, "bob@mail.example.com");
        // 24 digits are cut in place to the first 20 and still accepted.
        Assert.Equal((true, "12345678901234567890"), Run(CheckIsdnAddress, "123456789012345678901234"));
        // Lower-case letters are raised in place and the result is accepted.
        Assert.Equal((true, "AB-1"), Run(CheckIsdnSubAddress, "ab-1"));
        No(CheckIsdnAddress, "");
    }

    [Fact]
    public void CharacterClassEdges()
    {
        // Each character just outside a range: '/' and ':' flank the digits, '@' and '[' flank 'A'
        // to 'Z', '`' and '{' flank 'a' to 'z'.
        Assert.False(IsDigit('/') || IsDigit(':') || IsAlpha('@') || IsAlpha('[') || IsAlpha('`') || IsAlpha('{') || IsLowerCaseAlphaNum('A'));
        // 127 counts as a control character and 32 does not; 255 is in the extended set and a
        // space is not.
        Assert.True(IsControlChar(127) && !IsControlChar(32) && !IsAlphaNumExt(127) && IsASCIIExt_NoSpace(255) && !IsASCIIExt_NoSpace(' '));
        Yes(IsHexStr, "0aF9");
        No(IsHexStr, "0g");
        No(IsDigit, "");
        // 0xE9 lies in IsASCIIExt's 32..255, so the string form must take it too.
        fixed (byte* p = new byte[] { 0x41, 0xE9, 0 })
        {
            Assert.True(IsASCIIExt((sbyte*)p));
        }
    }

    [Fact]
    public void FqdnNameDnListAndOidSets()
    {
        Yes(CheckFqdnCharSet, "host-1.example.com");
        No(CheckFqdnCharSet, "*.a.com");
        Yes(CheckFqdnWildcardCharSet, "*.a");
        // A wildcard is accepted only as a leading "*." label with a valid label after it; "*."
        // alone, "*x.com", "*.-a" and a trailing "*" are each rejected.
        No(CheckFqdnWildcardCharSet, "*.", "*x.com", "*.-a", "a.*");
        // "b!b" has no '@' and is still accepted.
        Yes(CheckUserFqdnCharSet, "b!b");
        // Rejected: nothing after '@', a space in the name, and '_' after '@'.
        No(CheckUserFqdnCharSet, "bob@", "b b@x.com", "b@a_b");
        No(CheckUserNameCharSet, "bob smith");
        Yes(CheckUserRealNameCharSet, "bob smith");
        Yes(CheckAsn1DnCharSet, "CN=Bob Smith,O=X/Y:Z@+-.");
        No(CheckAsn1DnCharSet, "CN=a;b");
        Yes(CheckListNameCharSet, "list_1-a");
        // A list name may not start with a digit or contain a space.
        No(CheckListNameCharSet, "1list", "li st");
        Yes(CheckSnmpVarOidStr, "1.3.6.1.2");
        // A leading dot, a trailing dot, a letter and the empty string each fail.
        No(CheckSnmpVarOidStr, ".1.3", "1.3.", "1.3a", "");
    }

    [Fact]
    public void PasswordPromptIsdnSets()
    {
        fixed (byte* p = Native.Z("p w\x01"))
        {
            // Only the given number of bytes is checked: "p w" fails the plain set but passes Ext,
            // and adding the 0x01 byte makes Ext fail.
            Assert.True(!CheckPasswordCharSet(p, 3) && CheckPasswordCharSetExt(p, 3) && !CheckPasswordCharSetExt(p, 4));
        }
        // Prompts are length-prefixed.
        fixed (byte* a = new byte[] { 3, 97, 62, 35 }, b = new byte[] { 2, 97, 32 }, c = new byte[] { 0, 32 })
        {
            // The first byte is the length: "a>#" passes, "a " fails, and a length of 0 passes
            // whatever follows it.
            Assert.True(CheckPromptCharSet(a) && !CheckPromptCharSet(b) && CheckPromptCharSet(c));
        }
        No(CheckIsdnAddress, "12a");
        No(CheckIsdnSubAddress, "a#b", "a?b", "a b");
        // '*' passes this set and the text is returned unchanged.
        Assert.Equal((true, "ab*"), Run(CheckIsdnSubAddressCharSet, "ab*"));
        No(CheckIsdnSubAddressCharSet, "x?");
    }

    // Dotted text to a dword and back, a hex byte, and a prefix length to a mask and back.
    [Fact]
    public void NumberConversions()
    {
        uint? a = P<uint>(DotDec_to_dword, "192.168.1.254");
        Assert.Equal(0xC0A801FEu, a); // C0=192 A8=168 01 FE=254
        Assert.Equal("192.168.1.254", Text((o, n) => dword_to_dotstr(a.Value, o, n, true), 16));
        Assert.Equal("-42", Text((o, n) => int_to_dotstr(-42, o, n, false), 16));
        Assert.Equal((byte?)0x7F, P<byte>(hex_to_byte, "7f"));
        Assert.Null(P<byte>(hex_to_byte, "7g"));
        // The mask made from 24 bits passes the mask check, and 0xFFFFFF00 counts back to 24.
        Assert.True(CheckIpMaskRange(Ret_NetmaskFromNumBit(24)));
        Assert.Equal(24, Ret_NumBitFromNetmask(0xFFFFFF00u));
    }

    [Fact]
    public void HexAtoFAndSmallInts()
    {
        Assert.Equal(0xDEADBEEFu, P<uint>(hex_to_dword, "DEADbeef"));
        // 0x100 does not fit in a byte.
        Assert.Null(P<byte>(hex_to_byte, "100"));
        uint v;
        fixed (byte* p = Native.Z("abcdZ123"))
        {
            // 4 gives the first four characters, "abcd"; 5 takes in the 'Z' and 9 takes in the
            // terminator, and both fail.
            Assert.True(hexbuffer_to_digit((sbyte*)p, 4, &v) && v == 0xABCD);
            Assert.False(hexbuffer_to_digit((sbyte*)p, 5, &v) || hexbuffer_to_digit((sbyte*)p, 9, &v));
        }
        int dec;
        fixed (byte* a = Native.Z(" \t-12.50"), b = Native.Z("1.2.3"), c = Native.Z("- 1"))
        {
            // Leading space and tab are skipped, and dec counts both decimal digits of "50",
            // trailing zero included.
            Assert.Equal(-12.5, AtoF((sbyte*)a, &dec));
            Assert.Equal(2, dec);
            // A second dot or a space after the sign gives 0.
            Assert.True(AtoF((sbyte*)b, &dec) == 0 && AtoF((sbyte*)c, &dec) == 0);
        }
        Assert.Equal(-2.5, P<double>(AtoF, "-2.5"));
        // The P form of AtoF rejects a leading space, which the form with dec above skips.
        Assert.Null(P<double>(AtoF, " 1"));
        Assert.Equal((sbyte?)-128, P<sbyte>(str_to_sbyte, "-128"));
        // Both a value past 127 and a trailing sign give null.
        Assert.Null(P<sbyte>(str_to_sbyte, "128") ?? P<sbyte>(str_to_sbyte, "1-"));
        Assert.Equal((byte?)255, P<byte>(str_to_byte, "255"));
        // "0255" is refused even though its value is 255.
        Assert.Null(P<byte>(str_to_byte, "256") ?? P<byte>(str_to_byte, "0255"));
        Assert.Equal((ushort?)65535, P<ushort>(str_to_word, "65535"));
        Assert.Null(P<ushort>(str_to_word, "65536"));
        // The comment: a lone sign, which atol reads as 0, is refused.
        Assert.Null(P<sbyte>(str_to_sbyte, "-"));
        // Past 32 bits atol clamps, not wraps; ten and more decimals keep their value.
        Assert.Null(P<sbyte>(str_to_sbyte, "4294967296"));
        Assert.Equal(1E-10, P<double>(AtoF, "0.0000000001"));
        fixed (byte* d = Native.Z("1.234567890123"))
        {
            Assert.Equal(1.234567890123, AtoF((sbyte*)d, &dec), 12);
        }
    }

    [Fact]
    public void DotStringsAtTheirEdges()
    {
        // 12 bytes hold the 11 characters and the terminator; 11 bytes fail.
        Assert.Equal("192.168.0.1", Text((o, n) => dword_to_dotstr(0xC0A80001u, o, n, true), 12));
        Assert.Null(Text((o, n) => dword_to_dotstr(0xC0A80001u, o, n, true), 11));
        Assert.Equal("-5", Text((o, n) => int_to_dotstr(-5, o, n, false), 3));
        Assert.Null(Text((o, n) => int_to_dotstr(-5, o, n, false), 2)); // "5" fits, "-5" not
        // int.MinValue is 11 characters and fits in 12 bytes.
        Assert.Equal("-2147483648", Text((o, n) => int_to_dotstr(int.MinValue, o, n, false), 12));
        Assert.Equal(0xFFFFFFFFu, P<uint>(DotDec_to_dword, "255.255.255.255"));
        // Rejected: an octet over 255, three parts, a trailing dot, and a 4-digit octet.
        Assert.All(new[] { "256.1.1.1", "1.2.3", "1.2.3.4.", "0001.2.3.4" }, t => Assert.Null(P<uint>(DotDec_to_dword, t)));
        // Only the first 8 bytes are parsed, so "xyz" after them plays no part.
        Assert.Equal(0x0A000001u, P<uint>((s, r) => DotDecBuf_to_dword(s, 8, r), "10.0.0.1xyz"));
    }

    [Fact]
    public void FacilityAndX29HexPairs()
    {
        byte* o = stackalloc byte[8];
        uint n = 2;
        eX29ERROR len = eX29ERROR.X29ERROR_INVALID_ASCII_STRING_LENGTH;
        fixed (byte* a = Native.Z("0A1b"), b = Native.Z("112233"), c = Native.Z("0z"))
        {
            // Four hex digits, in either case, give 2 bytes and a return of 2.
            Assert.True(compilaFacility((sbyte*)a, o, 4) == 2 && o[0] == 0x0A && o[1] == 0x1B);
            // Limit 2 gives 2 bytes from "112233", and the third pair is not taken.
            Assert.True(compilaFacility((sbyte*)b, o, 2) == 2 && o[0] == 0x11 && o[1] == 0x22);
            // Five digits from b + 1, or a non-hex 'z', give 0.
            Assert.True(compilaFacility((sbyte*)b + 1, o, 4) == 0 && compilaFacility((sbyte*)c, o, 4) == 0);
            Assert.Equal(eX29ERROR.X29ERROR_SUCCESS, compilaX29((sbyte*)a, 4, o, &n));
            // n comes back as the number of bytes written, 2.
            Assert.True(n == 2 && o[1] == 0x1B);
            // 3 digits, and 6 digits while n holds 2, both give the length error.
            Assert.True(compilaX29((sbyte*)b, 3, o, &n) == len && compilaX29((sbyte*)b, 6, o, &n) == len);
            Assert.Equal(eX29ERROR.X29ERROR_INVALID_CHARACTERS, compilaX29((sbyte*)c, 2, o, &n));
        }
    }

    [Fact]
    public void NetmasksAndRanges()
    {
        Assert.Equal(8, Ret_NumBitFromNetmask(0xFF00FF00u)); // the leading run only
        Assert.Equal(32, Ret_NumBitFromNetmask(0xFFFFFFFFu));
        Assert.True(Ret_NetmaskFromNumBit(1) == 0x80000000u && Ret_NetmaskFromNumBit(31) == 0xFFFFFFFEu);
        // Counts past 32 give all ones; 0 gives 0.
        Assert.True(Ret_NetmaskFromNumBit(200) == 0xFFFFFFFFu && Ret_NetmaskFromNumBit(0) == 0u);
        // 0 counts as a valid run of ones, but 1u fails because its one bit is not at the top.
        Assert.True(IsOneBitsCons(0u) && IsOneBitsCons(0xFFFFFFFFu) && !IsOneBitsCons(0xFF00FF00u) && !IsOneBitsCons(1u));
        Assert.True(CheckIpMaskRange(0u) && CheckIpMaskRange(0xFF000000u));
        Assert.False(CheckIpMaskRange(0xFE000000u) || CheckIpMaskRange(0xFFFF00FFu));
        // 0 and 127.0.0.1 pass; 0.x, the rest of 127.x and 224.0.0.0 up fail.
        Assert.All(new[] { 0u, 0x7F000001u, 0x01000000u, 0x7EFFFFFFu, 0x80000000u, 0xDFFFFFFFu }, v => Assert.True(CheckIpAddressRange(v)));
        Assert.All(new[] { 0x00FFFFFFu, 0x7F000000u, 0x7F000002u, 0x7FFFFFFFu, 0xE0000000u }, v => Assert.False(CheckIpAddressRange(v)));
        Assert.True(CheckIpAddressRangeNoLoopBack(0u) && !CheckIpAddressRangeNoLoopBack(0x7F000001u));
        Assert.True(CheckPacketSizeRange(16) && CheckPacketSizeRange(2048));
        // 8 is below the accepted packet sizes and 4096 above; 16 and 2048 pass.
        Assert.False(CheckPacketSizeRange(8) || CheckPacketSizeRange(4096));
    }

    [Fact]
    public void DlciForms()
    {
        // d starts at 7 so the failed calls can be seen to leave it alone.
        uint d = 7;
        // Q.922: 100 = 000110|0100; 0x1234 = 000100|1000|110100; 147652 = 000001|0010|0000011|000100.
        fixed (byte* a = new byte[] { 0x18, 0x41 }, b = new byte[] { 0x10, 0x80, 0xD1 }, c = new byte[] { 0x04, 0x20, 0x06, 0x11 })
        {
            Assert.False(GetDLCI(a, 1, &d) || GetDLCI(a + 1, 1, &d)); // no EA bit; EA on the first byte
            Assert.Equal(7u, d);
            // Traced: 0x18 gives 000110 and 0x41 gives 0100, together 0001100100, which is 100.
            Assert.True(GetDLCI(a, 2, &d) && d == 100);
            Assert.True(GetDLCI(b, 3, &d) && d == 0x1234);
            Assert.True(GetDLCI(c, 4, &d) && d == 147652);
        }
    }

    // A pattern compare and a routing output with a macro, checked and upper-cased.
    [Fact]
    public void WildcardsAndRoutingStrings()
    {
        Assert.Equal(0, Cmp(MyStrCmp, "12*", "12345"));
        Assert.Equal(0, Cmp(MyStrCmp, "#", ""));
        // The macro is upper-cased in place and the whole text accepted.
        Assert.Equal((true, "9'CGI.S1'"), Run(s => Uppercase_CTI_ROUTING_Cgo(s, true), "9'cgi.s1'"));
        No(s => Check_CTI_ROUTING_Cdi(s, false), "");
    }

    [Fact]
    public void WildcardRules()
    {
        CmpFn f = MyStrCmp, x = ExtWildcardCmpExact, y = ExtWildcardCmpAsterisk;
        // '#' matches only the empty string; '*' alone matches anything, empty included.
        Assert.True(Cmp(f, "#", "1") == 1 && Cmp(f, "*", "") == 0 && Cmp(f, "*", "abc") == 0);
        Assert.True(Cmp(f, "", "a") == 1 && Cmp(f, "a", "") == 1);
        // A trailing '*' makes a prefix match; a prefix longer than the text fails.
        Assert.True(Cmp(f, "13*", "12345") == 1 && Cmp(f, "123*", "123") == 0 && Cmp(f, "1234*", "123") == 1);
        Assert.True(Cmp(f, "*45", "12345") == 0 && Cmp(f, "*35", "12345") == 1);
        Assert.Equal(1, Cmp(f, "1*3", "123")); // '*' inside is a plain character
        // '?' matches exactly one character, and a '?' in the compared text also matches: "123"
        // against "1?3" gives 0.
        Assert.True(Cmp(f, "1?3", "123") == 0 && Cmp(f, "1?3", "1234") == 1 && Cmp(f, "123?", "123") == 1 && Cmp(f, "123", "1?3") == 0);
        Assert.True(Cmp(f, "aB", "Ab") == 0 && Cmp(f, "aB", "Ab", true) == 1);
        // For the exact form '^' matched '2' but not 'a'.
        Assert.True(Cmp(x, "1^3", "123") == 0 && Cmp(x, "1^3", "1a3") == 1);
        // A '?' in the compared text does not match in the exact form.
        Assert.True(Cmp(x, "1?3", "1x3") == 0 && Cmp(x, "123", "1?3") == 1);
        // In the asterisk form a leading '_' matched the digit run "123" but not "12a"; '*'
        // matched "1a3".
        Assert.True(Cmp(y, "_45", "12345") == 0 && Cmp(y, "_45", "12a45") == 1 && Cmp(y, "*45", "1a345") == 0);
        Assert.True(Cmp(y, "12_", "12345") == 0 && Cmp(y, "12_", "123a5") == 1);
        // A trailing '_' also matches when nothing follows "12"; "^*" fails on "x1".
        Assert.True(Cmp(y, "1^_", "12") == 0 && Cmp(y, "^*", "x1") == 1);
    }

    [Fact]
    public void ConfigAndTelnetStrings()
    {
        // Input forms accept '?' and '*' at the end, a single '*' at the start, and '#' only
        // alone.
        Yes(L(ChkConfStrInCGCD), "12?*", "*12", "#");
        No(L(ChkConfStrInCGCD), "1*2", "**", "1#", "1a", "");
        // Output forms accept '#' or '*' only as the whole text.
        Yes(L(ChkConfStrOutCGCD), "123", "#", "*");
        No(L(ChkConfStrOutCGCD), "1*", "*1", "?");
        Yes(L(ChkConfStrInUDF), "ab?*", "*ab", "#");
        No(L(ChkConfStrInUDF), "a*b", "a#");
        Yes(L(ChkConfStrOutUDF), "ab-1", "*");
        No(L(ChkConfStrOutUDF), "a?b", "a*");
        // These checkers take byte* and a length, so the lambda casts the pointer and the length.
        Yes(L((s, n) => ChkConfStrInPID((byte*)s, n)), "abcd", "#");
        No(L((s, n) => ChkConfStrOutPID((byte*)s, n)), "x", "abc");
        Yes(L((s, n) => Check_TELNET_Cdo((byte*)s, (byte)n)), "123", "#");
        No(L((s, n) => Check_SSH_Cdo((byte*)s, (byte)n)), "1#", "*", "");
        Yes(L((s, n) => Check_SSH_Udo((byte*)s, (byte)n)), "user-1", "#");
        No(L((s, n) => Check_TELNET_Udo((byte*)s, (byte)n)), "a#", "a?", "a*", "a b", "");
    }

    [Fact]
    public void CtiRoutingInputsAndOutputs()
    {
        Chk n = s => Check_CTI_ROUTING_Cdi(s, false), e = s => Check_CTI_ROUTING_Cgi(s, true);
        Yes(n, "12C?c", "12*", "#");
        // Rejected: a leading '*', '#' after a digit, '_', '^' and a letter.
        No(n, "*12", "1#", "12_", "1^2", "12a");
        // Cgi with true accepts the '_' and '^' that Cdi with false rejects, but not '_' in the
        // middle.
        Yes(e, "12_", "1^2");
        No(e, "1_2");
        Yes(s => Check_CTI_ROUTING_Cdo(s, false), "#", "*", "0123");
        // '#' and '*' pass only alone, and a quoted macro fails here.
        No(s => Check_CTI_ROUTING_Cdo(s, false), "12#", "12*", "", "'CGI'");
        // A macro may stand alone or among digits.
        Yes(s => Check_CTI_ROUTING_Cgo(s, true), "'CGI'", "1'CGI'2");
        // Rejected: a letter after the macro, and a quote that is never closed.
        No(s => Check_CTI_ROUTING_Cgo(s, true), "1'CGI'x", "'CGI");
        Yes(s => Check_CTI_ROUTING_Sdo(s, false), "AB-1*");
        Yes(s => Check_CTI_ROUTING_Sgo(s, true), "'CGI'x");
        No(s => Check_CTI_ROUTING_Sdo(s, false), "a?b", "a b", "a#");
        // An unknown macro fails, and the text is left in lower case.
        Assert.Equal((false, "'cgx'"), Run(s => Uppercase_CTI_ROUTING_Cdo(s, true), "'cgx'"));
    }

    [Fact]
    public void CtiMacros()
    {
        // A good macro's closing quote ends it; its index is added to last.
        Chk m = s => { uint last = 10; return CheckCtiMacro(s, &last) && last == 9 + strlen(s); };
        Yes(m, "'CGI'", "''123''", "''12.CD''", "'CGI.S1'", "'sdi.L12'", "'RGI'");
        // Rejected: RDI in either case, an unclosed quote, an unknown name, four digits in double
        // quotes, and three digits after S.
        No(s => { uint last = 0; return CheckCtiMacro(s, &last); }, "'RDI'", "'rdi'", "'CGI", "'CGX'", "''1234''", "'CGI.S123'", "CGI'", "");
    }

    // A filter match, quote removal, trimming, a case-blind search and quoted-printable text.
    [Fact]
    public void StringUtilities()
    {
        fixed (byte* a = Native.Z("Report.TXT"), b = Native.Z("*.txt"), c = Native.Z("  x  "))
        {
            // The filter is the second argument; swapping them fails.
            Assert.True(StrInsensitiveMatchWithFilter((sbyte*)a, (sbyte*)b) && !StrInsensitiveMatchWithFilter((sbyte*)b, (sbyte*)a));
            Assert.False(StrInsensitiveMatchWithFilter(null, (sbyte*)b));
            Assert.Equal("x", Native.Text(trim((sbyte*)c, (sbyte)' ')));
            // b + 2 is "txt"; found at offset 7 of "Report.TXT" whatever the case.
            Assert.True(strIstr((sbyte*)a, (sbyte*)b + 2) == (sbyte*)a + 7);
        }
        // Only the outer quotes go; the inner one stays.
        Assert.Equal("a\"b", Copy((s, o, n) => RemoveStartAndEndDoubleQuotes(s, o, n), "\"a\"b\"", 16));
        Assert.Equal("AB/2", Qp("=41=42"));
        // A plain filter: '*' any run, '?' one character, in the filter only; the whole input.
        Assert.True(Match("abbc", "a*c") && Match("xxabcxx", "*abc*") && Match("#", "#") && Match("aBc", "A?c"));
        // A '?' in the input is not a wildcard, and the filter must cover the whole input.
        Assert.False(Match("a?c", "abc") || Match("abbd", "a*c") || Match("abcd", "a?c"));
    }

    private static bool Match(string s, string filter)
    {
        fixed (byte* a = Native.Z(s), b = Native.Z(filter))
        {
            return StrInsensitiveMatchWithFilter((sbyte*)a, (sbyte*)b);
        }
    }

    [Fact]
    public void QuotedPrintable()
    {
        Assert.Equal("aAb/3", Qp("a=41b")); // 0x41 = 'A'
        // "=3D" decodes to one '='.
        Assert.Equal("=/1", Qp("=3D"));
        Assert.Equal("abcd/4", Qp("ab=\r\ncd")); // soft line break removed
        Assert.Equal("a\r\nb/4", Qp("a\r\nb"));
        Assert.Null(Qp("a=4G") ?? Qp("a=4") ?? Qp("a \r\nb") ?? Qp("a\x01")); // space at a line end fails
    }

    [Fact]
    public void Searches()
    {
        // "ca" first occurs at offset 2.
        Assert.Equal(2, At(strstr, "abcabc", 6, "ca"));
        // Only the first 3 bytes are searched, so "cd" at 2 to 3 is not found.
        Assert.Equal(-1, At(strstr, "abcdef", 3, "cd"));
        // The plain search is case-sensitive.
        Assert.Equal(-1, At(strstr, "Hello World", 11, "world"));
        // The word form skips "cat" inside "concat" and finds the whole word at 7.
        Assert.Equal(7, At(strstrW, "concat cat", 10, "cat"));
        // "cat_x" is skipped too, so '_' counts as a word character.
        Assert.Equal(7, At(strstrW, "cat_x, cat", 10, "cat"));
        // "theme" is skipped; "The" followed by '.' matches, with case ignored.
        Assert.Equal(7, At(strIstrW, "theme, The.", 11, "THE"));
        fixed (byte* a = Native.Z("abcbc"), b = Native.Z("bc"))
        {
            // The two-argument strstr gives the first "bc", at 1, and strchr the first 'c', at 2.
            Assert.True(strstr((sbyte*)a, (sbyte*)b) == (sbyte*)a + 1 && strchr((sbyte*)a, 'c') == (sbyte*)a + 2);
        }
    }

    [Fact]
    public void ReplaceQuotesSpacesAndTrim()
    {
        Assert.Equal("ayzbyz", Replace(StrReplaceKeyword, "a$Xb$X", "$X", "yz", 7)); // 6 characters and the terminator
        // A size of 6 is one short; the 2-byte output for "yz" fails too.
        Assert.Null(Replace(StrReplaceKeyword, "a$Xb$X", "$X", "yz", 6) ?? Replace(StrReplaceKeyword, "yz", "$", "-", 2));
        // The case-sensitive form finds no "name", so the text is copied unchanged.
        Assert.Equal("Hi NAME!", Replace(StrReplaceKeyword, "Hi NAME!", "name", "Bob", 16));
        Assert.Equal("Hi Bob!", Replace(StrIReplaceKeyword, "Hi NAME!", "name", "Bob", 16));
        // Size 4 keeps 3 characters and the terminator.
        Assert.Equal("abc", Copy((s, d, n) => RemoveStartAndEndDoubleQuotes(s, d, n), "abcdef", 4));
        // A single leading quote is removed.
        Assert.Equal("ab", Copy(RemoveQuotes, "\"ab", 16));
        Assert.Equal("ab", Copy(RemoveSpaces, " a b ", 16));
        // Size 2 leaves room for one character.
        Assert.Equal("a", Copy(RemoveSpaces, " a b ", 2));
        fixed (byte* a = Native.Z("xxabxx"), c = Native.Z("xxx"))
        {
            // trimStart removes only the leading 'x's.
            Assert.Equal("abxx", Native.Text(trimStart((sbyte*)a, (sbyte)'x')));
            // A string made only of the trimmed character becomes empty.
            Assert.Equal("", Native.Text(trim((sbyte*)c, (sbyte)'x')));
        }
    }

    // A value is cleared, set to the maximum, range-checked and compared; an out-of-range one fails.
    [Fact]
    public void SignedFloatValues()
    {
        cCX32_SIGFLTVAL v = new cCX32_SIGFLTVAL { mantissa = 99999999, exponent = 7 }, w = new cCX32_SIGFLTVAL { mantissa = -1 };
        // A mantissa of 99999999 is out of range.
        Assert.False(IsValidValue(&v));
        InitInvalidFloatVal(&v);
        // InitInvalidFloatVal leaves exponent 0 and a value that IsValidValue accepts.
        Assert.True(GetExponent(&v) == 0 && IsValidValue(&v));
        v.mantissa = 9999000;
        Assert.True(IsNonNegativeValue(&v) && IsInRangeOrMaximum(&v) && !IsInRangeOrMinimum(&v));
        // -1 is less than 9999000.
        Assert.Equal(-1, CompareValues(&w, &v));
    }

    [Fact]
    public void SignedFloatRangesAndCompare()
    {
        // ±9999000 are the limits, and 0x60000000 is also valid, as a separate value.
        Assert.True(Fv(IsValidValue, -9999000) && Fv(IsValidValue, 0x60000000));
        Assert.False(Fv(IsValidValue, 9999001) || Fv(IsValidValue, -9999001) || Fv(IsValidValue, 0x60000001));
        // The separate value 0x60000000 is not non-negative.
        Assert.True(Fv(IsNonNegativeValue, 0) && !Fv(IsNonNegativeValue, -1) && !Fv(IsNonNegativeValue, 0x60000000));
        Assert.True(Fv(IsInRangeOrMinimum, -9999000) && Fv(IsInRangeOrMinimum, 9998000));
        // -9998001 fails the minimum form, as does 0x60000000.
        Assert.False(Fv(IsInRangeOrMinimum, -9998001) || Fv(IsInRangeOrMinimum, 0x60000000));
        Assert.False(Fv(IsInRangeOrMaximum, 9998001) || Fv(IsInRangeOrMaximum, -9999000));
        cCX32_SIGFLTVAL a = new cCX32_SIGFLTVAL { mantissa = 5, exponent = 1 }, b = new cCX32_SIGFLTVAL { mantissa = 5, exponent = 3 };
        Assert.Equal(0, CompareValues(&a, &b)); // the mantissa alone decides
        b.mantissa = int.MinValue;
        Assert.Equal(1, CompareValues(&a, &b)); // signed
    }
}
