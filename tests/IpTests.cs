/*
 * xUnit tests of the Module1 IP routines: parsing and printing addresses, comparing them, and
 * accessing IPv6 groups, header fields, fragments, transport checksums and socket extraction.
 * Packets are built from hex text in two ways. Ip4 and Ip6 patch fixed header templates by hand,
 * while Build writes the header through the library's IPxHdr setters. Socket and Fields read a
 * filled cIPxSOCKET back through fixed byte offsets. Each test works on its own stack buffers and
 * locals, so no state is shared between tests.
 */
using System;
using System.Linq;
using Xunit;

public unsafe class IpTests
{
    const cIP_Addr.eAddrType V4 = cIP_Addr.eAddrType.cIP_AddrType_IPv4;
    const cIP_Addr.eAddrType V6 = cIP_Addr.eAddrType.cIP_AddrType_IPv6;
    /// <summary>
    /// The 32 address bytes of the IPv6 templates: the source 2001:db8::1 followed by the
    /// destination 2001:db8::2.
    /// </summary>
    const string A6 = "20 01 0d b8 00 00 00 00 00 00 00 00 00 00 00 01 20 01 0d b8 00 00 00 00 00 00 00 00 00 00 00 02";
    const string Udp = "04 d2 00 35 00 0c 00 00 61 62 63 64"; // ports 1234 -> 53, length 12, "abcd"
    const string Tcp = "30 39 00 50 00 00 00 01 00 00 00 00 50 02 20 00 00 00 00 00"; // 12345 -> 80, seq 1, SYN

