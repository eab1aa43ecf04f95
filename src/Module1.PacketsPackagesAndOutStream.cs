/*
 * Provides raw-memory helpers for a packet and package-file tool. These cover IPv4 checksum work,
 * access to IPv6 address words, an IPv6 text parser, filling a socket record from IP and transport
 * headers, fixed-offset accessors for package file and block headers, zero padding appended to a
 * package file, and the entry point that runs the list form. The larger part is a bounded text
 * output stream. The numeric writers store field width, minimum digit count and radix in the
 * stream, format digits backwards into a scratch area, and hand the text to WriteField. WriteField
 * pads or truncates it, and WriteBuffer then copies it into the attached buffer, clamping at
 * capacity and setting an overflow flag. A stream must be set up with InitStream or AttachBuffer
 * before writing, and most writers return it so calls can chain.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using pkglistw;

internal partial class Module1
{
	/// <summary>
	/// Recomputes the checksum in place. Starting the sum at 65535 minus the stored checksum adds
	/// the one's complement of the old field, which cancels it, so the field need not be zeroed
	/// first. The low nibble of byte 0 is the header length in 32-bit words, for example 5 for a
	/// 20-byte header. The one's-complement sum does not depend on byte order, so words are added
	/// as they sit in memory.
	/// </summary>
	internal static unsafe void UpdateIp4Checksum(cIP4HDR* header)
	{
		ulong sum = (ulong)(65535 - *(ushort*)((byte*)header + 10));
		uint* ptr = (uint*)header;
		uint words = (uint)(*(byte*)header & 15);
		while (words-- > 0u)
		{
			sum += *ptr;
			ptr++;
		}
		// Carries are folded back into the low 16 bits until none remain. A 64-bit sum of at most
		// 15 words cannot lose a carry.
		while (sum >> 16 != 0)
		{
			sum = (sum & 65535) + (sum >> 16);
		}
		*(ushort*)((byte*)header + 10) = (ushort)~sum;
	}

	/// <summary>
	/// The header is valid when the one's-complement sum over all its words, checksum included,
	/// folds to 0xFFFF.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsIp4ChecksumValid(cIP4HDR* header)
	{
		ulong sum = 0uL;
		uint* ptr = (uint*)header;
		uint words = (uint)(*(byte*)header & 15);
		while (words-- > 0u)
		{
			sum += *ptr;
			ptr++;
		}
		while (sum >> 16 != 0)
		{
			sum = (sum & 65535) + (sum >> 16);
		}
		return sum == 65535;
	}

	/// <summary>
	/// Returns the index-th 32-bit group in host order, counting from the leading bytes. An index
	/// of 4 or more yields 0 instead of reading past the address.
	/// </summary>
	internal static unsafe uint GetIpv6Dword(cIPv6_Addr* address, uint index)
	{
		uint result;
		if (index < 4)
		{
			result = be32toh(*(uint*)((byte*)address + index * 4));
		}
		else
		{
			result = 0u;
		}
		return result;
	}

	/// <summary>
	/// Stores the value big-endian at that group. An index of 4 or more is ignored.
	/// </summary>
	internal static unsafe void SetIpv6Dword(cIPv6_Addr* address, uint index, uint value)
	{
		if (index < 4)
		{
			*(uint*)((byte*)address + index * 4) = htobe32(value);
		}
	}

	/// <summary>
	/// Requires the first 8 bytes to be zero and the next four, read as a native int, to equal
	/// 0xFFFF0000. On a little-endian machine that is the byte run 00 00 FF FF of the ::ffff:
	/// prefix. The last four bytes are not checked.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsIpv4Mapped(cIPv6_Addr* address)
	{
		return *(int*)address == 0 && *(int*)((byte*)address + 4) == 0 && *(int*)((byte*)address + 8) == -65536;
	}

	/// <summary>
	/// Byte 0 of the fragment extension header holds the protocol that follows it.
	/// </summary>
	internal static unsafe eIPv6_NextHeader GetFragNextHeader(cIP6HDR_Frag* frag)
	{
		return (eIPv6_NextHeader)(*(byte*)frag);
	}

	/// <summary>
	/// The identification is the big-endian 32-bit value at byte offset 4, returned in host order.
	/// </summary>
	internal static unsafe uint GetFragIdentification(cIP6HDR_Frag* frag)
	{
		return be32toh(*(uint*)((byte*)frag + 4));
	}

	internal static unsafe eICMP6_TYPE GetIcmp6Type(cICMPHDR* header)
	{
		return (eICMP6_TYPE)(*(byte*)header);
	}

	internal static unsafe COutStream* WriteIpAddress(COutStream* stream, cIP_Addr* address, [MarshalAs(UnmanagedType.U1)] bool zeroPadding)
	{
		return WriteIpAddress(stream, address, 0, zeroPadding);
	}

	/// <summary>
	/// memcmp compares from the first byte, and address bytes are in network order, so the sign of
	/// the result follows the numeric order of the two addresses.
	/// </summary>
	internal static unsafe int CompareIpv6(cIPv6_Addr* address, cIPv6_Addr* other)
	{
		return memcmp(address, other, (uint)sizeof(cIPv6_Addr));
	}

	/// <summary>
	/// Works like GetIpv6Dword for 16-bit groups: index 0 to 7, converted to host order, and 0 when
	/// out of range.
	/// </summary>
	internal static unsafe ushort GetIpv6Word(cIPv6_Addr* address, uint index)
	{
		ushort result = 0;
		if (index < 8)
		{
			result = be16toh(*(ushort*)((byte*)address + index * 2));
		}
		return result;
	}

	/// <summary>
	/// An index of 8 or more is ignored.
	/// </summary>
	internal static unsafe void SetIpv6Word(cIPv6_Addr* address, uint index, ushort value)
	{
		if (index < 8)
		{
			*(ushort*)((byte*)address + index * 2) = htobe16(value);
		}
	}

	/// <summary>
	/// Joins dwords 2*index and 2*index+1, with the first as the high half, so index 1 reads bytes
	/// 8 to 15. An index of 2 or more gives 0.
	/// </summary>
	internal static unsafe ulong GetIpv6Qword(cIPv6_Addr* address, uint index)
	{
		ulong result = 0uL;
		if (index < 2)
		{
			result = GetIpv6Dword(address, index << 1);
			result = (result << 32 | GetIpv6Dword(address, (index << 1) + 1u));
		}
		return result;
	}

	/// <summary>
	/// The high half goes to dword 2*index and the low half to the next one. An index of 2 or more
	/// writes nothing.
	/// </summary>
	internal static unsafe void SetIpv6Qword(cIPv6_Addr* address, uint index, ulong value)
	{
		if (index < 2)
		{
			SetIpv6Dword(address, index << 1, (uint)(value >> 32));
			SetIpv6Dword(address, (index << 1) + 1u, (uint)(value & 4294967295uL));
		}
	}

	/// <summary>
	/// Copies the raw bytes unchanged, so the source must already be in network order. A null
	/// source leaves the address untouched.
	/// </summary>
	internal static unsafe void SetIpv6FromBytes(cIPv6_Addr* address, void* addressPtr)
	{
		if (addressPtr != null)
		{
			memmove(address, addressPtr, (uint)sizeof(cIPv6_Addr));
		}
	}

	/// <summary>
	/// Null text returns false and leaves the address as it was. Otherwise strlen bytes are parsed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ParseIpv6(cIPv6_Addr* address, sbyte* stringPtr)
	{
		return stringPtr != null && ParseIpv6(address, (void*)stringPtr, strlen(stringPtr));
	}

	/// <summary>
	/// Up to eight groups of one to four hex digits separated by ':'. One "::" stands for the run
	/// of zero groups that the text leaves out.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ParseIpv6(cIPv6_Addr* address, void* stringPtr, uint stringLen)
	{
		sbyte* str = (sbyte*)stringPtr;
		uint* groups = stackalloc uint[8];
		uint count = 0u;
		// gap holds the number of groups read before "::". The value 9 means no "::" has been seen
		// yet, since a real gap is at most 8.
		uint gap = 9u;
		uint i = 0u;
		// A leading "::" opens the gap before any group is read.
		if (stringLen >= 2u && str[0] == ':' && str[1] == ':')
		{
			gap = 0u;
			i = 2u;
		}
		while (i < stringLen)
		{
			uint digits = 0u;
			// Measures the run of hex digits. A run of zero or more than four digits fails, as
			// does a ninth group, so text starting with a single ':' is rejected.
			while (i + digits < stringLen && IsHexDigit(str[i + digits]))
			{
				digits++;
			}
			if (digits < 1u || digits > 4u || count == 8u || !hexbuffer_to_digit(str + i, digits, groups + count))
			{
				return false;
			}
			count++;
			i += digits;
			// After a group only ':' or the end of the text may follow. A '.' fails here, so
			// dotted IPv4 tails are not accepted.
			if (i < stringLen && str[i] != ':')
			{
				return false;
			}
			// The colon is consumed here. Text ending in a single colon, such as "1:", fails.
			if (i < stringLen && ++i == stringLen)
			{
				return false;
			}
			// A second colon marks the gap after count groups. A second "::" anywhere in the text
			// fails.
			if (i < stringLen && str[i] == ':')
			{
				if (gap != 9u)
				{
					return false;
				}
				gap = count;
				i++;
			}
		}
		// Without a gap exactly eight groups are needed. With a gap at most seven are allowed, so
		// "::" always stands for at least one zero group. "::" alone gives zero groups and the
		// all-zero address.
		if (gap == 9u ? count != 8u : count > 7u)
		{
			return false;
		}
		// The address is cleared only after the text is accepted, so a failed parse leaves it
		// unchanged. The cleared words become the gap.
		IPv6Addr_Clear(address);
		for (uint n = 0u; n < count; n++)
		{
			// Groups before the gap keep their index and the rest move to the end. For "1:2::5",
			// count is 3 and gap is 2, so 1 and 2 go to words 0 and 1, and 5 goes to word 2+8-3 =
			// 7.
			SetIpv6Word(address, n < gap ? n : n + 8u - count, (ushort)groups[n]);
		}
		return true;
	}

	/// <summary>
	/// The source address (header offset 8) goes to socket offset 0 and the destination (offset 24)
	/// to offset 17. Byte 34 receives the protocol, byte 35 a fragment flag and offset 36 the
	/// fragment identification. Only a fragment header directly after the fixed header is stepped
	/// over; any other next-header value falls through to IPxSocket_ClearOptions.
	/// </summary>
	internal static unsafe void FillSocketFromIp6Header(cIP6HDR* header, cIPxSOCKET* socket)
	{
		IPAddr_SetIPv6((cIP_Addr*)socket, (cIPv6_Addr*)((byte*)header + 8));
		IPAddr_SetIPv6((cIP_Addr*)((byte*)socket + 17), (cIPv6_Addr*)((byte*)header + 24));
		byte* payload = IP6Hdr_GetPayload(header);
		uint payloadLen = IP6Hdr_GetPayloadLength(header);
		eIPv6_NextHeader nextHeader = IP6Hdr_GetNextHeader(header);
		*((sbyte*)socket + 35) = (sbyte)(nextHeader == eIPv6_NextHeader.NH_FRAGMENT ? 1 : 0);
		// For a fragment, byte 34 stores the fragment header's next-header value, not NH_FRAGMENT.
		if (*((byte*)socket + 35) != 0)
		{
			cIP6HDR_Frag* frag = (cIP6HDR_Frag*)payload;
			*((sbyte*)socket + 34) = (sbyte)GetFragNextHeader(frag);
			*(int*)((byte*)socket + 36) = (int)GetFragIdentification(frag);
			// The transport header is looked for after the fragment header only in a first
			// fragment. In that case the 8-byte fragment header is skipped and its next-header value is
			// used as the protocol.
			if (IP6FragHdr_IsFirstFragment(frag))
			{
				nextHeader = GetFragNextHeader(frag);
				payload += 8;
				payloadLen -= 8u;
			}
		}
		else
		{
			*((sbyte*)socket + 34) = (sbyte)nextHeader;
			*(int*)((byte*)socket + 36) = 0;
		}
		if (nextHeader == eIPv6_NextHeader.NH_TCP || nextHeader == eIPv6_NextHeader.NH_UDP)
		{
			// The first four payload bytes hold both ports. When they are read, byte 40 is set to
			// 1 and the ICMP fields at 45 to 47 are zeroed.
			if (payloadLen >= 4u)
			{
				cTCPUDPHDR* ports = (cTCPUDPHDR*)payload;
				*((sbyte*)socket + 40) = 1;
				*(ushort*)((byte*)socket + 41) = TCPUDPHdr_GetSourcePort(ports);
				*(ushort*)((byte*)socket + 43) = TCPUDPHdr_GetDestinationPort(ports);
				*((sbyte*)socket + 45) = 0;
				*(short*)((byte*)socket + 46) = 0;
			}
			else
			{
				// Payloads too short to hold ports go to IPxSocket_ClearOptions, as do other protocols below.
				IPxSocket_ClearOptions(socket);
			}
		}
		else if (nextHeader == eIPv6_NextHeader.NH_ICMPV6)
		{
			// payloadLen is already reduced by a skipped fragment header.
			if (payloadLen >= 8u)
			{
				// For ICMPv6 the port bytes 41 to 44 are zeroed, byte 45 takes the type and offset
				// 46 the echo identifier.
				cICMPHDR* icmp = (cICMPHDR*)payload;
				*((sbyte*)socket + 40) = 1;
				*(short*)((byte*)socket + 43) = 0;
				*(short*)((byte*)socket + 41) = 0;
				*((sbyte*)socket + 45) = (sbyte)GetIcmp6Type(icmp);
				int echoId;
				// Only echo request and echo reply carry an identifier; every other type stores 0.
				if (GetIcmp6Type(icmp) != eICMP6_TYPE.ECHO_REQUEST && GetIcmp6Type(icmp) != eICMP6_TYPE.ECHO_REPLY)
				{
					echoId = 0;
				}
				else
				{
					echoId = ICMPHdr_GetIdentifier(icmp);
				}
				*(short*)((byte*)socket + 46) = (short)echoId;
			}
			else
			{
				IPxSocket_ClearOptions(socket);
			}
		}
		else
		{
			IPxSocket_ClearOptions(socket);
		}
	}

	/// <summary>
	/// The IPv4 twin of FillSocketFromIp6Header, with the same socket offsets. The addresses are
	/// stored in host order. Ports or ICMP type/id are read only from a first fragment.
	/// </summary>
	internal static unsafe void FillSocketFromIp4Header(cIP4HDR* header, cIPxSOCKET* socket)
	{
		// The IPv4 source and destination addresses sit at header offsets 12 and 16.
		uint source = be32toh(*(uint*)((byte*)header + 12));
		uint destination = be32toh(*(uint*)((byte*)header + 16));
		IPAddr_SetIPv4((cIP_Addr*)socket, &source);
		IPAddr_SetIPv4((cIP_Addr*)((byte*)socket + 17), &destination);
		byte* payload = IP4Hdr_GetPayload(header);
		uint payloadLen = IP4Hdr_GetPayloadLength(header);
		eIPv4_Protocol protocol = IP4Hdr_GetProtocol(header);
		*((sbyte*)socket + 35) = (sbyte)(IP4Hdr_IsFragment(header) ? 1 : 0);
		*((sbyte*)socket + 34) = (sbyte)protocol;
		*(int*)((byte*)socket + 36) = IP4Hdr_IsFragment(header) ? IP4Hdr_GetIdentification(header) : 0;
		// Any header that IP4Hdr_IsFirstFragment rejects gets no port or ICMP fields, because its
		// payload does not start with a transport header.
		if (!IP4Hdr_IsFirstFragment(header))
		{
			IPxSocket_ClearOptions(socket);
		}
		else if ((protocol == eIPv4_Protocol.PROTO_TCP || protocol == eIPv4_Protocol.PROTO_UDP) && payloadLen >= 4u)
		{
			cTCPUDPHDR* ports = (cTCPUDPHDR*)payload;
			*((sbyte*)socket + 40) = 1;
			*(ushort*)((byte*)socket + 41) = TCPUDPHdr_GetSourcePort(ports);
			*(ushort*)((byte*)socket + 43) = TCPUDPHdr_GetDestinationPort(ports);
			*((sbyte*)socket + 45) = 0;
			*(short*)((byte*)socket + 46) = 0;
		}
		else if (protocol == eIPv4_Protocol.PROTO_ICMP && payloadLen >= 8u)
		{
			// Bytes 41 to 44 are zeroed with one int write here, where the IPv6 path uses two
			// shorts.
			cICMPHDR* icmp = (cICMPHDR*)payload;
			eICMP4_TYPE type = ICMPHdr_GetType(icmp);
			*((sbyte*)socket + 40) = 1;
			*(int*)((byte*)socket + 41) = 0;
			*((sbyte*)socket + 45) = (sbyte)type;
			*(short*)((byte*)socket + 46) = (short)(type == eICMP4_TYPE.ECHO_REQUEST || type == eICMP4_TYPE.ECHO_REPLY ? ICMPHdr_GetIdentifier(icmp) : 0);
		}
		else
		{
			IPxSocket_ClearOptions(socket);
		}
	}

	/// <summary>
	/// Zeroes the whole structure; the same pattern is used by the other Clear helpers.
	/// </summary>
	internal static unsafe void ClearPkgInfo(sPKGLIST_PKGINFO* info)
	{
		memset(info, 0, (uint)sizeof(sPKGLIST_PKGINFO));
	}

	/// <summary>
	/// Windows Forms needs the STA thread. Visual styles and text rendering are set before the form
	/// is created, and Application.Run blocks until the ListForm closes, after which 0 is returned.
	/// </summary>
	[STAThread]
	internal static int Main(string[] args)
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.Run(new ListForm());
		return 0;
	}

	/// <summary>
	/// Passes straight through to the CRT _localtime64.
	/// </summary>
	internal static unsafe tm* LocalTime64(long* _Time)
	{
		return _localtime64(_Time);
	}

	internal static unsafe void ClearBlockInfo(sPKGLIST_BLOCKINFO* info)
	{
		memset(info, 0, (uint)sizeof(sPKGLIST_BLOCKINFO));
	}

	internal static unsafe void ClearFileHeader(CFileHeader_PackageFile* header)
	{
		memset(header, 0, (uint)sizeof(CFileHeader_PackageFile));
	}

	/// <summary>
	/// File-header fields are read at byte offsets 62 (file length), 66 (data length) and 70 (CRC)
	/// in native byte order without conversion. The setters write the same offsets.
	/// </summary>
	internal static unsafe uint GetFileHeaderFileLength(CFileHeader_PackageFile* header)
	{
		return *(uint*)((byte*)header + 62);
	}

	internal static unsafe uint GetFileHeaderDataLength(CFileHeader_PackageFile* header)
	{
		return *(uint*)((byte*)header + 66);
	}

	internal static unsafe ushort GetFileHeaderCrc(CFileHeader_PackageFile* header)
	{
		return *(ushort*)((byte*)header + 70);
	}

	internal static unsafe void SetFileHeaderFileLength(CFileHeader_PackageFile* header, uint FileLen)
	{
		*(uint*)((byte*)header + 62) = FileLen;
	}

	internal static unsafe void SetFileHeaderDataLength(CFileHeader_PackageFile* header, uint DataLen)
	{
		*(uint*)((byte*)header + 66) = DataLen;
	}

	internal static unsafe void SetFileHeaderCrc(CFileHeader_PackageFile* header, ushort Crc)
	{
		*(ushort*)((byte*)header + 70) = Crc;
	}

	/// <summary>
	/// Copies exactly six bytes from offset 3 whatever StringLen says, and adds no terminator. The
	/// buffer must hold at least six bytes; 6 is always returned.
	/// </summary>
	internal static unsafe uint GetFileHeaderMagic(CFileHeader_PackageFile* header, sbyte* pStringBuffer, uint StringLen)
	{
		memcpy((void*)pStringBuffer, (void*)((byte*)header + 3), 6u);
		return 6u;
	}

	internal static unsafe void ClearBlockHeader(CFileHeader_PackageBlock* header)
	{
		memset(header, 0, (uint)sizeof(CFileHeader_PackageBlock));
	}

	/// <summary>
	/// The block accessors use this layout: block length at 0, type at 4, name from 6, date-time at
	/// 87, data length at 94, CRC at 98, all in native order.
	/// </summary>
	internal static unsafe ushort GetBlockHeaderType(CFileHeader_PackageBlock* header)
	{
		return *(ushort*)((byte*)header + 4);
	}

	internal static unsafe uint GetBlockHeaderBlockLength(CFileHeader_PackageBlock* header)
	{
		return *(uint*)header;
	}

	internal static unsafe uint GetBlockHeaderDataLength(CFileHeader_PackageBlock* header)
	{
		return *(uint*)((byte*)header + 94);
	}

	internal static unsafe ushort GetBlockHeaderCrc(CFileHeader_PackageBlock* header)
	{
		return *(ushort*)((byte*)header + 98);
	}

	/// <summary>
	/// Copies StringLen bytes to offset 6 and writes a terminator after them. StringLen must be at
	/// most 80 so the terminator lands before the date-time at offset 87.
	/// </summary>
	internal static unsafe void SetBlockHeaderName(CFileHeader_PackageBlock* header, sbyte* pStringBuffer, uint StringLen)
	{
		memcpy((void*)((byte*)header + 6), (void*)pStringBuffer, StringLen);
		*((sbyte*)header + 6 + StringLen) = 0;
	}

	internal static unsafe void SetBlockHeaderBlockLength(CFileHeader_PackageBlock* header, uint blockLen)
	{
		*(uint*)header = blockLen;
	}

	internal static unsafe void SetBlockHeaderDataLength(CFileHeader_PackageBlock* header, uint dataLen)
	{
		*(uint*)((byte*)header + 94) = dataLen;
	}

	internal static unsafe void SetBlockHeaderCrc(CFileHeader_PackageBlock* header, ushort Crc)
	{
		*(ushort*)((byte*)header + 98) = Crc;
	}

	/// <summary>
	/// Scans at most 81 bytes for the name's terminator, then copies up to StringLen-1 bytes and
	/// terminates the copy. A 10-character name into an 8-byte buffer gives 7 characters and
	/// returns 7. StringLen 0 writes nothing and returns 0.
	/// </summary>
	internal static unsafe uint GetBlockHeaderName(CFileHeader_PackageBlock* header, sbyte* pStringBuffer, uint StringLen)
	{
		sbyte* name = (sbyte*)((byte*)header + 6);
		uint len = 0u;
		while (len < 81u && name[len] != 0)
		{
			len++;
		}
		if (StringLen == 0u)
		{
			return 0u;
		}
		if (len >= StringLen)
		{
			len = StringLen - 1u;
		}
		memcpy((void*)pStringBuffer, (void*)name, len);
		pStringBuffer[len] = 0;
		return len;
	}

	/// <summary>
	/// Copies the date-time bytes from offset 87 as they are stored.
	/// </summary>
	internal static unsafe void GetBlockHeaderDateTime(CFileHeader_PackageBlock* header, sBLOCKDATETIME* pDateTime)
	{
		memcpy(pDateTime, (byte*)header + 87, (uint)sizeof(sBLOCKDATETIME));
	}

	/// <summary>
	/// Uses the CRT filelength on the descriptor behind the stream; the signed result is cast to
	/// uint.
	/// </summary>
	internal static unsafe uint GetStreamFileLength(_iobuf* fp)
	{
		return (uint)filelength(fileno(fp));
	}

	internal static unsafe void ClearFileInfo(sPKGMAK_FILEINFO* info)
	{
		memset(info, 0, (uint)sizeof(sPKGMAK_FILEINFO));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFileInfoFlagged(sPKGMAK_FILEINFO* info)
	{
		// The byte at offset 4 must be exactly 1; any other nonzero value counts as not flagged.
		return *((byte*)info + 4) == 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFileInfoExtendedType(sPKGMAK_FILEINFO* info)
	{
		// The int at offset 0 counts as extended when it is 5, 6 or 7.
		return *(int*)info == 5 || *(int*)info == 7 || *(int*)info == 6;
	}

	/// <summary>
	/// Appends PaddingSize zero bytes after seeking with origin 2 (SEEK_END), so the current file
	/// position does not matter. One zeroed 1024-byte buffer is written in chunks: 2500 bytes goes
	/// out as 1024, 1024 and 452. A size of 0 writes nothing and returns RC_OK.
	/// </summary>
	internal static unsafe ePKGMNGR_RC AppendPadding(_iobuf* PackageFilePtr, uint PaddingSize)
	{
		byte* buffer = (byte*)@new(1024u);
		memset((void*)buffer, 0, 1024u);
		fseek(PackageFilePtr, 0, 2);
		uint chunk;
		for (uint remaining = PaddingSize; remaining > 0u; remaining -= chunk)
		{
			if (remaining < 1024u)
			{
				chunk = remaining;
			}
			else
			{
				chunk = 1024u;
			}
			// On a failed chunk the buffer is freed before returning. Chunks already written stay
			// in the file.
			if (fwrite(buffer, chunk, 1u, PackageFilePtr) != 1u)
			{
				delete((void*)buffer);
				return ePKGMNGR_RC.RC_ERROR_CANT_WRITE;
			}
		}
		delete((void*)buffer);
		return ePKGMNGR_RC.RC_OK;
	}

	internal static unsafe uint GetMaskPrefixLength(cIP_Mask* mask)
	{
		return IPMask_GetBits(mask, 255u);
	}

	internal static unsafe byte* GetMacBytes(cMAC_Addr* address)
	{
		return (byte*)address;
	}

	/// <summary>
	/// For int.MinValue, -x wraps back to int.MinValue in unchecked arithmetic, and the cast to
	/// uint yields 2147483648, its true magnitude, so FormatInt still prints it correctly.
	/// </summary>
	internal static uint AbsInt(int x)
	{
		int result;
		if (x >= 0)
		{
			result = x;
		}
		else
		{
			result = -x;
		}
		return (uint)result;
	}

	/// <summary>
	/// Same wrap for long.MinValue, which gives 9223372036854775808.
	/// </summary>
	internal static ulong AbsInt64(long x)
	{
		long result;
		if (x >= 0L)
		{
			result = x;
		}
		else
		{
			result = -x;
		}
		return (ulong)result;
	}

	/// <summary>
	/// Offset 8 holds the number of bytes written so far, which never exceeds the capacity at
	/// offset 4.
	/// </summary>
	internal static unsafe uint GetCurrentPosition(COutStream* stream)
	{
		return *(uint*)((byte*)stream + 8);
	}

	/// <summary>
	/// Only moves backwards; a position at or past the current one is ignored. Moving back also
	/// clears the overflow flag at byte 12.
	/// </summary>
	internal static unsafe void SetCurrentPosition(COutStream* stream, uint newCurPos)
	{
		if (newCurPos < *(uint*)((byte*)stream + 8))
		{
			*(int*)((byte*)stream + 8) = (int)newCurPos;
			*((sbyte*)stream + 12) = 0;
		}
	}

	internal static unsafe COutStream* WriteSpaces(COutStream* stream, uint Numb)
	{
		return WriteRepeated(stream, 32, Numb);
	}

	/// <summary>
	/// IPv4 text is written without zero padding, every other address with it.
	/// </summary>
	internal static unsafe COutStream* WriteIpAddress(COutStream* stream, cIP_Addr* address)
	{
		bool zeroPadding = !IPAddr_IsIPv4(address);
		return WriteIpAddress(stream, address, 0, zeroPadding);
	}

	/// <summary>
	/// The address text, at most 39 characters for IPv6 in full groups, written in the field width.
	/// </summary>
	internal static unsafe COutStream* WriteIpAddress(COutStream* stream, cIP_Addr* address, int iFieldWidth, [MarshalAs(UnmanagedType.U1)] bool zeroPadding)
	{
		// 40 bytes hold 39 characters and a terminator.
		sbyte* buffer = stackalloc sbyte[40];
		IPAddr_ToString(address, buffer, 40u, zeroPadding);
		return WriteString(stream, buffer, iFieldWidth);
	}

	/// <summary>
	/// Stream fields used here: +4 capacity, +8 position, +12 overflow flag, +72 buffer pointer.
	/// With no buffer the capacity is 0, so every write copies nothing and any non-empty write sets
	/// the overflow flag.
	/// </summary>
	internal static unsafe COutStream* InitStream(COutStream* stream)
	{
		*(sbyte**)((byte*)stream + 72) = null;
		*(int*)((byte*)stream + 4) = 0;
		*(int*)((byte*)stream + 8) = 0;
		*((sbyte*)stream + 12) = 0;
		return stream;
	}

	internal static unsafe COutStream* InitStream(COutStream* stream, sbyte* pBuffer, uint BufLen)
	{
		*(sbyte**)((byte*)stream + 72) = pBuffer;
		*(int*)((byte*)stream + 4) = (int)BufLen;
		*(int*)((byte*)stream + 8) = 0;
		*((sbyte*)stream + 12) = 0;
		return stream;
	}

	/// <summary>
	/// Does the same as the buffered InitStream without returning the stream. Any earlier position
	/// and overflow state is discarded.
	/// </summary>
	internal static unsafe void AttachBuffer(COutStream* stream, sbyte* pBuffer, uint BufLen)
	{
		*(sbyte**)((byte*)stream + 72) = pBuffer;
		*(int*)((byte*)stream + 4) = (int)BufLen;
		*(int*)((byte*)stream + 8) = 0;
		*((sbyte*)stream + 12) = 0;
	}

	/// <summary>
	/// The number scratch area is 33 bytes at offset 32, filled from its end, with the fill index
	/// at offset 28. Resetting puts the terminator in the last byte, leaving room for 32 digits,
	/// enough for a 32-bit value in base 2.
	/// </summary>
	internal static unsafe void ResetNumberBuffer(COutStream* stream)
	{
		*(int*)((byte*)stream + 28) = 33;
		PushNumberChar(stream, 0);
	}

	/// <summary>
	/// Each character goes in front of those already pushed. Once the index reaches 0, further
	/// characters are dropped silently.
	/// </summary>
	internal static unsafe void PushNumberChar(COutStream* stream, sbyte Char)
	{
		if (*(int*)((byte*)stream + 28) > 0)
		{
			*(int*)((byte*)stream + 28) = *(int*)((byte*)stream + 28) - 1;
			*((sbyte*)stream + 32 + *(int*)((byte*)stream + 28)) = Char;
		}
	}

	/// <summary>
	/// The sign is pushed after the digits, so it lands in front of them: -5 with minimum 3 digits
	/// gives "-005".
	/// </summary>
	internal static unsafe void FormatInt(COutStream* stream, int Number)
	{
		bool negative = Number < 0;
		FormatUInt(stream, AbsInt(Number));
		if (negative)
		{
			PushNumberChar(stream, 45);
		}
	}

	/// <summary>
	/// Fills the caller's buffer from the front in the same way, and drops characters once bufpos
	/// reaches 0.
	/// </summary>
	internal static unsafe void PushBufferChar(sbyte* buffer, uint* bufpos, sbyte c)
	{
		if (*bufpos > 0u)
		{
			*bufpos = *bufpos - 1u;
			*(buffer + *bufpos) = c;
		}
	}

	/// <summary>
	/// Values 0 to 9 map to '0' to '9', and 10 upward map to 'A' onward, so 11 gives 'B'.
	/// </summary>
	internal static sbyte DigitToChar(uint digit)
	{
		uint result;
		if (digit >= 10u)
		{
			result = digit - 10u + 65u;
		}
		else
		{
			result = digit + 48u;
		}
		return (sbyte)result;
	}

	/// <summary>
	/// Digits come out least significant first in the radix at offset 24 and are pushed in front,
	/// so they read in order. The loop runs while digits remain or the minimum count at offset 20
	/// is unmet: 7 with minimum 3 gives "007", and 0 gives "0" with minimum 1 but an empty string
	/// with minimum 0.
	/// </summary>
	internal static unsafe void FormatUInt(COutStream* stream, uint Number)
	{
		ResetNumberBuffer(stream);
		int minDigits = *(int*)((byte*)stream + 20);
		while (Number > 0u || minDigits > 0)
		{
			uint digit = Number % (uint)(*(int*)((byte*)stream + 24));
			sbyte ch = DigitToChar(digit);
			PushNumberChar(stream, ch);
			Number /= (uint)(*(int*)((byte*)stream + 24));
			minDigits--;
		}
	}

	internal static unsafe void FormatInt64ToBuffer(COutStream* stream, long Number, sbyte* buffer, uint* bufpos)
	{
		bool negative = Number < 0L;
		FormatUInt64ToBuffer(stream, AbsInt64(Number), buffer, bufpos);
		if (negative)
		{
			PushBufferChar(buffer, bufpos, 45);
		}
	}

	/// <summary>
	/// The 64-bit version writes into the caller's buffer downward from bufpos, terminator first,
	/// using the same radix and minimum digit rules.
	/// </summary>
	internal static unsafe void FormatUInt64ToBuffer(COutStream* stream, ulong Number, sbyte* buffer, uint* bufpos)
	{
		PushBufferChar(buffer, bufpos, 0);
		int minDigits = *(int*)((byte*)stream + 20);
		while (Number > 0uL || minDigits > 0)
		{
			uint digit = (uint)(Number % (uint)(*(int*)((byte*)stream + 24)));
			sbyte ch = DigitToChar(digit);
			PushBufferChar(buffer, bufpos, ch);
			Number /= (uint)(*(int*)((byte*)stream + 24));
			minDigits--;
		}
	}

	/// <summary>
	/// Copies at most capacity minus position bytes, and any cut sets the overflow flag at byte 12.
	/// No terminator is written, so the text ends at the position.
	/// </summary>
	internal static unsafe void WriteBuffer(COutStream* stream, sbyte* Buffer, uint Length)
	{
		uint room = (uint)(*(int*)((byte*)stream + 4) - *(int*)((byte*)stream + 8));
		uint count = Length;
		if (count > room)
		{
			count = room;
			*((sbyte*)stream + 12) = 1;
		}
		memcpy(*(sbyte**)((byte*)stream + 72) + *(int*)((byte*)stream + 8), Buffer, count);
		*(int*)((byte*)stream + 8) += (int)count;
	}

	internal static unsafe void WriteBufferChar(COutStream* stream, sbyte C)
	{
		WriteBuffer(stream, &C, 1u);
	}

	/// <summary>
	/// Each byte is a separate WriteBuffer call.
	/// </summary>
	internal static unsafe void WriteBufferRaw(COutStream* stream, sbyte* Buffer, uint Length)
	{
		for (uint i = 0u; i < Length; i++)
		{
			WriteBufferChar(stream, Buffer[i]);
		}
	}

	internal static unsafe COutStream* WriteRepeated(COutStream* stream, sbyte C, uint Numb)
	{
		uint remaining = Numb;
		while (remaining > 0u)
		{
			WriteBufferChar(stream, C);
			remaining -= 1u;
		}
		return stream;
	}

	/// <summary>
	/// The field width at offset 16 works as follows. A width of 0 writes the whole string. A
	/// magnitude smaller than the text cuts it to that many leading characters. Otherwise spaces
	/// pad the text: after it when the width is negative, before it when positive. "abc" with 5
	/// gives "  abc", with -5 "abc  ", and with 2 "ab".
	/// </summary>
	internal static unsafe void WriteField(COutStream* stream, sbyte* String)
	{
		uint len = strlen(String);
		uint width = AbsInt(*(int*)((byte*)stream + 16));
		if (width == 0u)
		{
			WriteBuffer(stream, String, len);
		}
		else if (width < len)
		{
			WriteBuffer(stream, String, width);
		}
		else
		{
			uint length = width - len;
			if (*(int*)((byte*)stream + 16) < 0)
			{
				WriteBuffer(stream, String, len);
				WriteRepeated(stream, 32, length);
			}
			else
			{
				WriteRepeated(stream, 32, length);
				WriteBuffer(stream, String, len);
			}
		}
	}

	/// <summary>
	/// Same alignment rules as WriteField, but the text goes through WriteBufferRaw instead of WriteBuffer.
	/// </summary>
	internal static unsafe void WriteFieldRaw(COutStream* stream, sbyte* String)
	{
		uint len = strlen(String);
		uint width = AbsInt(*(int*)((byte*)stream + 16));
		if (width == 0u)
		{
			WriteBufferRaw(stream, String, len);
		}
		else if (width < len)
		{
			WriteBufferRaw(stream, String, width);
		}
		else
		{
			uint length = width - len;
			if (*(int*)((byte*)stream + 16) < 0)
			{
				WriteBufferRaw(stream, String, len);
				WriteRepeated(stream, 32, length);
			}
			else
			{
				WriteRepeated(stream, 32, length);
				WriteBufferRaw(stream, String, len);
			}
		}
	}

	/// <summary>
	/// The text is read from the scratch area at 32 plus the index, where FormatInt left it. It
	/// must be written before the next format call overwrites it.
	/// </summary>
	internal static unsafe void WriteIntField(COutStream* stream, int iNumb)
	{
		FormatInt(stream, iNumb);
		WriteField(stream, (sbyte*)((byte*)stream + 32 + *(int*)((byte*)stream + 28)));
	}

	internal static unsafe void WriteUIntField(COutStream* stream, uint uiNumb)
	{
		FormatUInt(stream, uiNumb);
		WriteField(stream, (sbyte*)((byte*)stream + 32 + *(int*)((byte*)stream + 28)));
	}

	/// <summary>
	/// The 64-bit numbers go through FormatInt64ToBuffer / FormatUInt64ToBuffer into a local
	/// buffer, since FormatInt and FormatUInt take 32-bit numbers.
	/// </summary>
	internal static unsafe void WriteInt64Field(COutStream* stream, long iNumb)
	{
		// bufpos starts at the end and moves down as characters are pushed, so the finished text
		// begins at buffer plus bufpos.
		sbyte* buffer = stackalloc sbyte[66];
		uint bufpos = 66u;
		FormatInt64ToBuffer(stream, iNumb, buffer, &bufpos);
		WriteField(stream, buffer + bufpos);
	}

	internal static unsafe void WriteUInt64Field(COutStream* stream, ulong uiNumb)
	{
		sbyte* buffer = stackalloc sbyte[66];
		uint bufpos = 66u;
		FormatUInt64ToBuffer(stream, uiNumb, buffer, &bufpos);
		WriteField(stream, buffer + bufpos);
	}

	/// <summary>
	/// Moves the position back to the first byte of the buffer that occurs in str, as found by
	/// strcspn. Nothing happens without a non-null str, an attached buffer and a nonzero capacity.
	/// strcspn stops at a zero byte, so the buffer text must be terminated.
	/// </summary>
	internal static unsafe void TruncateAtChars(COutStream* stream, sbyte* str)
	{
		if (str != null && *(sbyte**)((byte*)stream + 72) != null && *(uint*)((byte*)stream + 4) > 0u)
		{
			uint newCurPos = strcspn(*(sbyte**)((byte*)stream + 72), str);
			SetCurrentPosition(stream, newCurPos);
		}
	}

	internal static unsafe COutStream* WriteChar(COutStream* stream, sbyte C)
	{
		WriteBufferChar(stream, C);
		return stream;
	}

	internal static unsafe COutStream* WriteBytes(COutStream* stream, void* Buffer, uint Length)
	{
		WriteBuffer(stream, (sbyte*)Buffer, Length);
		return stream;
	}

	/// <summary>
	/// Resets the width to 0 so a width left by an earlier call does not cut or pad this string.
	/// </summary>
	internal static unsafe COutStream* WriteString(COutStream* stream, sbyte* pString)
	{
		*(int*)((byte*)stream + 16) = 0;
		WriteField(stream, pString);
		return stream;
	}

	internal static unsafe COutStream* WriteString(COutStream* stream, sbyte* pString, int iFieldWidth)
	{
		*(int*)((byte*)stream + 16) = iFieldWidth;
		WriteField(stream, pString);
		return stream;
	}

	internal static unsafe COutStream* WriteStringRaw(COutStream* stream, sbyte* pString)
	{
		*(int*)((byte*)stream + 16) = 0;
		WriteFieldRaw(stream, pString);
		return stream;
	}

	internal static unsafe COutStream* WriteStringRaw(COutStream* stream, sbyte* pString, int iFieldWidth)
	{
		*(int*)((byte*)stream + 16) = iFieldWidth;
		WriteFieldRaw(stream, pString);
		return stream;
	}

	/// <summary>
	/// The short overloads default to field width 0 and a minimum of one digit, so 0 prints as "0".
	/// </summary>
	internal static unsafe COutStream* WriteInt(COutStream* stream, int iNumb)
	{
		return WriteInt(stream, iNumb, 0);
	}

	internal static unsafe COutStream* WriteInt(COutStream* stream, int iNumb, int iFieldWidth)
	{
		return WriteInt(stream, iNumb, iFieldWidth, 1u);
	}

	/// <summary>
	/// Each numeric writer sets the radix (+24), field width (+16) and minimum digits (+20) first,
	/// because those fields persist in the stream between calls.
	/// </summary>
	internal static unsafe COutStream* WriteInt(COutStream* stream, int iNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 10;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteIntField(stream, iNumb);
		return stream;
	}

	internal static unsafe COutStream* WriteUInt(COutStream* stream, uint uiNumb)
	{
		return WriteUInt(stream, uiNumb, 0);
	}

	internal static unsafe COutStream* WriteUInt(COutStream* stream, uint uiNumb, int iFieldWidth)
	{
		return WriteUInt(stream, uiNumb, iFieldWidth, 1u);
	}

	internal static unsafe COutStream* WriteUInt(COutStream* stream, uint uiNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 10;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteUIntField(stream, uiNumb);
		return stream;
	}

	internal static unsafe COutStream* WriteHex(COutStream* stream, uint uiNumb)
	{
		return WriteHex(stream, uiNumb, 0);
	}

	internal static unsafe COutStream* WriteHex(COutStream* stream, uint uiNumb, int iFieldWidth)
	{
		return WriteHex(stream, uiNumb, iFieldWidth, 1u);
	}

	/// <summary>
	/// Radix 16 gives uppercase digits: 255 with width 2 and minimum 2 prints "FF".
	/// </summary>
	internal static unsafe COutStream* WriteHex(COutStream* stream, uint uiNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 16;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteUIntField(stream, uiNumb);
		return stream;
	}

	internal static unsafe COutStream* WriteInt64(COutStream* stream, long iNumb)
	{
		return WriteInt64(stream, iNumb, 0);
	}

	internal static unsafe COutStream* WriteInt64(COutStream* stream, long iNumb, int iFieldWidth)
	{
		return WriteInt64(stream, iNumb, iFieldWidth, 1u);
	}

	/// <summary>
	/// The width settings reach the 64-bit path through WriteInt64Field and FormatInt64ToBuffer.
	/// </summary>
	internal static unsafe COutStream* WriteInt64(COutStream* stream, long iNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 10;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteInt64Field(stream, iNumb);
		return stream;
	}

	internal static unsafe COutStream* WriteUInt64(COutStream* stream, ulong uiNumb)
	{
		return WriteUInt64(stream, uiNumb, 0);
	}

	internal static unsafe COutStream* WriteUInt64(COutStream* stream, ulong uiNumb, int iFieldWidth)
	{
		return WriteUInt64(stream, uiNumb, iFieldWidth, 1u);
	}

	internal static unsafe COutStream* WriteUInt64(COutStream* stream, ulong uiNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 10;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteUInt64Field(stream, uiNumb);
		return stream;
	}

	internal static unsafe COutStream* WriteHex64(COutStream* stream, ulong uiNumb)
	{
		return WriteHex64(stream, uiNumb, 0);
	}

	internal static unsafe COutStream* WriteHex64(COutStream* stream, ulong uiNumb, int iFieldWidth)
	{
		return WriteHex64(stream, uiNumb, iFieldWidth, 1u);
	}

	internal static unsafe COutStream* WriteHex64(COutStream* stream, ulong uiNumb, int iFieldWidth, uint uiNumbWidth)
	{
		*(int*)((byte*)stream + 24) = 16;
		*(int*)((byte*)stream + 16) = iFieldWidth;
		*(int*)((byte*)stream + 20) = (int)uiNumbWidth;
		WriteUInt64Field(stream, uiNumb);
		return stream;
	}

	/// <summary>
	/// Writes six two-digit uppercase hex bytes joined by '-', 17 characters in all. A positive
	/// width above 17 pads with spaces before the text, and a negative width below -17 pads after
	/// it. Width 20 gives three leading spaces; widths from -17 to 17 add none.
	/// </summary>
	internal static unsafe COutStream* WriteMacAddress(COutStream* stream, cMAC_Addr* address, int iFieldWidth)
	{
		if (iFieldWidth > 17)
		{
			WriteSpaces(stream, (uint)(iFieldWidth - 17));
		}
		byte* bytes = GetMacBytes(address);
		uint i = 0u;
		while (i < 6u)
		{
			if (i > 0u)
			{
				WriteChar(stream, 45);
			}
			WriteHex(stream, bytes[i], 2, 2u);
			i += 1u;
		}
		if (-iFieldWidth > 17)
		{
			WriteSpaces(stream, (uint)(-iFieldWidth - 17));
		}
		return stream;
	}

	/// <summary>
	/// The string is clamped to the space by Math.Min. Any odd leftover goes to the right side. Example:
	/// 3 characters in 8 gives 2 before and 3 after.
	/// </summary>
	internal static unsafe void DispStringCentered(COutStream* Stream, sbyte* String, uint ProvidedSpace, sbyte PaddingChar)
	{
		uint len = Math.Min(strlen(String), ProvidedSpace);
		uint before = (ProvidedSpace - len) / 2u;
		uint length = ProvidedSpace - len - before;
		WriteRepeated(Stream, PaddingChar, before);
		// Passing len as the field width cuts the text to the clamped length.
		WriteString(Stream, String, (int)len);
		WriteRepeated(Stream, PaddingChar, length);
	}

	/// <summary>
	/// Writes PaddingBefore pad characters, a space, the string, a space, then trailing pad
	/// characters. The trailing count is TotalSpace-1 minus the text and the leading part. "abc"
	/// with 2 before, 10 total and '-' gives used 3+3 = 6 and trailing 9-6 = 3, producing "-- abc
	/// ---". When used exceeds TotalSpace-1 it is clamped, and no trailing padding is written.
	/// </summary>
	internal static unsafe void DispStringWithPadding(COutStream* Stream, sbyte* String, sbyte PaddingChar, uint PaddingBefore, uint TotalSpace)
	{
		uint used = strlen(String);
		if (PaddingBefore > 0u)
		{
			used += PaddingBefore + 1u;
		}
		uint space = TotalSpace - 1u;
		if (used > space)
		{
			used = space;
		}
		uint length = space - used;
		WriteChar(WriteRepeated(Stream, PaddingChar, PaddingBefore), 32);
		WriteChar(WriteString(Stream, String), 32);
		WriteRepeated(Stream, PaddingChar, length);
	}

	/// <summary>
	/// Day and month are written as two digits and the year as four, separated by '/'. Day 5 and
	/// month 3 begin "05/03/".
	/// </summary>
	internal static unsafe void DispDateEU(COutStream* Stream, uint day, uint mon, uint year)
	{
		WriteUInt(WriteChar(WriteUInt(WriteChar(WriteUInt(Stream, day, 2, 2u), 47), mon, 2, 2u), 47), year, 4, 4u);
	}

	internal static unsafe void DispTimeEU(COutStream* Stream, uint hour, uint min, uint sec)
	{
		WriteUInt(WriteChar(WriteUInt(WriteChar(WriteUInt(Stream, hour, 2, 2u), 58), min, 2, 2u), 58), sec, 2, 2u);
	}

	/// <summary>
	/// A null separator becomes a single space.
	/// </summary>
	internal static unsafe void DispDateAndTimeEU(COutStream* Stream, uint day, uint mon, uint year, sbyte* SeparatorStr, uint hour, uint min, uint sec)
	{
		DispDateEU(Stream, day, mon, year);
		if (SeparatorStr != null)
		{
			WriteString(Stream, SeparatorStr);
		}
		else
		{
			WriteChar(Stream, 32);
		}
		DispTimeEU(Stream, hour, min, sec);
	}

	/// <summary>
	/// Reads the sTM fields at these offsets: day 16, month 20, year 24, hour 12, minute 8, second
	/// 4. Values are printed as stored, with nothing added to month or year.
	/// </summary>
	internal static unsafe void DispDateAndTimeEU(COutStream* Stream, sTM* tm, sbyte* str)
	{
		DispDateEU(Stream, (uint)(*(int*)((byte*)tm + 16)), (uint)(*(int*)((byte*)tm + 20)), (uint)(*(int*)((byte*)tm + 24)));
		if (str != null)
		{
			WriteString(Stream, str);
		}
		else
		{
			WriteChar(Stream, 32);
		}
		DispTimeEU(Stream, (uint)(*(int*)((byte*)tm + 12)), (uint)(*(int*)((byte*)tm + 8)), (uint)(*(int*)((byte*)tm + 4)));
	}

	/// <summary>
	/// Uses ISO order, year-month-day, joined by '-', with the year as four digits.
	/// </summary>
	internal static unsafe void DispDateISO8601(COutStream* Stream, uint year, uint mon, uint day)
	{
		WriteUInt(WriteChar(WriteUInt(WriteChar(WriteUInt(Stream, year, 4, 4u), 45), mon, 2, 2u), 45), day, 2, 2u);
	}

	internal static unsafe void DispTimeISO8601(COutStream* Stream, uint hour, uint min, uint sec)
	{
		WriteUInt(WriteChar(WriteUInt(WriteChar(WriteUInt(Stream, hour, 2, 2u), 58), min, 2, 2u), 58), sec, 2, 2u);
	}

	internal static unsafe void DispDateAndTimeISO8601(COutStream* Stream, uint year, uint mon, uint day, sbyte* SeparatorStr, uint hour, uint min, uint sec)
	{
		DispDateISO8601(Stream, year, mon, day);
		if (SeparatorStr != null)
		{
			WriteString(Stream, SeparatorStr);
		}
		else
		{
			WriteChar(Stream, 32);
		}
		DispTimeISO8601(Stream, hour, min, sec);
	}

	internal static unsafe void DispDateAndTimeISO8601(COutStream* Stream, sTM* tm, sbyte* str)
	{
		// Reads the same sTM offsets as the EU overload, in year, month, day order.
		DispDateISO8601(Stream, (uint)(*(int*)((byte*)tm + 24)), (uint)(*(int*)((byte*)tm + 20)), (uint)(*(int*)((byte*)tm + 16)));
		if (str != null)
		{
			WriteString(Stream, str);
		}
		else
		{
			WriteChar(Stream, 32);
		}
		DispTimeISO8601(Stream, (uint)(*(int*)((byte*)tm + 12)), (uint)(*(int*)((byte*)tm + 8)), (uint)(*(int*)((byte*)tm + 4)));
	}

	/// <summary>
	/// A zero offset prints "Z". Otherwise the sign is followed by two-digit hours and minutes
	/// joined by ':'. -19800 gives "-05:30", and any leftover seconds are dropped.
	/// </summary>
	internal static unsafe void DispZoneISO8601(COutStream* Stream, int secondsOFFSET)
	{
		if (secondsOFFSET == 0)
		{
			WriteChar(Stream, 90);
		}
		else
		{
			int seconds = abs(secondsOFFSET);
			sbyte c;
			if (secondsOFFSET >= 0)
			{
				c = 43;
			}
			else
			{
				c = 45;
			}
			WriteUInt(WriteChar(WriteUInt(WriteChar(Stream, c), (uint)seconds / 3600u, 2, 2u), 58), (uint)seconds / 60u % 60u, 2, 2u);
		}
	}

	internal static unsafe void DispIpAddress(COutStream* Stream, uint value, int zero_padding)
	{
		int index = 3;
		while (index >= 0)
		{
			byte octet = (byte)(value >> 8 * index);
			if (zero_padding != 0)
			{
				WriteUInt(Stream, octet, 3, 3u);
			}
			else
			{
				WriteUInt(Stream, octet);
			}
			if (index != 0)
			{
				WriteChar(Stream, 46);
			}
			index--;
		}
	}

	/// <summary>
	/// Same layout and padding rules as WriteMacAddress, but taken from raw bytes.
	/// </summary>
	internal static unsafe void DispMacAddress(COutStream* Stream, byte* value, int iFieldWidth)
	{
		if (iFieldWidth > 17)
		{
			WriteSpaces(Stream, (uint)(iFieldWidth - 17));
		}
		uint i = 0u;
		while (i < 6u)
		{
			if (i > 0u)
			{
				WriteChar(Stream, 45);
			}
			WriteHex(Stream, value[i], 2, 2u);
			i += 1u;
		}
		if (-iFieldWidth > 17)
		{
			WriteSpaces(Stream, (uint)(-iFieldWidth - 17));
		}
	}

	/// <summary>
	/// Writes octetNumb bytes as uppercase two-digit hex joined by '-', with no field width. A
	/// count of 0 writes nothing.
	/// </summary>
	internal static unsafe void DispHwAddress(COutStream* Stream, byte* value, uint octetNumb)
	{
		uint i = 0u;
		while (i < octetNumb)
		{
			if (i > 0u)
			{
				WriteChar(Stream, 45);
			}
			WriteHex(Stream, value[i], 2, 2u);
			i += 1u;
		}
	}
}
