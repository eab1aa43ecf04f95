/*
 * Reads and writes IPv4 and IPv6 headers, addresses, prefix masks and 48-byte socket records
 * through raw pointers at fixed byte offsets, calling C runtime functions for memory, string and
 * byte-swap work. The family-neutral IPxHdr_ methods read the version nibble of the first header
 * byte and hand the same pointer to the IP4Hdr_ or IP6Hdr_ method of that family. Checksums are
 * built on IPCHKSUM_FastCalculateOnBuffer32: pseudo-header sums become the starting accumulator
 * for the TCP, UDP and ICMP sums, and the calculators seed the sum with the complement of the
 * stored checksum field. Addresses are parsed from text, IPv6 when a ':' appears, with an optional
 * "/N" prefix, and formatted through an output stream. The byte-order helpers swap without testing
 * the host, so all layouts here assume a little-endian machine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

internal partial class Module1
{
    /// <summary>
    /// Each import in this block binds the C runtime function of the same name, unless an
    /// EntryPoint renames it, with the cdecl convention; sizes and counts cross as 32-bit uint
    /// values.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int memcmp(void* buf1, void* buf2, uint count);

    /// <summary>
    /// _byteswap_ulong reverses the four bytes of its argument; be32toh and htobe32 are built on
    /// it, as the 16-bit pair is built on _byteswap_ushort.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint _byteswap_ulong(uint value);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint strlen(sbyte* str);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort _byteswap_ushort(ushort value);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memset(void* dest, int c, uint count);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memcpy(void* dest, void* src, uint count);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* memmove(void* dest, void* src, uint count);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint strcspn(sbyte* str, sbyte* charSet);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int isxdigit(int c);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int toupper(int c);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int isalnum(int c);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int atoi(sbyte* str);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int strncmp(sbyte* str1, sbyte* str2, uint count);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* strcpy(sbyte* dest, sbyte* src);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* strncpy(sbyte* dest, sbyte* src, uint count);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern _iobuf* fopen(sbyte* filename, sbyte* mode);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint fread(void* buffer, uint size, uint count, _iobuf* stream);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int fseek(_iobuf* stream, int offset, int origin);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint fwrite(void* buffer, uint size, uint count, _iobuf* stream);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int fclose(_iobuf* stream);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int fileno(_iobuf* stream);

    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int abs(int n);

    /// <summary>
    /// The returned pointer refers to a tm that the runtime holds, so its fields are read before
    /// the next call to the same function.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern tm* _localtime64(long* time);

    [DllImport("msvcrt.dll", EntryPoint = "_strnicmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int strnicmp(sbyte* str1, sbyte* str2, uint count);

    [DllImport("msvcrt.dll", EntryPoint = "strchr", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* CrtStrChr(sbyte* str, int c);

    [DllImport("msvcrt.dll", EntryPoint = "strstr", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* CrtStrStr(sbyte* str, sbyte* subStr);

    [DllImport("msvcrt.dll", EntryPoint = "malloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* @new(uint size);

    [DllImport("msvcrt.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void delete(void* block);

    /// <summary>
    /// Stores the prefix length as the mask's single byte, clamped to maxBits: numBits 40 with
    /// maxBits 32 stores 32. The cast to one byte means a maxBits above 255 would let a large value
    /// wrap, which is why the one-limit overload passes 255.
    /// </summary>
    internal unsafe static void IPMask_SetBits(cIP_Mask* c, uint numBits, uint maxBits)
    {
        uint bits;
        if (numBits <= maxBits)
        {
            bits = numBits;
        }
        else
        {
            bits = maxBits;
        }

        *((sbyte*)c) = (sbyte)bits;
    }

    /// <summary>
    /// A new mask starts as all bits, the same value IPMask_SetAll writes.
    /// </summary>
    internal unsafe static void IPMask_Init(cIP_Mask* c)
    {
        IPMask_SetAll(c);
    }

    /// <summary>
    /// 255 is the all-bits marker; IPMask_GetBits clamps it on read, so an IPv4 reader sees 32 and
    /// an IPv6 reader 128.
    /// </summary>
    internal unsafe static void IPMask_SetAll(cIP_Mask* c)
    {
        *((sbyte*)c) = unchecked((sbyte)255);
    }

    /// <summary>
    /// The 255 limit only keeps the value inside a byte; the clamp to the family width happens when
    /// the mask is read.
    /// </summary>
    internal unsafe static void IPMask_SetBits(cIP_Mask* c, uint numBits)
    {
        IPMask_SetBits(c, numBits, 255u);
    }

    /// <summary>
    /// These four helpers swap bytes without checking the host byte order, so they convert
    /// correctly on a little-endian host only; every header reader and writer below goes through
    /// them.
    /// </summary>
    internal static ushort be16toh(ushort x)
    {
        ushort result = _byteswap_ushort(x);
        return result;
    }

    internal static uint be32toh(uint x)
    {
        uint result = _byteswap_ulong(x);
        return result;
    }

    internal static ushort htobe16(ushort x)
    {
        ushort result = _byteswap_ushort(x);
        return result;
    }

    internal static uint htobe32(uint x)
    {
        uint result = _byteswap_ulong(x);
        return result;
    }

    /// <summary>
    /// Zeroes the four address bytes and returns the same pointer so the call can be nested inside
    /// another.
    /// </summary>
    internal unsafe static cIPv4_Addr* IPv4Addr_Init(cIPv4_Addr* c)
    {
        *((int*)c) = 0;
        return c;
    }

    /// <summary>
    /// The value is copied as a host-order number; header writers turn it into network order only
    /// when they store it into a packet.
    /// </summary>
    internal unsafe static cIPv4_Addr* IPv4Addr_Init(cIPv4_Addr* c, uint* address)
    {
        *((int*)c) = *((int*)address);
        return c;
    }

    internal unsafe static void IPv4Addr_Set(cIPv4_Addr* c, uint* address)
    {
        *((int*)c) = *((int*)address);
    }

    internal unsafe static uint IPv4Addr_Get(cIPv4_Addr* c)
    {
        uint result = (uint)(*((int*)c));
        return result;
    }

    internal unsafe static void IPv4Addr_Assign(cIPv4_Addr* c, uint* address)
    {
        IPv4Addr_Set(c, address);
    }

    /// <summary>
    /// Compares the stored 32-bit values as unsigned numbers, so 0x0A000001 sorts before 0xC0A80001
    /// even though the second has the sign bit set as an int; the result is only ever -1, 0 or 1.
    /// </summary>
    internal unsafe static int IPv4Addr_Compare(cIPv4_Addr* c, cIPv4_Addr* other)
    {
        int comparison;
        if (*((int*)c) == *((int*)other))
        {
            comparison = 0;
        }
        else
        {
            int order;
            if ((uint)(*((int*)c)) < (uint)(*((int*)other)))
            {
                order = -1;
            }
            else
            {
                order = 1;
            }

            comparison = order;
        }

        int result = comparison;
        return result;
    }

    /// <summary>
    /// Bytes 6-7 hold the three flag bits on top and the 13-bit fragment offset below them; the
    /// value is returned in host order.
    /// </summary>
    internal unsafe static ushort IP4Hdr_GetFlagsAndOffset(cIP4HDR* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 6)));
        return result;
    }

    /// <summary>
    /// On a little-endian host the int store puts 0x45 in byte 0, which IP4Hdr_GetHeaderLength
    /// reads as 5 words, 20 bytes, and IPxHdr_GetVersion as 4; together the three stores zero the
    /// other 19 bytes, checksum and both addresses included.
    /// </summary>
    internal unsafe static void IP4Hdr_Init(cIP4HDR* c)
    {
        *((int*)c) = 69;
        *((long*)((byte*)c + 12)) = 0L;
        *((long*)((byte*)c + 4)) = 0L;
        return;
    }

    /// <summary>
    /// The low nibble of byte 0 counts 32-bit words and shifting left by 2 turns it into bytes:
    /// 0x45 gives 20, and the largest nibble, 15, gives 60.
    /// </summary>
    internal unsafe static byte IP4Hdr_GetHeaderLength(cIP4HDR* c)
    {
        byte result = (byte)((*(byte*)c & 15) << 2);
        return result;
    }

    internal unsafe static void IP4Hdr_ClearTrafficClass(cIP4HDR* c)
    {
        *((sbyte*)((byte*)c + 1)) = 0;
        return;
    }

    internal unsafe static void IP4Hdr_SetTrafficClass(cIP4HDR* c, byte trafficClass)
    {
        *((byte*)c + 1) = trafficClass;
        return;
    }

    internal unsafe static byte IP4Hdr_GetTrafficClass(cIP4HDR* c)
    {
        byte result = *((byte*)c + 1);
        return result;
    }

    /// <summary>
    /// Total length covers the header and the payload and is stored big-endian in bytes 2-3.
    /// </summary>
    internal unsafe static void IP4Hdr_SetTotalLength(cIP4HDR* c, ushort totLen)
    {
        *((ushort*)((byte*)c + 2)) = htobe16(totLen);
        return;
    }

    internal unsafe static ushort IP4Hdr_GetTotalLength(cIP4HDR* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 2)));
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IP4Hdr_IsFragment(cIP4HDR* c)
    {
        // Mask 0x3FFF keeps the more-fragments flag (bit 13) and the 13-bit offset but not the
        // don't-fragment bit, so the first fragment is caught by its flag and the later ones by
        // their nonzero offset.
        int flag;
        if ((IP4Hdr_GetFlagsAndOffset(c) & 16383) != 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IP4Hdr_IsFirstFragment(cIP4HDR* c)
    {
        // Only the offset is tested, so a packet that is not fragmented at all also has offset 0
        // and returns true.
        int flag;
        if (IP4Hdr_GetFragmentOffset(c) == 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    internal unsafe static ushort IP4Hdr_GetFragmentOffset(cIP4HDR* c)
    {
        // 0x1FFF drops the three flag bits; the offset stays in the 8-byte units it has in the
        // header and is not scaled to bytes.
        ushort result = (ushort)(IP4Hdr_GetFlagsAndOffset(c) & 8191u);
        return result;
    }

    internal unsafe static void IP4Hdr_ClearTtl(cIP4HDR* c)
    {
        *((sbyte*)((byte*)c + 8)) = 0;
        return;
    }

    internal unsafe static void IP4Hdr_SetTtl(cIP4HDR* c, byte pTtl)
    {
        *((byte*)c + 8) = pTtl;
        return;
    }

    internal unsafe static byte IP4Hdr_GetTtl(cIP4HDR* c)
    {
        byte result = *((byte*)c + 8);
        return result;
    }

    internal unsafe static void IP4Hdr_SetProtocol(cIP4HDR* c, eIPv4_Protocol prot)
    {
        *((byte*)c + 9) = (byte)prot;
        return;
    }

    internal unsafe static eIPv4_Protocol IP4Hdr_GetProtocol(cIP4HDR* c)
    {
        eIPv4_Protocol result = (eIPv4_Protocol)(*((byte*)c + 9));
        return result;
    }

    /// <summary>
    /// The host-order address is swapped to network order before it is written to bytes 12-15; the
    /// destination setter below does the same for bytes 16-19.
    /// </summary>
    internal unsafe static void IP4Hdr_SetSourceAddress(cIP4HDR* c, cIPv4_Addr* address)
    {
        *((int*)((byte*)c + 12)) = unchecked((int)htobe32(IPv4Addr_Get(address)));
        return;
    }

    internal unsafe static void IP4Hdr_SetDestinationAddress(cIP4HDR* c, cIPv4_Addr* address)
    {
        *((int*)((byte*)c + 16)) = unchecked((int)htobe32(IPv4Addr_Get(address)));
        return;
    }

    /// <summary>
    /// The pseudo-header of RFC 768 and 793: source and destination address, protocol and the
    /// upper-layer length.
    /// </summary>
    internal unsafe static ushort IP4Hdr_PseudoHeaderChecksum(cIP4HDR* c, ushort initialAccumulatorValue)
    {
        // Bytes 12 to 19 hold source and destination together, and the length passed is the
        // payload length derived from total and header length, since IPv4 stores no separate
        // upper-layer length.
        ushort result = IPCHKSUM_PseudoHeader((byte*)c + 12, 8u, (byte)IP4Hdr_GetProtocol(c), IP4Hdr_GetPayloadLength(c), initialAccumulatorValue);
        return result;
    }

    /// <summary>
    /// The payload starts after the variable header length, so IPv4 options are skipped: a header
    /// length of 24 puts the payload at byte 24.
    /// </summary>
    internal unsafe static byte* IP4Hdr_GetPayload(cIP4HDR* c)
    {
        byte* result = (byte*)c + IP4Hdr_GetHeaderLength(c);
        return result;
    }

    /// <summary>
    /// Total length becomes header length plus payloadLen; the sum is cut to 16 bits, so it has to
    /// stay within 65535 to be stored as given.
    /// </summary>
    internal unsafe static void IP4Hdr_SetPayloadLength(cIP4HDR* c, ushort payloadLen)
    {
        IP4Hdr_SetTotalLength(c, (ushort)((uint)IP4Hdr_GetHeaderLength(c) + (uint)payloadLen));
        return;
    }

    internal unsafe static byte* IP4Hdr_GetPayloadConst(cIP4HDR* c)
    {
        byte* result = (byte*)c + IP4Hdr_GetHeaderLength(c);
        return result;
    }

    /// <summary>
    /// Total length minus header length, floored at 0: a total of 60 with a 20-byte header gives
    /// 40, while a total of 12 gives 0 instead of wrapping to a large number.
    /// </summary>
    internal unsafe static ushort IP4Hdr_GetPayloadLength(cIP4HDR* c)
    {
        int length;
        if (IP4Hdr_GetTotalLength(c) > IP4Hdr_GetHeaderLength(c))
        {
            length = IP4Hdr_GetTotalLength(c) - IP4Hdr_GetHeaderLength(c);
        }
        else
        {
            length = 0;
        }

        ushort result = unchecked((ushort)length);
        return result;
    }

    internal unsafe static cIPv6_Addr* IPv6Addr_Init(cIPv6_Addr* c)
    {
        IPv6Addr_Clear(c);
        return c;
    }

    /// <summary>
    /// Clears the 16 address bytes with four 32-bit stores.
    /// </summary>
    internal unsafe static void IPv6Addr_Clear(cIPv6_Addr* c)
    {
        *((int*)((byte*)c + 12)) = 0;
        *((int*)((byte*)c + 8)) = 0;
        *((int*)((byte*)c + 4)) = 0;
        *((int*)c) = 0;
        return;
    }

    /// <summary>
    /// Writing the int 96 (0x60) on a little-endian host sets version 6 and clears traffic class
    /// and flow label. The payload length is cleared, the next header byte is set to 59 and the hop
    /// limit to 0. The source address (offset 8) and destination address (offset 24) are cleared.
    /// </summary>
    internal unsafe static void IP6Hdr_Init(cIP6HDR* c)
    {
        *((int*)c) = 96;
        *((short*)((byte*)c + 4)) = 0;
        *((sbyte*)((byte*)c + 6)) = 59;
        *((sbyte*)((byte*)c + 7)) = 0;
        IPv6Addr_Clear((cIPv6_Addr*)((byte*)c + 8));
        IPv6Addr_Clear((cIPv6_Addr*)((byte*)c + 24));
        return;
    }

    internal unsafe static void IP6Hdr_ClearTrafficClass(cIP6HDR* c)
    {
        IP6Hdr_SetTrafficClass(c, 0);
    }

    /// <summary>
    /// The word is read to host order, edited and written back in network order so the bit
    /// positions match the wire layout. 0xF00FFFFF keeps the version (bits 28-31) and the flow
    /// label (bits 0-19) and clears bits 20-27, into which the new class is shifted.
    /// </summary>
    internal unsafe static void IP6Hdr_SetTrafficClass(cIP6HDR* c, byte trafficClass)
    {
        *((int*)c) = unchecked((int)htobe32(be32toh(unchecked((uint)(*((int*)c)))) & 4027580415u | (uint)(trafficClass & 255) << 20));
    }

    internal unsafe static byte IP6Hdr_GetTrafficClass(cIP6HDR* c)
    {
        // A first word of 0x6B800000 (version 6, class 0xB8) shifted right by 20 is 0x6B8, and
        // masking with 0xFF leaves 0xB8.
        byte result = unchecked((byte)(be32toh(unchecked((uint)(*((int*)c)))) >> 20 & 255u));
        return result;
    }

    /// <summary>
    /// Bytes 4-5 count only what follows the 40-byte fixed header, stored big-endian.
    /// </summary>
    internal unsafe static void IP6Hdr_SetPayloadLength(cIP6HDR* c, ushort payloadLen)
    {
        *((ushort*)((byte*)c + 4)) = htobe16(payloadLen);
        return;
    }

    internal unsafe static ushort IP6Hdr_GetPayloadLength(cIP6HDR* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 4)));
        return result;
    }

    /// <summary>
    /// A total is turned into a payload length by removing the fixed 40 bytes, floored at 0: 100
    /// stores 60, and 30 stores 0.
    /// </summary>
    internal unsafe static void IP6Hdr_SetTotalLength(cIP6HDR* c, ushort totalLength)
    {
        int length;
        if (totalLength > 40)
        {
            length = totalLength - 40;
        }
        else
        {
            length = 0;
        }

        ushort payloadLen = unchecked((ushort)length);
        IP6Hdr_SetPayloadLength(c, payloadLen);
    }

    /// <summary>
    /// Adds back the 40 fixed bytes; a payload above 65495 wraps when the sum is cut to 16 bits.
    /// </summary>
    internal unsafe static ushort IP6Hdr_GetTotalLength(cIP6HDR* c)
    {
        ushort result = (ushort)((uint)IP6Hdr_GetPayloadLength(c) + 40u);
        return result;
    }

    /// <summary>
    /// Byte 6 names whatever header follows the fixed one, which may be an extension header rather
    /// than the upper-layer protocol.
    /// </summary>
    internal unsafe static void IP6Hdr_SetNextHeader(cIP6HDR* c, eIPv6_NextHeader nextHeader)
    {
        *((byte*)c + 6) = (byte)nextHeader;
        return;
    }

    internal unsafe static eIPv6_NextHeader IP6Hdr_GetNextHeader(cIP6HDR* c)
    {
        eIPv6_NextHeader result = (eIPv6_NextHeader)(*((byte*)c + 6));
        return result;
    }

    internal unsafe static void IP6Hdr_ClearHopLimit(cIP6HDR* c)
    {
        *((sbyte*)((byte*)c + 7)) = 0;
        return;
    }

    internal unsafe static void IP6Hdr_SetHopLimit(cIP6HDR* c, byte hopLimit)
    {
        *((byte*)c + 7) = hopLimit;
        return;
    }

    internal unsafe static byte IP6Hdr_GetHopLimit(cIP6HDR* c)
    {
        byte result = *((byte*)c + 7);
        return result;
    }

    /// <summary>
    /// The pointer points into the header itself, so writes through it change the packet.
    /// </summary>
    internal unsafe static cIPv6_Addr* IP6Hdr_GetSourceAddress(cIP6HDR* c)
    {
        cIPv6_Addr* result = (cIPv6_Addr*)((byte*)c + 8);
        return result;
    }

    internal unsafe static cIPv6_Addr* IP6Hdr_GetDestinationAddress(cIP6HDR* c)
    {
        cIPv6_Addr* result = (cIPv6_Addr*)((byte*)c + 24);
        return result;
    }

    /// <summary>
    /// Copies the address into bytes 8-23; the destination setter below uses bytes 24-39.
    /// </summary>
    internal unsafe static void IP6Hdr_SetSourceAddress(cIP6HDR* c, cIPv6_Addr* address)
    {
        SetIpv6FromBytes((cIPv6_Addr*)((byte*)c + 8), address);
        return;
    }

    internal unsafe static void IP6Hdr_SetDestinationAddress(cIP6HDR* c, cIPv6_Addr* address)
    {
        SetIpv6FromBytes((cIPv6_Addr*)((byte*)c + 24), address);
        return;
    }

    /// <summary>
    /// The pseudo-header of RFC 8200 section 8.1: both addresses, the upper-layer length and the
    /// next header.
    /// </summary>
    internal unsafe static ushort IP6Hdr_PseudoHeaderChecksum(cIP6HDR* c, ushort initialAccumulatorValue)
    {
        // Source and destination lie back to back from byte 8, so one 32-byte span covers both.
        ushort result = IPCHKSUM_PseudoHeader((byte*)c + 8, 32u, (byte)IP6Hdr_GetNextHeader(c), IP6Hdr_GetPayloadLength(c), initialAccumulatorValue);
        return result;
    }

    /// <summary>
    /// The payload begins straight after the fixed 40 bytes, so any extension headers count as part
    /// of it.
    /// </summary>
    internal unsafe static byte* IP6Hdr_GetPayload(cIP6HDR* c)
    {
        byte* result = (byte*)c + 40;
        return result;
    }

    internal unsafe static byte* IP6Hdr_GetPayloadConst(cIP6HDR* c)
    {
        byte* result = (byte*)c + 40;
        return result;
    }

    /// <summary>
    /// Bytes 2-3 of the fragment header hold the offset in the top 13 bits, then two reserved bits
    /// and the more-fragments flag in bit 0.
    /// </summary>
    internal unsafe static ushort IP6FragHdr_GetFlagsAndOffset(cIP6HDR_Frag* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 2)));
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IP6FragHdr_IsFirstFragment(cIP6HDR_Frag* c)
    {
        // Offset 0 marks the first fragment whatever the more-fragments flag says.
        int flag;
        if (IP6FragHdr_GetFragmentOffset(c) == 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    internal unsafe static ushort IP6FragHdr_GetFragmentOffset(cIP6HDR_Frag* c)
    {
        // Shifting right by 3 drops the reserved bits and the flag and leaves the offset in 8-byte
        // units.
        ushort result = (ushort)(IP6FragHdr_GetFlagsAndOffset(c) >> 3);
        return result;
    }

    /// <summary>
    /// Resets c to IPv4 with zeroed bytes and returns the same storage viewed as a cIPv4_Addr,
    /// which overlays the first four of the 16 address bytes.
    /// </summary>
    internal unsafe static cIPv4_Addr* IPAddr_InitIPv4(cIP_Addr* c)
    {
        IPAddr_Reset(c, cIP_Addr.eAddrType.cIP_AddrType_IPv4);
        cIPv4_Addr* result = (cIPv4_Addr*)c;
        return result;
    }

    internal unsafe static cIPv6_Addr* IPAddr_InitIPv6(cIP_Addr* c)
    {
        IPAddr_Reset(c, cIP_Addr.eAddrType.cIP_AddrType_IPv6);
        cIPv6_Addr* result = (cIPv6_Addr*)c;
        return result;
    }

    internal unsafe static void IPAddr_SetIPv4(cIP_Addr* c, uint* address)
    {
        // The reset runs first, so the family nibble is set and the type extension cleared before
        // the value is copied in.
        IPv4Addr_Assign(IPAddr_InitIPv4(c), address);
    }

    internal unsafe static void IPAddr_SetIPv6(cIP_Addr* c, cIPv6_Addr* address)
    {
        SetIpv6FromBytes(IPAddr_InitIPv6(c), address);
    }

    /// <summary>
    /// There is no type check here: on an IPv6 address this gives a view of its first four bytes.
    /// </summary>
    internal unsafe static cIPv4_Addr* IPAddr_GetIPv4(cIP_Addr* c)
    {
        cIPv4_Addr* result = (cIPv4_Addr*)c;
        return result;
    }

    internal unsafe static cIPv6_Addr* IPAddr_GetIPv6(cIP_Addr* c)
    {
        cIPv6_Addr* result = (cIPv6_Addr*)c;
        return result;
    }

    /// <summary>
    /// Byte 16, after the 16 address bytes, holds the family in its high nibble and the type
    /// extension in its low nibble.
    /// </summary>
    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_IsIPv4(cIP_Addr* c)
    {
        int flag;
        if ((cIP_Addr.eAddrType)(*((byte*)c + 16) >> 4 & 15) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_IsIPv6(cIP_Addr* c)
    {
        int flag;
        if ((cIP_Addr.eAddrType)(*((byte*)c + 16) >> 4 & 15) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    /// <summary>
    /// The low nibble of byte 16; 0 means no extension, which is what IPAddr_HasTypeExt tests.
    /// </summary>
    internal unsafe static cIP_Addr.eAddrTypeExt IPAddr_GetTypeExt(cIP_Addr* c)
    {
        cIP_Addr.eAddrTypeExt result = (cIP_Addr.eAddrTypeExt)(*((byte*)c + 16) & 15);
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_HasTypeExt(cIP_Addr* c)
    {
        int flag;
        if ((int)IPAddr_GetTypeExt(c) != 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    /// <summary>
    /// Keeps the family nibble and replaces only the low nibble, so values above 15 lose their
    /// upper bits.
    /// </summary>
    internal unsafe static void IPAddr_SetTypeExt(cIP_Addr* c, cIP_Addr.eAddrTypeExt addrTypeExt)
    {
        *((sbyte*)((byte*)c + 16)) = unchecked((sbyte)(*((byte*)c + 16) & 240 | (byte)((int)addrTypeExt & 15)));
        return;
    }

    /// <summary>
    /// Resets both embedded addresses, at offsets 0 and 17 with 17 bytes each, to the invalid type,
    /// zeroes bytes 34-39 and then the option bytes, so all 48 bytes of the record get a defined
    /// value before IPxSocket_Equals compares them.
    /// </summary>
    internal unsafe static void IPxSocket_Clear(cIPxSOCKET* c)
    {
        IPAddr_Reset((cIP_Addr*)c, cIP_Addr.eAddrType.cIP_AddrTypeInvalid);
        IPAddr_Reset((cIP_Addr*)((byte*)c + 17), cIP_Addr.eAddrType.cIP_AddrTypeInvalid);
        *((sbyte*)((byte*)c + 34)) = 0;
        *((sbyte*)((byte*)c + 35)) = 0;
        *((int*)((byte*)c + 36)) = 0;
        IPxSocket_ClearOptions(c);
    }

    /// <summary>
    /// Writes bytes 40 to 47: byte 45 gets 255 and the rest become 0.
    /// </summary>
    internal unsafe static void IPxSocket_ClearOptions(cIPxSOCKET* c)
    {
        *((sbyte*)((byte*)c + 40)) = 0;
        *((short*)((byte*)c + 43)) = 0;
        *((short*)((byte*)c + 41)) = 0;
        *((sbyte*)((byte*)c + 45)) = unchecked((sbyte)255);
        *((short*)((byte*)c + 46)) = 0;
    }

    /// <summary>
    /// Both header formats keep the version in the high nibble of the first byte, so it can be read
    /// before the family is known.
    /// </summary>
    internal unsafe static byte IPxHdr_GetVersion(cIPxHDR* c)
    {
        byte result = unchecked((byte)(*((byte*)c) >> 4));
        return result;
    }

    /// <summary>
    /// Versions other than 4 and 6 give the invalid type, which the IPxHdr_ dispatchers answer with
    /// 0, null, false or no write, except IPxHdr_GetSocket, which clears the socket instead.
    /// </summary>
    internal unsafe static cIP_Addr.eAddrType IPxHdr_GetAddrType(cIPxHDR* c)
    {
        cIP_Addr.eAddrType result;
        uint version = IPxHdr_GetVersion(c);
        if (version == 4u)
        {
            result = cIP_Addr.eAddrType.cIP_AddrType_IPv4;
        }
        else if (version == 6u)
        {
            result = cIP_Addr.eAddrType.cIP_AddrType_IPv6;
        }
        else
        {
            result = cIP_Addr.eAddrType.cIP_AddrTypeInvalid;
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPxHdr_IsIPv6(cIPxHDR* c)
    {
        int flag;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    /// <summary>
    /// First puts addrType into the high nibble of byte 16 while keeping the low nibble, then
    /// clears the low nibble, so the type extension always ends at 0; the 16 address bytes are
    /// zeroed by two 64-bit stores. Bits of addrType above 15 are dropped.
    /// </summary>
    internal unsafe static void IPAddr_Reset(cIP_Addr* c, cIP_Addr.eAddrType addrType)
    {
        *((sbyte*)((byte*)c + 16)) = unchecked((sbyte)(*((byte*)c + 16) & 15 | ((byte)((int)addrType & 15)) << 4));
        *((sbyte*)((byte*)c + 16)) = unchecked((sbyte)(*((byte*)c + 16) & 240));
        *((long*)((byte*)c + 8)) = 0L;
        *((long*)c) = 0L;
        return;
    }

    /// <summary>
    /// Only c's family nibble chooses the comparison; other is read in the same format without a
    /// check of its own, and any family other than 4 or 6 compares equal, giving 0.
    /// </summary>
    internal unsafe static int IPAddr_Compare(cIP_Addr* c, cIP_Addr* other)
    {
        int result;
        int version = (byte)(*((byte*)c + 16) >> 4 & 15);
        switch (version)
        {
            case 4:
            {
                result = IPv4Addr_Compare(IPAddr_GetIPv4(c), IPAddr_GetIPv4(other));
                break;
            }
            case 6:
            {
                result = CompareIpv6(IPAddr_GetIPv6(c), IPAddr_GetIPv6(other));
                break;
            }
            default:
            {
                result = 0;
                break;
            }
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_Parse(cIP_Addr* c, sbyte* stringPtr)
    {
        bool result;
        // A null string fails at once; otherwise strlen supplies the length, so the text has to be
        // null-terminated.
        if (stringPtr != null)
        {
            result = IPAddr_Parse(c, (void*)stringPtr, strlen(stringPtr));
        }
        else
        {
            result = false;
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_Parse(cIP_Addr* c, sbyte* stringPtr, cIP_Mask* mask)
    {
        bool result;
        if (stringPtr != null)
        {
            result = IPAddr_Parse(c, (void*)stringPtr, strlen(stringPtr), mask);
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Text with a ':' is an IPv6 address, any other an IPv4 one.
    /// </summary>
    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_Parse(cIP_Addr* c, void* stringPtr, uint stringLen)
    {
        bool isIPv6 = false;
        for (uint i = 0u; i < stringLen; i++)
        {
            if (*((sbyte*)stringPtr + i) == 58)
            {
                isIPv6 = true;
            }
        }

        bool result;
        if (isIPv6)
        {
            // IPAddr_InitIPv6 resets c before the parser runs, so c already carries the new family
            // and zero bytes even when parsing then fails; the IPv4 branch behaves the same way.
            result = ParseIpv6(IPAddr_InitIPv6(c), stringPtr, stringLen);
        }
        else
        {
            result = IPv4Addr_Parse(IPAddr_InitIPv4(c), stringPtr, stringLen);
        }

        return result;
    }

    /// <summary>
    /// The address may be followed by "/N", a prefix length of one to three digits, clamped to the
    /// family width. Without it the mask is set to all bits.
    /// </summary>
    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_Parse(cIP_Addr* c, void* stringPtr, uint stringLen, cIP_Mask* mask)
    {
        sbyte* str = (sbyte*)stringPtr;
        uint addressLen = 0u;
        while (addressLen < stringLen && str[addressLen] != 47)
        {
            addressLen++;
        }

        // Only the text before '/' is parsed as the address; when that fails, mask is left
        // untouched.
        bool result = IPAddr_Parse(c, stringPtr, addressLen);
        if (result && addressLen == stringLen)
        {
            IPMask_SetAll(mask);
        }
        else if (result)
        {
            // The number of characters after '/': 1 for "/8", and 0 for a bare trailing '/', which
            // then fails the one-to-three-digit rule.
            uint digits = stringLen - addressLen - 1u;
            uint bits = 0u;
            result = digits >= 1u && digits <= 3u;
            for (uint i = addressLen + 1u; result && i < stringLen; i++)
            {
                // bits is updated even for the character that fails, but the loop then stops and
                // the mask is not set, so the partial value is discarded.
                result = IsDigit(str[i]);
                bits = bits * 10u + (uint)(str[i] - 48);
            }

            if (result)
            {
                IPMask_SetBits(mask, bits, IPAddr_IsIPv4(c) ? 32u : 128u);
            }
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPAddr_ToString(cIP_Addr* c, sbyte* stringPtr, uint stringMaxLen, [MarshalAs(UnmanagedType.U1)] bool zeroPadding)
    {
        bool result;
        int hasLength;
        // Dispatches on the family nibble; an address of neither family returns false and, when
        // there is room, leaves an empty string.
        if (IPAddr_IsIPv4(c))
        {
            result = IPv4Addr_ToString(IPAddr_GetIPv4(c), stringPtr, stringMaxLen, zeroPadding);
        }
        else
        {
            if (IPAddr_IsIPv6(c))
            {
                result = IPv6Addr_ToString(IPAddr_GetIPv6(c), stringPtr, stringMaxLen, zeroPadding);
            }
            else
            {
                result = false;
                int hasBuffer;
                if (stringPtr != null)
                {
                    hasBuffer = 1;
                }
                else
                {
                    hasBuffer = 0;
                }

                if (stringMaxLen > 0u)
                {
                    hasLength = 1;
                }
                else
                {
                    hasLength = 0;
                }

                // The terminator is written only with a non-null buffer and a nonzero length, so a
                // null or zero-sized buffer is never touched.
                if ((hasBuffer & hasLength) != 0)
                {
                    *stringPtr = 0;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Dotted decimal, each field in three digits with zeroPadding. False, with the text cut,
    /// when the text and its terminator do not fit in stringMaxLen.
    /// </summary>
    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPv4Addr_ToString(cIPv4_Addr* c, sbyte* stringPtr, uint stringMaxLen, [MarshalAs(UnmanagedType.U1)] bool zeroPadding)
    {
        COutStream stream;
        // A null buffer gives the stream a capacity of 0, so formatting still runs but has nowhere
        // to write.
        InitStream(&stream, stringPtr, stringPtr != null ? stringMaxLen : 0u);
        DispIpAddress(&stream, IPv4Addr_Get(c), zeroPadding ? 1 : 0);
        WriteChar(&stream, 0);
        // The stream's flag byte records that the output did not fit, and the result is its
        // negation.
        bool result = !OutStream_GetFlag(&stream);
        return result;
    }

    /// <summary>
    /// Eight hex groups separated by ':', each in four digits with zeroPadding. False, with the
    /// text cut, when the text and its terminator do not fit in stringMaxLen.
    /// </summary>
    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPv6Addr_ToString(cIPv6_Addr* c, sbyte* stringPtr, uint stringMaxLen, [MarshalAs(UnmanagedType.U1)] bool zeroPadding)
    {
        COutStream stream;
        InitStream(&stream, stringPtr, stringPtr != null ? stringMaxLen : 0u);
        // No "::" shortening is done and all eight groups are written, so the unpadded text of an
        // all-zero address is "0:0:0:0:0:0:0:0", 15 characters plus the terminator; with padding
        // it takes 39 plus the terminator.
        for (uint i = 0u; i < 8u; i++)
        {
            if (i != 0u)
            {
                WriteChar(&stream, 58);
            }

            // The last argument is the minimum digit count: 4 turns a group of 0xDB8 into "0db8",
            // while 1 lets a group print in as few digits as it needs.
            WriteHex(&stream, GetIpv6Word(c, i), 0, zeroPadding ? 4u : 1u);
        }

        WriteChar(&stream, 0);
        bool result = !OutStream_GetFlag(&stream);
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPxSocket_Equals(cIPxSOCKET* c, cIPxSOCKET* other)
    {
        int flag;
        // Compares the two 48-byte records byte for byte, options included, so two sockets are
        // equal only when every byte matches; IPxSocket_Clear writes all 48 bytes, which gives
        // unused fields a fixed value for this comparison.
        if (memcmp(c, other, 48u) == 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        bool result = flag != 0;
        return result;
    }

    internal unsafe static void IPxHdr_Init(cIPxHDR* c, cIP_Addr.eAddrType IPVersion)
    {
        // Writes a blank header of the chosen family over the buffer, which must hold 20 bytes for
        // IPv4 or 40 for IPv6; any other addrType leaves the buffer untouched.
        if (IPVersion == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_Init((cIP4HDR*)c);
        }
        else if (IPVersion == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_Init((cIP6HDR*)c);
        }

        return;
    }

    internal unsafe static byte IPxHdr_GetHeaderLength(cIPxHDR* c)
    {
        byte result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetHeaderLength((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                // For IPv6 only the fixed 40 bytes are returned; extension headers are not
                // counted.
                result = 40;
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_ClearTrafficClass(cIPxHDR* c)
    {
        // This and the dispatchers below test the version nibble again in each branch, so the
        // header's first byte has to hold a valid version, for example from IPxHdr_Init, before
        // any of them is called.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_ClearTrafficClass((cIP4HDR*)c);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_ClearTrafficClass((cIP6HDR*)c);
        }

        return;
    }

    internal unsafe static void IPxHdr_SetTrafficClass(cIPxHDR* c, byte trafficClass)
    {
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetTrafficClass((cIP4HDR*)c, trafficClass);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetTrafficClass((cIP6HDR*)c, trafficClass);
        }

        return;
    }

    internal unsafe static byte IPxHdr_GetTrafficClass(cIPxHDR* c)
    {
        byte result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            // For IPv4 the whole second byte, DSCP and ECN together, is returned, matching the 8
            // bits the IPv6 getter extracts from the first word.
            result = IP4Hdr_GetTrafficClass((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetTrafficClass((cIP6HDR*)c);
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_ClearTtl(cIPxHDR* c)
    {
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_ClearTtl((cIP4HDR*)c);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_ClearHopLimit((cIP6HDR*)c);
        }

        return;
    }

    internal unsafe static void IPxHdr_SetTtl(cIPxHDR* c, byte ttlHopLimit)
    {
        // IPv4 TTL and IPv6 hop limit are treated as one value: byte 8 of an IPv4 header, byte 7
        // of an IPv6 one.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetTtl((cIP4HDR*)c, ttlHopLimit);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetHopLimit((cIP6HDR*)c, ttlHopLimit);
        }

        return;
    }

    internal unsafe static byte IPxHdr_GetTtl(cIPxHDR* c)
    {
        byte result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetTtl((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetHopLimit((cIP6HDR*)c);
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_SetTotalLength(cIPxHDR* c, ushort totalLength)
    {
        // Callers pass the total including the header; for IPv6 the stored field is the payload
        // length, so the setter subtracts the 40 fixed bytes.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetTotalLength((cIP4HDR*)c, totalLength);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetTotalLength((cIP6HDR*)c, totalLength);
        }

        return;
    }

    internal unsafe static ushort IPxHdr_GetTotalLength(cIPxHDR* c)
    {
        ushort result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetTotalLength((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetTotalLength((cIP6HDR*)c);
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_SetProtocol(cIPxHDR* c, byte protocolNextHeader)
    {
        // The value is written to IPv4 byte 9 or IPv6 byte 6 with only a cast and no check of its
        // range.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetProtocol((cIP4HDR*)c, (eIPv4_Protocol)protocolNextHeader);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetNextHeader((cIP6HDR*)c, (eIPv6_NextHeader)protocolNextHeader);
        }

        return;
    }

    internal unsafe static byte IPxHdr_GetProtocol(cIPxHDR* c)
    {
        byte result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = (byte)IP4Hdr_GetProtocol((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = (byte)IP6Hdr_GetNextHeader((cIP6HDR*)c);
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPxHdr_IsFragment(cIPxHDR* c)
    {
        bool result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_IsFragment((cIP4HDR*)c);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            int flag;
            // For IPv6 the packet counts as a fragment only when the fixed header's next header
            // field names the fragment header, that is, when it follows the fixed header directly.
            if (IP6Hdr_GetNextHeader((cIP6HDR*)c) == eIPv6_NextHeader.NH_FRAGMENT)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }

            result = flag != 0;
        }
        else
        {
            result = false;
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPxHdr_IsFirstFragment(cIPxHDR* c)
    {
        bool result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_IsFirstFragment((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                // For IPv6 the fragment header is read at byte 40, the start of the payload; a
                // packet without one counts as a first fragment, just as an unfragmented IPv4
                // packet has offset 0.
                if (IPxHdr_IsFragment(c))
                {
                    result = IP6FragHdr_IsFirstFragment((cIP6HDR_Frag*)IP6Hdr_GetPayloadConst((cIP6HDR*)c));
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    internal unsafe static ushort IPxHdr_PseudoHeaderChecksum(cIPxHDR* c, ushort initialAccumulatorValue)
    {
        ushort result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_PseudoHeaderChecksum((cIP4HDR*)c, initialAccumulatorValue);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_PseudoHeaderChecksum((cIP6HDR*)c, initialAccumulatorValue);
            }
            else
            {
                // Unknown families give 0, which adds nothing when used as a starting accumulator.
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_SetSourceAddress(cIPxHDR* c, cIP_Addr* address)
    {
        // The address is read in the header's family, without a check of its own type nibble.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetSourceAddress((cIP4HDR*)c, IPAddr_GetIPv4(address));
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetSourceAddress((cIP6HDR*)c, IPAddr_GetIPv6(address));
        }

        return;
    }

    internal unsafe static void IPxHdr_SetDestinationAddress(cIPxHDR* c, cIP_Addr* address)
    {
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetDestinationAddress((cIP4HDR*)c, IPAddr_GetIPv4(address));
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetDestinationAddress((cIP6HDR*)c, IPAddr_GetIPv6(address));
        }

        return;
    }

    internal unsafe static byte* IPxHdr_GetPayload(cIPxHDR* c)
    {
        byte* result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetPayload((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetPayload((cIP6HDR*)c);
            }
            else
            {
                // Unknown families give a null payload pointer.
                result = null;
            }
        }

        return result;
    }

    internal unsafe static byte* IPxHdr_GetPayloadConst(cIPxHDR* c)
    {
        byte* result;
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetPayloadConst((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetPayloadConst((cIP6HDR*)c);
            }
            else
            {
                result = null;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_SetPayloadLength(cIPxHDR* c, ushort payloadLen)
    {
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            IP4Hdr_SetPayloadLength((cIP4HDR*)c, payloadLen);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            IP6Hdr_SetPayloadLength((cIP6HDR*)c, payloadLen);
        }

        return;
    }

    internal unsafe static ushort IPxHdr_GetPayloadLength(cIPxHDR* c)
    {
        ushort result;
        // IPv4 derives the payload from total and header length, while IPv6 reads its stored field
        // directly.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            result = IP4Hdr_GetPayloadLength((cIP4HDR*)c);
        }
        else
        {
            if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
            {
                result = IP6Hdr_GetPayloadLength((cIP6HDR*)c);
            }
            else
            {
                result = 0;
            }
        }

        return result;
    }

    internal unsafe static void IPxHdr_GetSocket(cIPxHDR* c, cIPxSOCKET* socket)
    {
        // Delegates to helpers that fill the socket from the header; any other version clears the
        // socket instead of leaving its old contents.
        if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv4)
        {
            FillSocketFromIp4Header((cIP4HDR*)c, socket);
        }
        else if (IPxHdr_GetAddrType(c) == cIP_Addr.eAddrType.cIP_AddrType_IPv6)
        {
            FillSocketFromIp6Header((cIP6HDR*)c, socket);
        }
        else
        {
            IPxSocket_Clear(socket);
        }

        return;
    }

    internal unsafe static ushort ICMPHdr_CalculateChecksum(cICMPHDR* c, cIPxHDR* IPHdr)
    {
        uint accumulator;
        // The stored checksum at bytes 2-3 is complemented and used as the start value: x plus ~x
        // is 0xFFFF, negative zero in ones' complement, so the field's own contribution cancels
        // and it does not have to be cleared first. ICMPv6 adds the IPv6 pseudo-header; ICMP over
        // IPv4 has none.
        if (IPxHdr_IsIPv6(IPHdr))
        {
            accumulator = IPxHdr_PseudoHeaderChecksum(IPHdr, unchecked((ushort)~*((ushort*)((byte*)c + 2))));
        }
        else
        {
            accumulator = ~(uint)(*((ushort*)((byte*)c + 2)));
        }

        ushort accumulatorValue = unchecked((ushort)accumulator);
        // The message is taken to be the whole IP payload, and the final complement gives the
        // value to store, in memory order, at bytes 2-3.
        ushort checksum = unchecked((ushort)~(uint)IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), accumulatorValue));
        return checksum;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ICMPHdr_VerifyChecksum(cICMPHDR* c, cIPxHDR* IPHdr)
    {
        ushort accumulator;
        // A message whose checksum is correct, field included, sums to 0xFFFF; for IPv6 the
        // pseudo-header is part of that sum.
        if (IPxHdr_IsIPv6(IPHdr))
        {
            accumulator = IPxHdr_PseudoHeaderChecksum(IPHdr, 0);
        }
        else
        {
            accumulator = 0;
        }

        bool result;
        ushort accumulatorValue = accumulator;
        if (IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), accumulatorValue) == 65535)
        {
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }

    internal unsafe static ushort UDPHdr_CalculateChecksum(cUDPHDR* c, cIPxHDR* IPHdr)
    {
        // The UDP checksum at bytes 6-7 is cancelled the same way as for ICMP; UDP always adds the
        // pseudo-header, for IPv4 as well.
        ushort accumulatorValue = unchecked((ushort)~*((ushort*)((byte*)c + 6)));
        ushort sum = IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), IPxHdr_PseudoHeaderChecksum(IPHdr, accumulatorValue));
        int checksum;
        // A sum of 0xFFFF would complement to 0, which in UDP means no checksum was sent, so
        // 0xFFFF takes its place; both are zero in ones' complement arithmetic.
        if (sum == 65535)
        {
            checksum = 65535;
        }
        else
        {
            checksum = ~sum;
        }

        ushort result = unchecked((ushort)checksum);
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool UDPHdr_VerifyChecksum(cUDPHDR* c, cIPxHDR* IPHdr)
    {
        bool result;
        // A stored 0 means the sender computed no checksum, so the datagram passes without being
        // summed.
        if (*((ushort*)((byte*)c + 6)) != 0)
        {
            if (IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), IPxHdr_PseudoHeaderChecksum(IPHdr, 0)) == 65535)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = true;
        }

        return result;
    }

    internal unsafe static ushort TCPHdr_CalculateChecksum(cTCPHDR* c, cIPxHDR* IPHdr)
    {
        // The TCP checksum sits at bytes 16-17; TCP has no zero special case, so the plain
        // complement is returned.
        ushort accumulatorValue = unchecked((ushort)~*((ushort*)((byte*)c + 16)));
        ushort checksum = unchecked((ushort)~(uint)IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), IPxHdr_PseudoHeaderChecksum(IPHdr, accumulatorValue)));
        return checksum;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool TCPHdr_VerifyChecksum(cTCPHDR* c, cIPxHDR* IPHdr)
    {
        bool result;
        if (IPCHKSUM_FastCalculateOnBuffer32(c, IPxHdr_GetPayloadLength(IPHdr), IPxHdr_PseudoHeaderChecksum(IPHdr, 0)) == 65535)
        {
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Adds 16-bit words as they load from memory, so the result is in memory order and can be
    /// stored or compared with header fields without swapping, then folds the carries back into 16
    /// bits. A null buffer returns the accumulator unchanged.
    /// </summary>
    internal unsafe static ushort IPCHKSUM_FastCalculateOnBuffer32(void* bufPtr, uint bufLen, ushort initialAccumulatorValue)
    {
        uint sum = initialAccumulatorValue;
        if (bufPtr != null)
        {
            ushort* ptr = (ushort*)bufPtr;
            // count holds the number of whole words; the loop tests the old value before
            // decrementing, so it runs exactly count times.
            uint count = bufLen >> 1;
            while (true)
            {
                uint remaining = count;
                count = count - 1u;
                if (remaining <= 0u)
                {
                    break;
                }
                sum += *ptr;
                ptr = (ushort*)((byte*)ptr + 2);
            }
            // An odd last byte is added alone as the low byte of a word, which on a little-endian
            // host equals padding it with a zero byte in network order.
            if (bufLen % 2u != 0u)
            {
                sum += *((byte*)bufPtr + (int)(bufLen - 1u));
            }
            // Two folds are enough: 0x2FFFF becomes 0xFFFF + 2 = 0x10001, then 0x0001 + 1 =
            // 0x0002. The 32-bit sum cannot overflow for lengths up to 65535 bytes, since 32768
            // words of 0xFFFF plus the accumulator stay below 2^32.
            sum = (sum & 65535u) + (sum >> 16);
            sum = (sum & 65535u) + (sum >> 16);
        }
        ushort result = unchecked((ushort)sum);
        return result;
    }

    /// <summary>
    /// Adds a pseudo-header to the accumulator: the address bytes as they stand in the header,
    /// then the protocol and the upper-layer length as network-order words, all summed in memory
    /// order like the buffer that they go with.
    /// </summary>
    internal unsafe static ushort IPCHKSUM_PseudoHeader(void* addresses, uint addressesLen, byte protocol, ushort length, ushort initialAccumulatorValue)
    {
        // Protocol and length become two big-endian words, so protocol 6 is stored as the bytes 00
        // 06, the zero byte followed by the protocol.
        ushort* protocolAndLength = stackalloc ushort[2];
        protocolAndLength[0] = htobe16(protocol);
        protocolAndLength[1] = htobe16(length);
        // Addresses first, then the stack pair; ones' complement addition does not depend on
        // order, and each call folds its result to 16 bits before the next uses it.
        ushort sum = IPCHKSUM_FastCalculateOnBuffer32(addresses, addressesLen, initialAccumulatorValue);
        ushort result = IPCHKSUM_FastCalculateOnBuffer32(protocolAndLength, 4u, sum);
        return result;
    }

    internal unsafe static uint IPMask_GetBits(cIP_Mask* c, uint maxBits)
    {
        uint result;

        uint bits;
        // The stored byte is clamped to maxBits: the all-bits value 255 reads as 32 for IPv4, and
        // a stored 24 reads as 24.
        if (*((byte*)c) <= maxBits)
        {
            bits = (uint)(*((byte*)c));
        }
        else
        {
            bits = maxBits;
        }

        result = bits;
        return result;
    }

    internal unsafe static uint IPMask_GetBitsIPv4(cIP_Mask* c)
    {
        uint result = IPMask_GetBits(c, 32u);
        return result;
    }

    internal unsafe static ushort IP4Hdr_GetIdentification(cIP4HDR* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 4)));
        return result;
    }

    internal unsafe static eICMP4_TYPE ICMPHdr_GetType(cICMPHDR* c)
    {
        // The ICMP type is the first byte of the message.
        eICMP4_TYPE result = (eICMP4_TYPE)(*(byte*)c);
        return result;
    }

    internal unsafe static ushort ICMPHdr_GetIdentifier(cICMPHDR* c)
    {
        // The identifier sits in bytes 4-5, big-endian.
        ushort result = be16toh(*((ushort*)((byte*)c + 4)));
        return result;
    }

    internal unsafe static ushort TCPUDPHdr_GetSourcePort(cTCPUDPHDR* c)
    {
        // TCP and UDP both begin with the source port and then the destination port, so one pair
        // of readers serves both.
        ushort result = be16toh(*((ushort*)c));
        return result;
    }

    internal unsafe static ushort TCPUDPHdr_GetDestinationPort(cTCPUDPHDR* c)
    {
        ushort result = be16toh(*((ushort*)((byte*)c + 2)));
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool OutStream_GetFlag(COutStream* c)
    {
        // Byte 12 of the stream is its flag, which the ToString methods turn into their false
        // result.
        bool result = *((byte*)c + 12) != 0;
        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPv4Addr_Parse(cIPv4_Addr* c, sbyte* stringPtr)
    {
        bool result;
        if (stringPtr != null)
        {
            result = IPv4Addr_Parse(c, (void*)stringPtr, strlen(stringPtr));
        }
        else
        {
            result = false;
        }

        return result;
    }

    [return:
        MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IPv4Addr_Parse(cIPv4_Addr* c, void* stringPtr, uint stringLen)
    {
        uint address;
        // c is changed only when DotDecBuf_to_dword succeeds, so a failed parse leaves the old
        // address in place.
        bool result = DotDecBuf_to_dword((sbyte*)stringPtr, (int)stringLen, &address);
        if (result)
        {
            IPv4Addr_Set(c, &address);
        }

        return result;
    }

    internal unsafe static ushort IP4Hdr_CalculateChecksum(cIP4HDR* c)
    {
        // Sums the header length taken from the low nibble, with the stored checksum at bytes
        // 10-11 cancelled by its complement. Unlike the TCP, UDP and ICMP calculators, the
        // complemented sum goes through be16toh, so the result is a host-order number, and storing
        // it at bytes 10-11 takes htobe16 to get back the memory-order bytes.
        ushort accumulatorValue = unchecked((ushort)~*((ushort*)((byte*)c + 10)));
        ushort result = be16toh(unchecked((ushort)~IPCHKSUM_FastCalculateOnBuffer32(c, IP4Hdr_GetHeaderLength(c), accumulatorValue)));
        return result;
    }
}
