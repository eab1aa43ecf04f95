using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The native types of the library, as the C++/CLI compiler exposes them: opaque blocks of the
// native size whose fields the code reaches through byte offsets. Only the fields and enum
// members that the code names are declared.

[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct cIP_Mask
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct cIPv4_Addr
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct cIPv6_Addr
{
}

/// <summary>
/// Address bytes 0..15 (an IPv4 address uses the first 4), then at byte 16 the type in the high
/// nibble and the type extension in the low nibble.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 17)]
[NativeCppClass]
internal struct cIP_Addr
{
    internal enum eAddrType
    {
        cIP_AddrTypeInvalid = 0,
        cIP_AddrType_IPv4 = 4,
        cIP_AddrType_IPv6 = 6
    }

    internal enum eAddrTypeExt
    {
    }
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct cIP4HDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct cIP6HDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct cIP6HDR_Frag
{
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct cIPxHDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct cIPxSOCKET
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct cICMPHDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct cUDPHDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct cTCPHDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct cTCPUDPHDR
{
}

[StructLayout(LayoutKind.Sequential, Size = 6)]
[NativeCppClass]
internal struct cMAC_Addr
{
}

/// <summary>
/// 4 capacity, 8 position, 12 overflow flag, 16 field width, 20 minimum digits, 24 number base,
/// 28 number start index, 32..65 number buffer, 72 buffer pointer (a whole 64-bit pointer; the
/// 32-bit build kept it at 0).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct COutStream
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct sTM
{
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct tm
{
}

[StructLayout(LayoutKind.Sequential, Size = 1)]
[NativeCppClass]
internal struct _iobuf
{
}

[StructLayout(LayoutKind.Sequential, Size = 3)]
[NativeCppClass]
internal struct sTZOFFSET
{
    public byte sign;
    public byte hour;
    public byte minute;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct cCX32_SIGFLTVAL
{
    public int mantissa;
    public int exponent;
}

[StructLayout(LayoutKind.Sequential, Size = 74)]
[NativeCppClass]
internal struct CFileHeader_PackageFile
{
}

[StructLayout(LayoutKind.Sequential, Size = 102)]
[NativeCppClass]
internal struct CFileHeader_PackageBlock
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 7)]
[NativeCppClass]
internal struct sBLOCKDATETIME
{
    public ushort year;
    public byte month;
    public byte day;
    public byte hour;
    public byte minute;
    public byte second;
}

[StructLayout(LayoutKind.Sequential, Size = 276)]
[NativeCppClass]
internal struct sPKGLIST_PKGINFO
{
}

[StructLayout(LayoutKind.Sequential, Size = 540)]
[NativeCppClass]
internal struct sPKGLIST_BLOCKINFO
{
}

[StructLayout(LayoutKind.Sequential, Size = 532)]
[NativeCppClass]
internal struct sPKGMAK_FILEINFO
{
}

internal enum eIPv6_NextHeader
{
    NH_TCP = 6,
    NH_UDP = 17,
    NH_FRAGMENT = 44,
    NH_ICMPV6 = 58
}

internal enum eIPv4_Protocol
{
    PROTO_ICMP = 1,
    PROTO_TCP = 6,
    PROTO_UDP = 17
}

internal enum eICMP4_TYPE
{
    ECHO_REPLY = 0,
    ECHO_REQUEST = 8
}

internal enum eICMP6_TYPE
{
    ECHO_REQUEST = 128,
    ECHO_REPLY = 129
}

internal enum eX29ERROR
{
    X29ERROR_SUCCESS,
    X29ERROR_INVALID_ASCII_STRING_LENGTH,
    X29ERROR_INVALID_CHARACTERS
}

internal enum ePKGMNGR_RC
{
    RC_OK,
    RC_ERROR_CANT_WRITE
}