    /// <summary>
    /// Empty entries are dropped, so repeated spaces are harmless; each token is read as base-16
    /// and Convert.ToByte throws on a bad token.
    /// </summary>
    static byte[] Hex(string s)
    {
        return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x, 16)).ToArray();
    }

    // 192.168.0.1 -> 192.168.0.199, identification 0xABCD, TTL 64, total length = 20 + payload.
    static byte[] Ip4(byte proto, ushort flagsOffset, string payload)
    {
        // Only the low byte of total length is patched, so these packets must stay under 256
        // bytes; the checksum field stays 0. Flags and offset go high byte first: 0x2000 gives
        // p[6] = 0x20 (MF) and p[7] = 0.
        byte[] p = Hex("45 00 00 00 ab cd 00 00 40 00 00 00 c0 a8 00 01 c0 a8 00 c7 " + payload);
        p[3] = (byte)p.Length;
        p[6] = (byte)(flagsOffset >> 8);
        p[7] = (byte)flagsOffset;
        p[9] = proto;
        return p;
    }

    // 2001:db8::1 -> 2001:db8::2, hop limit 64.
    static byte[] Ip6(byte next, string payload)
    {
        byte[] p = Hex("60 00 00 00 00 00 00 40 " + A6 + " " + payload);
        // Byte 5 gets the payload length, that is the packet length minus the 40-byte fixed
        // header; byte 4 stays 0.
        p[5] = (byte)(p.Length - 40);
        p[6] = next;
        return p;
    }

    static byte[] Bytes(byte* p, int n)
    {
        return Enumerable.Range(0, n).Select(i => p[i]).ToArray();
    }

    /// <summary>
    /// The mask overload is chosen only when a mask pointer is given; the bytes from Native.Z stay
    /// pinned for the call.
    /// </summary>
    static bool Parse(cIP_Addr* a, string s, cIP_Mask* m = null)
    {
        fixed (byte* p = Native.Z(s))
        {
            return m == null ? Module1.IPAddr_Parse(a, (sbyte*)p) : Module1.IPAddr_Parse(a, (sbyte*)p, m);
        }
    }

    /// <summary>
    /// The buffer is always 64 bytes, but the library is told len, so tests can claim a smaller
    /// capacity; a false result becomes null.
    /// </summary>
    static string Text(cIP_Addr* a, bool pad = false, uint len = 64)
    {
        sbyte* b = stackalloc sbyte[64];
        return Module1.IPAddr_ToString(a, b, len, pad) ? new string(b) : null;
    }

    /// <summary>
    /// The address bytes sit at the start of cIP_Addr, so the same pointer is read as a cIPv6_Addr;
    /// groups print in lowercase hex without leading zeros.
    /// </summary>
    static string Words(cIP_Addr* a)
    {
        string s = "";
        for (uint i = 0; i < 8; i++)
        {
            s += (i == 0 ? "" : ":") + Module1.GetIpv6Word((cIPv6_Addr*)a, i).ToString("x");
        }
        return s;
    }

    // protocol, fragment, identification, ports valid, source port, destination port, ICMP type, ICMP id
    static string Fields(cIPxSOCKET* s)
    {
        // The socket holds the source address at bytes 0..16 and the destination at 17..33, then
        // the fields from byte 34. The multibyte fields are read in host order, which is why port
        // 1234 prints as 1234.
        byte* b = (byte*)s;
        return $"{b[34]} {b[35]} {*(int*)(b + 36)} {b[40]} {*(ushort*)(b + 41)} {*(ushort*)(b + 43)} {b[45]} {*(short*)(b + 46)}";
    }

    static string Socket(byte[] packet)
    {
        // s is left uninitialised because GetSocket writes it; callers use EndsWith and so check
        // only the fields after the two addresses.
        cIPxSOCKET s;
        fixed (byte* p = packet)
        {
            Module1.IPxHdr_GetSocket((cIPxHDR*)p, &s);
        }
        return Text((cIP_Addr*)&s) + " " + Text((cIP_Addr*)((byte*)&s + 17)) + " " + Fields(&s);
    }

    // A packet built as the program does: IPxHdr_* setters, parsed addresses, the payload.
    static byte* Build(byte* b, cIP_Addr.eAddrType type, string src, string dst, byte proto, string payload)
    {
        cIP_Addr s, d;
        // Both parses must succeed, or the header would be filled from unset addresses.
        Assert.True(Parse(&s, src) && Parse(&d, dst));
        byte[] data = Hex(payload);
        cIPxHDR* h = (cIPxHDR*)b;
        Module1.IPxHdr_Init(h, type);
        Module1.IPxHdr_SetTtl(h, 64);
        Module1.IPxHdr_SetProtocol(h, proto);
        Module1.IPxHdr_SetSourceAddress(h, &s);
        Module1.IPxHdr_SetDestinationAddress(h, &d);
        Module1.IPxHdr_SetPayloadLength(h, (ushort)data.Length);
        // Payload length is set before this call; the returned pointer lets callers write a
        // transport header and its checksum, so b must hold the header plus the payload.
        byte* pl = Module1.IPxHdr_GetPayload(h);
        for (int i = 0; i < data.Length; i++)
        {
            pl[i] = data[i];
        }
        return pl;
    }

    [Fact]
    public void ParseCompareAndPrintAddresses()
    {
        cIP_Addr a, b, c;
        cIP_Mask m;
        Assert.True(Parse(&a, "192.168.0.1"));
        Assert.True(Parse(&b, "2001:db8::1/64", &m));
        Assert.Equal(64u, Module1.GetMaskPrefixLength(&m));
        Assert.Equal("192.168.0.1", Text(&a));
        // Padding gives each IPv4 field three digits and each IPv6 group four; IPv6 prints in
        // uppercase with no "::" compression.
        Assert.Equal("192.168.000.001", Text(&a, true));
        Assert.Equal("2001:DB8:0:0:0:0:0:1", Text(&b));
        Assert.Equal("2001:0DB8:0000:0000:0000:0000:0000:0001", Text(&b, true));
        Assert.True(Parse(&c, "192.168.0.2"));
        // The smaller address gives -1.
        Assert.Equal(-1, Module1.IPAddr_Compare(&a, &c));
        Assert.Equal(0, Module1.IPAddr_Compare(&a, &a));
        Assert.False(Parse(&c, "192.168.0.x"));
    }

    [Fact]
    public void Ipv6TextWithAndWithoutDoubleColon()
    {
        cIP_Addr a;
        Assert.True(Parse(&a, "1:2:3:4:5:6:7:fFfF"));
        // The mixed-case group fFfF is read as ffff.
        Assert.Equal("1:2:3:4:5:6:7:ffff", Words(&a));
        Assert.True(Parse(&a, "::1"));
        // "::" fills as many zero groups as are needed to reach eight.
        Assert.Equal("0:0:0:0:0:0:0:1", Words(&a));
        Assert.True(Parse(&a, "fe80::a:b"));
        Assert.Equal("fe80:0:0:0:0:0:a:b", Words(&a));
        Assert.True(Parse(&a, "1:2::"));
        Assert.Equal("1:2:0:0:0:0:0:0", Words(&a));
        Assert.True(Parse(&a, "::"));
        Assert.Equal("0:0:0:0:0:0:0:0", Words(&a));
        // Two gaps, 5 digits, 9 groups, 7 groups and no gap, "::" with 8 groups, stray colons, bad digit.
        string[] bad = { "1::2::3", "12345::", "1:2:3:4:5:6:7:8:9", "1:2:3:4:5:6:7", "1:2:3:4::5:6:7:8", "1:2::3:", ":1::", "::g" };
        foreach (string s in bad)
        {
            // The second argument names the failing input in the assertion message.
            Assert.False(Parse(&a, s), s);
        }
    }

    [Fact]
    public void Ipv4TextAndPrefixIntoMask()
    {
        cIPv4_Addr v;
        fixed (byte* p = Native.Z("10.20.30.40x"))
        {
            // Length-bounded: the 'x' after 11 characters is not read. First field = high byte.
            Assert.True(Module1.IPv4Addr_Parse(&v, p, 11u));
            // The fields map in order to 0x0A, 0x14, 0x1E and 0x28, so the value returned by Get
            // has the first field in its high byte.
            Assert.Equal(0x0A141E28u, Module1.IPv4Addr_Get(&v));
            // A length of 12 takes in the 'x', so the parse fails.
            Assert.False(Module1.IPv4Addr_Parse(&v, p, 12u));
        }
        cIP_Addr a;
        // The inputs are a field above 255, three fields, five fields, an empty field, an empty
        // string and a trailing space.
        foreach (string s in new[] { "256.0.0.1", "1.2.3", "1.2.3.4.5", "1..2.3", "", "1.2.3.4 " })
        {
            Assert.False(Parse(&a, s), s);
        }
        cIP_Mask m;
        Assert.True(Parse(&a, "10.0.0.0/8", &m));
        Assert.Equal(8u, Module1.GetMaskPrefixLength(&m));
        Assert.True(Parse(&a, "10.0.0.0/40", &m)); // clamped to the IPv4 width
        Assert.Equal(32u, Module1.GetMaskPrefixLength(&m));
        Assert.True(Parse(&a, "::/200", &m)); // clamped to the IPv6 width
        Assert.Equal(128u, Module1.GetMaskPrefixLength(&m));
        Assert.True(Parse(&a, "10.1.2.3", &m)); // no prefix: all bits, read per family
        Assert.Equal(32u, Module1.IPMask_GetBitsIPv4(&m));
        // A mask without a prefix answers with the full width asked for: 32 for IPv4 and 128 for a
        // width of 128.
        Assert.Equal(128u, Module1.IPMask_GetBits(&m, 128u));
        Assert.Equal("10.1.2.3", Text(&a));
        // The inputs are an empty prefix, a four-digit prefix, a non-digit prefix, a three-field
        // address and a missing address.
        foreach (string s in new[] { "10.0.0.0/", "10.0.0.0/1234", "10.0.0.0/a", "10.0.0/8", "/8" })
        {
            Assert.False(Parse(&a, s, &m), s);
        }
    }

    [Fact]
    public void ToStringNeedsRoomForTextAndTerminator()
    {
        cIP_Addr a;
        Parse(&a, "192.168.0.1");
        Assert.Null(Text(&a, false, 11u));
        Assert.Equal("192.168.0.1", Text(&a, false, 12u));
        Assert.Null(Text(&a, true, 15u));
        Parse(&a, "::");
        // A padded "::" is 8 groups of 4 digits plus 7 colons, 39 characters, so it needs 40.
        Assert.Null(Text(&a, true, 39u));
        Assert.Equal(39, Text(&a, true, 40u).Length);
        // An address of no type gives false and an empty string.
        Module1.IPAddr_Reset(&a, cIP_Addr.eAddrType.cIP_AddrTypeInvalid);
        sbyte* b = stackalloc sbyte[4];
        // The byte is preset to 'A' to show that a failed print still writes a terminator at the
        // start.
        b[0] = 65;
        Assert.False(Module1.IPAddr_ToString(&a, b, 4u, false));
        Assert.Equal(0, b[0]);
    }

    [Fact]
    public void CompareIsUnsignedAndBytewise()
    {
        cIP_Addr lo, hi;
        // 200.0.0.1 is 0xC8000001: negative as an int, yet the larger address.
        Parse(&lo, "10.0.0.1");
        Parse(&hi, "200.0.0.1");
        Assert.Equal(-1, Module1.IPAddr_Compare(&lo, &hi));
        Assert.Equal(1, Module1.IPv4Addr_Compare((cIPv4_Addr*)&hi, (cIPv4_Addr*)&lo));
        Parse(&lo, "7fff::ffff");
        Parse(&hi, "8000::1");
        // Only the sign is checked; the first bytes 0x7f and 0x80 decide the order as unsigned
        // values.
        Assert.Equal(-1, Math.Sign(Module1.IPAddr_Compare(&lo, &hi)));
        Assert.Equal(1, Math.Sign(Module1.CompareIpv6((cIPv6_Addr*)&hi, (cIPv6_Addr*)&lo)));
        Assert.Equal(0, Module1.CompareIpv6((cIPv6_Addr*)&hi, (cIPv6_Addr*)&hi));
    }

    [Fact]
    public void Ipv6GroupsAreNetworkOrder()
    {
        cIPv6_Addr a;
        byte* b = (byte*)&a;
        Module1.IPv6Addr_Init(&a);
        // Qword 1 covers bytes 8..15, stored most significant byte first.
        Module1.SetIpv6Qword(&a, 1u, 0x0011223344556677UL);
        Module1.SetIpv6Word(&a, 0u, 0xABCD);
        Module1.SetIpv6Dword(&a, 4u, 0xFFFFFFFF); // out of range: ignored
        Assert.Equal(Hex("ab cd 00 00 00 00 00 00 00 11 22 33 44 55 66 77"), Bytes(b, 16));
        Assert.Equal(0x44556677u, Module1.GetIpv6Dword(&a, 3u));
        // Qword 0 is bytes 0..7, that is ab cd 00 00 00 00 00 00, so 0xABCD000000000000.
        Assert.Equal(0xABCD0000UL << 32, Module1.GetIpv6Qword(&a, 0u));
        // Word 5 is bytes 10 and 11, that is 22 33.
        Assert.Equal((ushort)0x2233, Module1.GetIpv6Word(&a, 5u));
        // Indexes past the last group read as 0, just as out-of-range writes are ignored.
        Assert.Equal((ushort)0, Module1.GetIpv6Word(&a, 8u));
        Assert.Equal(0UL, Module1.GetIpv6Qword(&a, 2u));
        cIP_Addr m;
        Assert.True(Parse(&m, "::ffff:c000:201")); // ::ffff:192.0.2.1
        // Only 80 zero bits followed by ffff count as mapped: fffe in place of ffff, or a non-zero
        // first group, fails.
        Assert.True(Module1.IsIpv4Mapped((cIPv6_Addr*)&m));
        Parse(&m, "::fffe:c000:201");
        Assert.False(Module1.IsIpv4Mapped((cIPv6_Addr*)&m));
        Parse(&m, "1::ffff:c000:201");
        Assert.False(Module1.IsIpv4Mapped((cIPv6_Addr*)&m));
    }

    [Fact]
    public void BuildIpv4AndIpv6Headers()
    {
        byte* b = stackalloc byte[48];
        cIPxHDR* h = (cIPxHDR*)b;
        // RFC 1071 example header 45 00 00 73 00 00 40 00 40 11 b8 61 c0 a8 00 01 c0 a8 00 c7.
        Build(b, V4, "192.168.0.1", "192.168.0.199", 17, "");
        // 0x73 is 115, so the payload is 115 - 20 = 95 bytes.
        Module1.IPxHdr_SetTotalLength(h, 0x73);
        b[6] = 0x40; // DF: not a fragment
        Module1.UpdateIp4Checksum((cIP4HDR*)h);
        Assert.Equal(Hex("45 00 00 73 00 00 40 00 40 11 b8 61 c0 a8 00 01 c0 a8 00 c7"), Bytes(b, 20));
        Assert.True(Module1.IsIp4ChecksumValid((cIP4HDR*)h));
        Assert.Equal(95, Module1.IPxHdr_GetPayloadLength(h));
        Assert.False(Module1.IPxHdr_IsFragment(h));
        Build(b, V6, "2001:db8::1", "2001:db8::2", 58, "00 00 00 00 00 00 00 00");
        Module1.IPxHdr_SetTrafficClass(h, 0xAB);
        // Traffic class 0xAB spans the version byte's low nibble and the next byte's high nibble:
        // 6a b0. Then follow payload length 8, next header 3a (58) and hop limit 40 (64).
        Assert.Equal(Hex("6a b0 00 00 00 08 3a 40 " + A6), Bytes(b, 40));
        // Total length here is the 40-byte header plus the 8-byte payload.
        Assert.Equal(48, Module1.IPxHdr_GetTotalLength(h));
        // A version nibble of 5 is no IP header: nothing is read from it.
        b[0] = 0x55;
        Assert.Equal(0, Module1.IPxHdr_GetHeaderLength(h));
        Assert.True(Module1.IPxHdr_GetPayload(h) == null);
    }

    [Fact]
    public void Ipv4HeaderLengthsAndFragments()
    {
        byte* b = stackalloc byte[24];
        cIPxHDR* h = (cIPxHDR*)b;
        Module1.IPxHdr_Init(h, V4);
        b[0] = 0x46; // IHL 6: one option word
        Module1.IPxHdr_SetPayloadLength(h, 100);
        // IHL 6 means 6 * 4 = 24 header bytes, so 24 + 100 = 124.
        Assert.Equal(124, Module1.IPxHdr_GetTotalLength(h));
        Assert.True(Module1.IPxHdr_GetPayload(h) == b + 24);
        Module1.IPxHdr_SetTotalLength(h, 22); // shorter than the header: no payload
        // A total length of 22, below the 24 header bytes, gives 0 rather than a negative payload.
        Assert.Equal(0, Module1.IPxHdr_GetPayloadLength(h));
        Module1.IPxHdr_SetTrafficClass(h, 0xB8);
        Module1.IPxHdr_SetTtl(h, 200);
        // For IPv4, traffic class is byte 1 and TTL is byte 8.
        Assert.Equal("184 200", b[1] + " " + b[8]);
        b[6] = 0x20; // MF, offset 0: first fragment
        Assert.True(Module1.IPxHdr_IsFragment(h) && Module1.IPxHdr_IsFirstFragment(h));
        b[6] = 0x40;
        // The offset takes the low 5 bits of byte 6 and all of byte 7: 0x00B9 = 185. A non-zero
        // offset makes this a fragment even without MF.
        b[7] = 0xB9; // DF, offset 185 (last fragment)
        Assert.True(Module1.IPxHdr_IsFragment(h));
        Assert.False(Module1.IPxHdr_IsFirstFragment(h));
        Assert.Equal(185, Module1.IP4Hdr_GetFragmentOffset((cIP4HDR*)h));
    }

    [Fact]
    public void Ipv4HeaderChecksumRfc1071()
    {
        fixed (byte* p = Hex("45 00 00 73 00 00 40 00 40 11 12 34 c0 a8 00 01 c0 a8 00 c7 01 01 01 01"))
        {
            cIP4HDR* h = (cIP4HDR*)p;
            // 4500+0073+0000+4000+4011+c0a8+0001+c0a8+00c7 = 2479C -> 479E, ~ = B861.
            // The stale 1234 in the field cancels out; the result is in host order.
            Assert.Equal(0xB861, Module1.IP4Hdr_CalculateChecksum(h));
            Assert.False(Module1.IsIp4ChecksumValid(h));
            // IHL 6 with the option 0101 0101, total 0x77: 2479C+100+4+202 = 24AA2 -> 4AA4, ~ = B55B.
            p[0] = 0x46;
            p[3] = 0x77;
            Module1.UpdateIp4Checksum(h);
            // B55B is stored high byte first: 0xB5 = 181 and 0x5B = 91.
            Assert.Equal("181 91", p[10] + " " + p[11]);
            Assert.True(Module1.IsIp4ChecksumValid(h));
            // Changing a byte of the option word breaks the checksum, which shows that options are
            // included in the sum.
            p[22] = 0x00;
            Assert.False(Module1.IsIp4ChecksumValid(h));
        }
    }

    [Fact]
    public void Ipv6HeaderFieldsAndFragmentHeader()
    {
        byte* b = stackalloc byte[48];
        cIPxHDR* h = (cIPxHDR*)b;
        Module1.IPxHdr_Init(h, V6);
        Assert.Equal(40, Module1.IPxHdr_GetHeaderLength(h));
        *(uint*)b = 0x4523F16F; // 6F F1 23 45: traffic class FF is replaced, flow label 12345 kept
        Module1.IPxHdr_SetTrafficClass(h, 0xAB);
        Assert.Equal(Hex("6a b1 23 45"), Bytes(b, 4));
        Assert.Equal(0xAB, Module1.IPxHdr_GetTrafficClass(h));
        Module1.IPxHdr_SetTotalLength(h, 60);
        // Total 60 minus the 40 header bytes leaves a payload length of 20, stored in bytes 4..5.
        Assert.Equal("0 20", b[4] + " " + b[5]);
        Module1.IPxHdr_SetTotalLength(h, 30);
        // A total length below 40 gives a payload length of 0, while the payload pointer stays
        // just after the header.
        Assert.Equal(0, Module1.IPxHdr_GetPayloadLength(h));
        Assert.True(Module1.IPxHdr_GetPayload(h) == b + 40);
        Assert.True(Module1.IPxHdr_IsFirstFragment(h)); // no fragment header
        Module1.IPxHdr_SetProtocol(h, 44);
        // With next header 44, bytes 40.. are read as a fragment header; byte 40 is its own next
        // header (17, UDP).
        b[40] = 17;
        b[42] = 0x00;
        b[43] = 0x01; // offset 0, M: first fragment
        Assert.True(Module1.IPxHdr_IsFragment(h) && Module1.IPxHdr_IsFirstFragment(h));
        b[42] = 0x05;
        // 0x05C8 = 1480 = 185 * 8, with the M flag clear.
        b[43] = 0xC8; // offset 185 << 3
        Assert.False(Module1.IPxHdr_IsFirstFragment(h));
        Assert.Equal(185, Module1.IP6FragHdr_GetFragmentOffset((cIP6HDR_Frag*)(b + 40)));
    }

    [Fact]
    public void UdpOverIpv4AndTcpOverIpv6Checksums()
    {
        byte* b = stackalloc byte[64];
        cIPxHDR* h = (cIPxHDR*)b;
        // c0a8+0001+c0a8+00c7 +0011+000c | 04d2+0035+000c+0000+6162+6364 = 24C0E -> 4C10, ~ = B3EF
        byte* u = Build(b, V4, "192.168.0.1", "192.168.0.199", 17, Udp);
        *(ushort*)(u + 6) = Module1.UDPHdr_CalculateChecksum((cUDPHDR*)u, h);
        // B3EF is stored high byte first: 179 and 239.
        Assert.Equal("179 239", u[6] + " " + u[7]);
        Assert.True(Module1.UDPHdr_VerifyChecksum((cUDPHDR*)u, h));
        // The last data byte is changed, so the recomputed sum no longer matches.
        u[11] = 0x65; // "abce"
        Assert.False(Module1.UDPHdr_VerifyChecksum((cUDPHDR*)u, h));
        // 2*(2001+0db8)+1+2 +0014+0006 = 5B8F | 3039+0050+0001+5002+2000 = A08C; 5B8F+A08C = FC1B, ~ = 03E4
        byte* t = Build(b, V6, "2001:db8::1", "2001:db8::2", 6, Tcp);
        *(ushort*)(t + 16) = Module1.TCPHdr_CalculateChecksum((cTCPHDR*)t, h);
        // 03E4 is stored as 3 and 228.
        Assert.Equal("3 228", t[16] + " " + t[17]);
        Assert.True(Module1.TCPHdr_VerifyChecksum((cTCPHDR*)t, h));
        // Byte 23 is the last byte of the IPv6 source address; it enters the pseudo-header, so the
        // TCP checksum fails.
        b[23] = 3; // another source address
        Assert.False(Module1.TCPHdr_VerifyChecksum((cTCPHDR*)t, h));
    }

    [Fact]
    public void UdpZeroChecksumRules()
    {
        // Data 78b6 0000: 18748 + 78B6 = 1FFFE -> FFFF, ~ = 0, which UDP sends as FFFF (RFC 768).
        fixed (byte* p = Ip4(17, 0, "04 d2 00 35 00 0c 00 00 78 b6 00 00"))
        {
            cIPxHDR* h = (cIPxHDR*)p;
            cUDPHDR* u = (cUDPHDR*)(p + 20);
            // p + 26 is the UDP checksum field (20 + 6), and p + 28 is the first data byte.
            Assert.Equal(0xFFFF, Module1.UDPHdr_CalculateChecksum(u, h));
            *(ushort*)(p + 26) = 0xFFFF;
            Assert.True(Module1.UDPHdr_VerifyChecksum(u, h));
            p[28] = 0x99;
            Assert.False(Module1.UDPHdr_VerifyChecksum(u, h));
            *(ushort*)(p + 26) = 0; // stored 0: no checksum, accepted without summing
            Assert.True(Module1.UDPHdr_VerifyChecksum(u, h));
        }
    }

    [Fact]
    public void IcmpPseudoHeaderOnlyOverIpv6()
    {
        // ICMPv4 echo: 0800+0000+1234+0001 = 1A35, ~ = E5CA (no pseudo-header). A stale field cancels.
        fixed (byte* p = Ip4(1, 0, "08 00 77 77 12 34 00 01"))
        {
            cICMPHDR* c = (cICMPHDR*)(p + 20);
            *(ushort*)(p + 22) = Module1.ICMPHdr_CalculateChecksum(c, (cIPxHDR*)p);
            // E5CA is stored as 229 and 202.
            Assert.Equal("229 202", p[22] + " " + p[23]);
            Assert.True(Module1.ICMPHdr_VerifyChecksum(c, (cIPxHDR*)p));
            p[27] = 2;
            Assert.False(Module1.ICMPHdr_VerifyChecksum(c, (cIPxHDR*)p));
        }
        // ICMPv6 echo: 5B75 +0008+003a | 8000+1234+0001 = EDEC, ~ = 1213
        fixed (byte* p = Ip6(58, "80 00 00 00 12 34 00 01"))
        {
            cICMPHDR* c = (cICMPHDR*)(p + 40);
            *(ushort*)(p + 42) = Module1.ICMPHdr_CalculateChecksum(c, (cIPxHDR*)p);
            // 1213 is stored as 18 and 19.
            Assert.Equal("18 19", p[42] + " " + p[43]);
            Assert.True(Module1.ICMPHdr_VerifyChecksum(c, (cIPxHDR*)p));
            // Byte 8 is the first byte of the IPv6 source address, which only the ICMPv6
            // pseudo-header covers.
            p[8] = 0x30; // another source address
            Assert.False(Module1.ICMPHdr_VerifyChecksum(c, (cIPxHDR*)p));
        }
    }

    [Fact]
    public void SocketsOfIpv4AndIpv6Packets()
    {
        byte* b = stackalloc byte[64];
        cIPxSOCKET s4, s6, again;
        Build(b, V4, "192.168.0.1", "10.0.0.200", 17, Udp);
        Module1.IPxHdr_GetSocket((cIPxHDR*)b, &s4);
        Module1.IPxHdr_GetSocket((cIPxHDR*)b, &again);
        Assert.Equal("192.168.0.1 10.0.0.200", Text((cIP_Addr*)&s4) + " " + Text((cIP_Addr*)((byte*)&s4 + 17)));
        // Protocol 17, not a fragment, identification 0, ports valid, ports 1234 and 53, and ICMP
        // type and id 0.
        Assert.Equal("17 0 0 1 1234 53 0 0", Fields(&s4));
        // Two extractions from the same packet compare equal, so every byte of the socket is
        // written each time.
        Assert.True(Module1.IPxSocket_Equals(&s4, &again));
        Build(b, V6, "2001:db8::1", "fe80::2", 6, Tcp);
        Module1.IPxHdr_GetSocket((cIPxHDR*)b, &s6);
        Assert.Equal("2001:DB8:0:0:0:0:0:1 FE80:0:0:0:0:0:0:2", Text((cIP_Addr*)&s6) + " " + Text((cIP_Addr*)((byte*)&s6 + 17)));
        Assert.Equal("6 0 0 1 12345 80 0 0", Fields(&s6));
        Assert.False(Module1.IPxSocket_Equals(&s4, &s6));
        b[0] = 0x75; // no IP version: the socket is cleared
        Module1.IPxHdr_GetSocket((cIPxHDR*)b, &s6);
        // A cleared socket is all zeros except the ICMP type, which is 255, and its address has no
        // type, so Text returns null.
        Assert.Equal("0 0 0 0 0 0 255 0", Fields(&s6));
        Assert.Null(Text((cIP_Addr*)&s6));
    }

    [Fact]
    public void Ipv4SocketFragmentsAndIcmp()
    {
        // First fragment (MF, offset 0): identification and ports.
        Assert.EndsWith(" 17 1 43981 1 1234 53 0 0", Socket(Ip4(17, 0x2000, Udp)));
        // Later fragment: no transport header, options cleared.
        Assert.EndsWith(" 17 1 43981 0 0 0 255 0", Socket(Ip4(17, 0x00B9, Udp)));
        // Unfragmented datagram too short for both ports.
        Assert.EndsWith(" 6 0 0 0 0 0 255 0", Socket(Ip4(6, 0x4000, "04 d2")));
        // 43981 above is the template's identification 0xABCD. For ICMP the ports stay 0, and echo
        // request type 8 carries id 0x1234 = 4660.
        Assert.EndsWith(" 1 0 0 1 0 0 8 4660", Socket(Ip4(1, 0, "08 00 00 00 12 34 00 01")));
        Assert.EndsWith(" 1 0 0 1 0 0 0 4660", Socket(Ip4(1, 0, "00 00 00 00 12 34 00 01")));
        // Echo reply (type 0) also carries the id, but type 3 keeps its type with id 0.
        Assert.EndsWith(" 1 0 0 1 0 0 3 0", Socket(Ip4(1, 0, "03 01 00 00 12 34 00 01")));
    }

    [Fact]
    public void Ipv6SocketFragmentHeaderAndIcmpv6()
    {
        string frag = "11 00 00 01 01 02 03 04 "; // next UDP, offset 0, M, identification 0x01020304
        // The identification 0x01020304 prints as 16909060.
        Assert.EndsWith(" 17 1 16909060 1 1234 53 0 0", Socket(Ip6(44, frag + Udp)));
        frag = "11 00 05 c8 01 02 03 04 "; // offset 185
        Assert.EndsWith(" 17 1 16909060 0 0 0 255 0", Socket(Ip6(44, frag + Udp)));
        // A first fragment whose ICMPv6 data after the fragment header is shorter than 8 bytes.
        Assert.EndsWith(" 58 1 16909060 0 0 0 255 0", Socket(Ip6(44, "3a 00 00 01 01 02 03 04 81 00")));
        // Echo reply 129 carries id 4660, while type 1 below gets id 0.
        Assert.EndsWith(" 58 0 0 1 0 0 129 4660", Socket(Ip6(58, "81 00 00 00 12 34 00 01")));
        Assert.EndsWith(" 58 0 0 1 0 0 1 0", Socket(Ip6(58, "01 04 00 00 12 34 00 01")));
        // Two bytes cannot hold both UDP ports, so the ports are not valid.
        Assert.EndsWith(" 17 0 0 0 0 0 255 0", Socket(Ip6(17, "04 d2")));
    }

    [Fact]
    public void SocketClearAndEqualsCoverAllBytes()
    {
        cIPxSOCKET s, t;
        byte* b = (byte*)&s;
        for (int i = 0; i < 48; i++)
        {
            b[i] = 0xAA;
        }
        Module1.IPxSocket_Clear(&s);
        for (int i = 0; i < 48; i++)
        {
            // Clear writes all 48 bytes: 0 everywhere except byte 45, the ICMP type, which becomes
            // 255.
            Assert.Equal(i == 45 ? 255 : 0, b[i]);
        }
        Module1.IPxSocket_Clear(&t);
        Assert.True(Module1.IPxSocket_Equals(&s, &t));
        ((byte*)&t)[47] = 1;
        // A difference in the last byte, 47, is detected, so Equals compares up to the end of the
        // socket.
        Assert.False(Module1.IPxSocket_Equals(&s, &t));
    }
}
