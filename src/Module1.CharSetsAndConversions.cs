/*
 * Validation, parsing and display helpers for a text-configured program, shared through the
 * Module1 partial class. Character-class predicates (IsDigit, IsAlphaNumExt, IsASCIIExt and
 * others) test one ASCII code. Each has string forms that walk a NUL-terminated or length-prefixed
 * buffer and stop at the first failing byte. Field checkers for user names, passwords, FQDNs,
 * distinguished names, list names, IP addresses, masks and OIDs are built on those predicates.
 * Hex, float and small-integer parsers write through an out pointer and return false on malformed
 * input. The Disp* writers format values onto a COutStream.
 */
using System.Runtime.InteropServices;

#pragma warning disable CS8981

internal partial class Module1 {
  internal static unsafe void DispCauseAndDiag(COutStream* Stream, byte cause, byte diag) {
    // Writes cause and diag as hex fields joined by a comma (code 44).
    Module1.WriteHex(Stream, (uint)cause, 2, 2u);
    Module1.WriteChar(Stream, 44);
    Module1.WriteHex(Stream, (uint)diag, 2, 2u);
  }

  internal static unsafe void DispMaskedPassword(COutStream* Stream, uint pwdLen, uint maskLen) {
    sbyte maskChar;
    // Only whether pwdLen is zero matters: a set password prints maskLen '*' characters, an empty
    // one prints maskLen spaces, so the output width never depends on the password length.
    if (pwdLen > 0) {
      maskChar = 42;
    }
    else {
      maskChar = 32;
    }
    Module1.WriteRepeated(Stream, maskChar, maskLen);
  }

  internal static unsafe void DispVector(COutStream* Stream, byte* value) {
    // The vector is length-prefixed: byte 0 holds the count and the data starts at byte 1. A null
    // pointer or a zero count writes nothing.
    if (value != null && *value != 0) {
      Module1.WriteBytes(Stream, value + 1, (uint)(*value));
    }
  }

  internal static unsafe void DispTimeOffset(COutStream* Stream, sTZOFFSET* TzOffset) {
    sbyte signChar;
    // A sign byte of 0xff prints '-'; any other value prints '+'.
    if (TzOffset->sign == 0xff) {
      signChar = 45;
    }
    else {
      signChar = 43;
    }
    // Each writer returns the stream it wrote to, so the calls nest to emit sign, hour, ':' and
    // minute in that order.
    Module1.WriteUInt(Module1.WriteChar(Module1.WriteUInt(Module1.WriteChar(Stream, signChar), (uint)TzOffset->hour, 2, 2u), 58), (uint)TzOffset->minute, 2, 2u);
  }

  internal static unsafe sbyte* strchr(sbyte* _Str, int _Ch) {
    // Thin wrapper that forwards to CrtStrChr.
    sbyte* result = Module1.CrtStrChr(_Str, _Ch);
    return result;
  }

  internal static unsafe sbyte* strstr(sbyte* _Str, sbyte* _SubStr) {
    // Thin wrapper that forwards to CrtStrStr.
    sbyte* result = Module1.CrtStrStr(_Str, _SubStr);
    return result;
  }

  internal static unsafe cCX32_SIGFLTVAL* InitInvalidFloatVal(cCX32_SIGFLTVAL* pf) {
    // Clears both fields and returns the same pointer, so the call can be used inside an
    // expression.
    pf->exponent = 0;
    pf->mantissa = 0;
    return pf;
  }

  internal static unsafe int GetExponent(cCX32_SIGFLTVAL* pf) {
    return pf->exponent;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsDigit(int c) {
    int num;
    // Accepts only ASCII '0' to '9'; bytes above 127 arrive negative when passed from sbyte and
    // are rejected.
    if (c >= 48 && c <= 57) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDigit(sbyte* str) {
    bool result;
    // Unlike IsHexStr and the other string checks, an empty string returns false here, so a true
    // result means at least one digit.
    if (str != null && *str != 0) {
      result = true;
      for (; *str != 0; str++) {
        if (!Module1.IsDigit((int)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDigitString(sbyte* str) {
    bool result;
    // Makes the same null and empty checks as IsDigit(sbyte*), so the result is always identical
    // to that call.
    if (str != null && *(sbyte*)str != 0) {
      result = Module1.IsDigit(str);
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsHexDigit(int c) {
    int num;
    // Delegates to the C runtime isxdigit, so 0-9, a-f and A-F pass.
    if (isxdigit(c) != 0) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsHexStr(sbyte* str) {
    bool result;
    // An empty string passes; only null fails outright.
    if (str != null) {
      result = true;
      for (; *str != 0; str++) {
        if (!Module1.IsHexDigit((int)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsControlChar(int c) {
    int num;
    // Codes 0 to 31 and DEL (127).
    if ((0 <= c && c <= 31) || c == 127) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsAlpha(int c) {
    int num;
    // ASCII 'A' to 'Z' and 'a' to 'z' only.
    if ((65 <= c && c <= 90) || (97 <= c && c <= 122)) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsAlphaNum(int c) {
    int num;
    // Digits plus both ASCII letter ranges.
    if ((48 <= c && c <= 57) || (65 <= c && c <= 90) || (97 <= c && c <= 122)) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsAlphaNum(sbyte* str) {
    bool result;
    if (str != null) {
      result = true;
      for (; *str != 0; str++) {
        if (!Module1.IsAlphaNum((int)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsLowerCaseAlphaNum(int c) {
    int num;
    // Digits and lowercase letters; uppercase fails.
    if ((48 <= c && c <= 57) || (97 <= c && c <= 122)) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsAlphaNumExt_NoSpace(int c) {
    int num;
    // Printable ASCII without the space: '!' (33) through '~' (126).
    if (33 <= c && c <= 126) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsAlphaNumExt_NoSpace(sbyte* str) {
    bool result;
    // An empty string returns true; the caller must reject empty input separately if needed.
    if (str != null) {
      result = true;
      for (; *str != 0; str++) {
        if (!Module1.IsAlphaNumExt_NoSpace((int)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsAlphaNumExt(int c) {
    int num;
    // Printable ASCII including the space (32 to 126).
    if (32 <= c && c <= 126) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsAlphaNumExt(sbyte* str) {
    bool result;
    if (str != null) {
      result = true;
      for (; *str != 0; str++) {
        if (!Module1.IsAlphaNumExt((int)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsASCIIExt_NoSpace(int c) {
    int num;
    // Extends the range up to 255, so Latin-1 bytes pass, but space and control codes do not.
    if (33 <= c && c <= 255) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsASCIIExt(int c) {
    int num;
    if (32 <= c && c <= 255) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsASCIIExt(sbyte* str) {
    bool result;
    if (str != null) {
      result = true;
      for (; *str != 0; str++) {
        // The cast through byte matters: without it, bytes above 127 would arrive negative and
        // fail, e.g. 0xE9 becomes -23 instead of 233.
        if (!Module1.IsASCIIExt((int)(byte)(*str))) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckUserNameCharSet(sbyte* buf) {
    bool result;
    if (buf != null) {
      // Printable, no space. An empty name returns true. Bytes above 127 fail because the sbyte is
      // widened with its sign.
      uint len = strlen(buf);
      result = true;
      for (uint i = 0; i < len; i++) {
        int c = *(buf + i);
        if (!Module1.IsAlphaNumExt_NoSpace(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckUserRealNameCharSet(sbyte* buf) {
    bool result;
    if (buf != null) {
      uint len = strlen(buf);
      result = true;
      for (uint i = 0; i < len; i++) {
        int c = *(buf + i);
        // Same as CheckUserNameCharSet, but the space is allowed.
        if (!Module1.IsAlphaNumExt(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckPasswordCharSet(byte* buf, uint len) {
    bool result;
    if (buf != null) {
      result = true;
      // Uses an explicit length, so the buffer need not be NUL-terminated and may hold zero bytes,
      // which fail. Reading byte values means 128 to 255 fail as above 126.
      for (uint i = 0; i < len; i++) {
        int c = *(buf + i);
        if (!Module1.IsAlphaNumExt_NoSpace(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckPasswordCharSetExt(byte* buf, uint len) {
    bool result;
    if (buf != null) {
      result = true;
      // Same as CheckPasswordCharSet, but the space is allowed.
      for (uint i = 0; i < len; i++) {
        int c = *(buf + i);
        if (!Module1.IsAlphaNumExt(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckPromptCharSet(byte* Prompt) {
    bool result;
    if (Prompt != null) {
      result = true;
      // The prompt is length-prefixed like DispVector's vector: byte 0 is the count, and bytes 1
      // to count are checked. A zero count returns true.
      for (int i = 1; i <= *Prompt; i++) {
        int c = *(Prompt + i);
        if (!Module1.IsAlphaNumExt_NoSpace(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckFqdnCharSet_Common(sbyte* fqdnPtr, [MarshalAs(UnmanagedType.U1)] bool allowWildcard) {
    int num;
    if (fqdnPtr != null) {
      num = 1;
    }
    else {
      num = 0;
    }
    bool result = num != 0;
    if (result) {
      uint len = strlen(fqdnPtr);
      int num3;
      // Wildcard mode applies only when allowed and the first character is '*'. Such a name needs
      // at least three characters ("*.x").
      if (allowWildcard && *fqdnPtr == 42) {
        num3 = 1;
      }
      else {
        num3 = 0;
      }
      bool wildcard = num3 != 0;
      if (wildcard && len < 3u) {
        num = 0;
      }
      else {
        num = 1;
      }
      result = num != 0;
      if (result) {
        // The loop stops as soon as result turns false. Each character must be a letter, digit,
        // '-' or '.'. In wildcard mode the first three positions are then overridden. Trace
        // "*.ab": i=0, '*' fails the general test but is reset to true; i=1 must be '.'; i=2 must
        // be alphanumeric; the rest take the general rule.
        for (uint i = 0; result && i < len; i++) {
          sbyte c = *(fqdnPtr + i);
          if (!Module1.IsAlphaNum((int)c) && c != 45 && c != 46) {
            num = 0;
          }
          else {
            num = 1;
          }
          result = num != 0;
          if (wildcard) {
            switch (i) {
              case 0u:
                result = wildcard;
                break;
              case 1u:
                if (c != 46) {
                  num = 0;
                }
                else {
                  num = 1;
                }
                result = num != 0;
                break;
              case 2u:
                result = Module1.IsAlphaNum((int)c);
                break;
            }
          }
        }
      }
    }
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckFqdnCharSet(sbyte* Fqdn) {
    bool result;
    if (Fqdn != null) {
      // Plain host names; a leading '*' is rejected by the general character rule.
      result = Module1.CheckFqdnCharSet_Common(Fqdn, false);
    }
    else {
      result = false;
    }
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckFqdnWildcardCharSet(sbyte* Fqdn) {
    bool result;
    if (Fqdn != null) {
      // Allows a leading "*." label as handled in CheckFqdnCharSet_Common.
      result = Module1.CheckFqdnCharSet_Common(Fqdn, true);
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckUserFqdnCharSet(sbyte* userFqdn) {
    bool result;
    if (userFqdn != null) {
      uint len = strlen(userFqdn);
      result = true;
      for (uint i = 0; i < len; i++) {
        int c = *(userFqdn + i);
        if (c == 64) {
          if (i + 1u >= len) {
            result = false;
          }
          else {
            result = Module1.CheckFqdnCharSet(userFqdn + (i + 1u));
          }
          break;
        }
        if (!Module1.IsAlphaNumExt_NoSpace(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckAsn1DnCharSet(sbyte* asn1Dn) {
    bool result;
    if (asn1Dn == null) {
      result = false;
    }
    else {
      uint len = strlen(asn1Dn);
      result = true;
      for (uint i = 0; result && i < len; i++) {
        sbyte c = *(asn1Dn + i);
        if (Module1.IsAlphaNum((int)c)) {
          continue;
        }
        // Besides letters and digits, the offsets accept space (32), '+' ',' '-' '.' '/' (43 to
        // 47), ':' (58), '=' (61) and '@' (64). Anything else stops the loop with false.
        switch (c - 32) {
          case 0:
          case 11:
          case 12:
          case 13:
          case 14:
          case 15:
          case 26:
          case 29:
          case 32:
            break;
          default:
            result = false;
            break;
        }
      }
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValidListNameChars(byte c) {
    int num;
    // Uses the C runtime isalnum plus '_' (95) and '-' (45).
    if (isalnum((int)c) == 0 && c != 95 && c != 45) {
      num = 0;
    }
    else {
      num = 1;
    }
    bool result = num != 0;
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckListNameCharSet(sbyte* listName) {
    bool result;
    if (listName != null) {
      result = true;
      for (uint i = 0; i < strlen(listName); i++) {
        sbyte c = *(listName + i);
        if (!Module1.IsValidListNameChars((byte)c)) {
          result = false;
          break;
        }
        // A list name may not begin with a digit, e.g. "1abc" fails while "a1bc" passes. An empty
        // name returns true.
        if (i == 0u && Module1.IsDigit(c)) {
          result = false;
          break;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsOneBitsCons(uint value) {
    bool zeroSeen = false;
    bool result = true;
    // Scans from the most significant bit down and fails if a 1 appears after any 0. So the value
    // must be a run of leading ones followed by zeros: 0xFFFFFF00 passes, 0xFF00FF00 fails, and 0
    // passes.
    for (int position = 31; position >= 0; position--) {
      byte bit = (byte)((value >> position) & 1u);
      if (bit == 1 && zeroSeen) {
        result = false;
        break;
      }
      if (bit == 0) {
        zeroSeen = true;
      }
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CheckIpAddressRange(uint value) {
    bool result;
    if (value == 0u) {
      result = true;
    }
    else if (value == 2130706433u) {
      result = true;
    }
    else if (value > 0u && value < 16777216u || (value > 2130706431u && value < 2147483648u || value > 3758096383u)) {
      result = false;
    }
    else {
      result = true;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CheckIpAddressRangeNoLoopBack(uint value) {
    bool result;
    if (value == 0u) {
      result = true;
    }
    else if (value > 0u && value < 16777216u || (value > 2130706431u && value < 2147483648u || value > 3758096383u)) {
      result = false;
    }
    else {
      result = true;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CheckIpMaskRange(uint value) {
    bool result;
    if ((value == 0u || value >= 4278190080u) && Module1.IsOneBitsCons(value)) {
      result = true;
    }
    else {
      result = false;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CheckPacketSizeRange(ushort Ps) {
    bool result = false;
    // Accepts only the powers of two from 16 to 2048: 16, 32, 64, 128, 256, 512, 1024 and 2048.
    for (int size = 16; size <= 2048; size = size * 2) {
      if (Ps == size) {
        result = true;
        break;
      }
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CheckSnmpVarOidStr(sbyte* inStr) {
    bool result = false;
    if (inStr != null) {
      uint len = strlen(inStr);
      if (*inStr != 0 && *inStr != 46 && *(inStr + (len - 1u)) != 46) {
        result = true;
        for (uint i = 0; i < len; i++) {
          int c = *(inStr + i);
          if (!Module1.IsDigit(c) && c != 46) {
            result = false;
            break;
          }
        }
      }
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool hex_to_digit(sbyte* str, int* hexdigit) {
    if (str == null || hexdigit == null) {
      return false;
    }
    uint len = strlen(str);
    // All characters are validated before any conversion, so a bad string leaves *hexdigit
    // unchanged. An empty string yields 0 and true.
    for (uint i = 0; i < len; i++) {
      if (isxdigit(*(str + i)) == 0) {
        return false;
      }
    }
    int value = 0;
    for (uint i = 0; i < len; i++) {
      value *= 16;
      // Uppercasing lets one offset serve both cases: '0'-48 gives 0 and 'A'-55 gives 10. For
      // "7F": 7, then 7*16+15 = 127.
      int c = toupper(*(str + i));
      int offset;
      if (Module1.IsDigit(c)) {
        offset = 48;
      }
      else {
        offset = 55;
      }
      byte digit = (byte)(c - offset);
      value += digit;
    }
    *hexdigit = value;
    return true;
  }
  
  /// <summary>
  /// One or two hex digits, such as "7F"; anything else returns false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool hex_to_byte(sbyte* str, byte* value) {
    int hexdigit;
    // strlen is checked against 1 and 2 before conversion, so the result always fits in a byte, at
    // most 0xFF.
    if (str == null || value == null || strlen(str) < 1u || strlen(str) > 2u || !Module1.hex_to_digit(str, &hexdigit)) {
      return false;
    }
    *value = (byte)hexdigit;
    return true;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool hexbuffer_to_digit(sbyte* buffer, uint size, uint* hexdigit) {
    // At most eight hex digits are read from a buffer of explicit length (no NUL needed), so the
    // value fits in 32 bits.
    if (size > 8u || buffer == null || hexdigit == null) {
      return false;
    }
    for (uint i = 0u; i < size; i++) {
      if (isxdigit(*(buffer + i)) == 0) {
        return false;
      }
    }
    uint value = 0u;
    for (uint i = 0u; i < size; i++) {
      value *= 16u;
      int c = toupper(*(buffer + i));
      int offset;
      if (Module1.IsDigit(c)) {
        offset = 48;
      }
      else {
        offset = 55;
      }
      byte digit = (byte)(c - offset);
      value += digit;
    }
    *hexdigit = value;
    return true;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool hex_to_dword(sbyte* str, uint* hexdigit) {
    if (str == null || hexdigit == null) {
      return false;
    }
    // Same digit validation and conversion as hex_to_digit, but accumulated as an unsigned 32-bit
    // value.
    uint len = strlen(str);
    for (uint i = 0u; i < len; i++) {
      if (isxdigit(*(str + i)) == 0) {
        return false;
      }
    }
    uint value = 0u;
    for (uint i = 0u; i < len; i++) {
      value *= 16u;
      int c = toupper(*(str + i));
      int offset;
      if (Module1.IsDigit(c)) {
        offset = 48;
      }
      else {
        offset = 55;
      }
      byte digit = (byte)(c - offset);
      value += digit;
    }
    *hexdigit = value;
    return true;
  }
  
  internal static unsafe uint compilaFacility(sbyte* strASCII, byte* strX29, uint strX29Size) {
    if (strASCII != null && strX29 != null) {
      int len = (int)strlen(strASCII);
      // Odd-length or non-hex input returns 0 before anything is written. Otherwise each digit
      // pair becomes one byte, e.g. "0A1B" writes 0x0A, 0x1B and returns 2.
      if (len % 2 > 0) {
        return 0u;
      }
      for (int i = 0; i < len; i++) {
        if (isxdigit(*(strASCII + i)) == 0) {
          return 0u;
        }
      }
      uint count = 0u;
      // Output stops once strX29Size bytes are written, so any extra input is dropped and the
      // return value is the number of bytes stored.
      for (int i = 0; i < len && count < strX29Size; i += 2) {
        int high = toupper(*(strASCII + i));
        int highOffset;
        if (Module1.IsDigit(high)) {
          highOffset = 48;
        }
        else {
          highOffset = 55;
        }
        byte highNibble = (byte)(high - highOffset);
        byte lowNibble;
        if (i + 1 < len) {
          int low = toupper(*(strASCII + (i + 1)));
          int lowOffset;
          if (Module1.IsDigit(low)) {
            lowOffset = 48;
          }
          else {
            lowOffset = 55;
          }
          lowNibble = (byte)(low - lowOffset);
        }
        else {
          lowNibble = 0;
        }
        *(strX29 + count) = (byte)(highNibble * 16 + lowNibble);
        count += 1u;
      }
      return count;
    }
    return 0u;
  }
  
  internal static unsafe double AtoF(sbyte* pFloat, int* pDecimals) {
    uint len = strlen(pFloat);
    double value = 0.0;
    bool signSeen = false;
    bool pointSeen = false;
    int sign = 1;
    double divisor = 10;
    int decimals = 0;
    // Spaces and tabs are skipped only until a sign or point is seen. A second sign or point, or
    // any other character, resets the value to 0 and stops, but the decimals count gathered so far
    // is still reported. Example "-1.25" returns -1.25 with 2 decimals.
    for (uint i = 0u; i < len; i += 1u) {
      sbyte c = *(pFloat + i);
      if (!Module1.IsDigit(c)) {
        if (c == 43) {
          if (!signSeen) {
            signSeen = true;
          }
          else {
            value = 0.0;
            break;
          }
        }
        else if (c == 45) {
          if (!signSeen) {
            signSeen = true;
            sign = -1;
          }
          else {
            value = 0.0;
            break;
          }
        }
        else if (c == 46) {
          if (!pointSeen) {
            pointSeen = true;
          }
          else {
            value = 0.0;
            break;
          }
        }
        else if (c == 32 || c == 9) {
          if (signSeen || pointSeen) {
            value = 0.0;
            break;
          }
        }
        else {
          value = 0.0;
          break;
        }
      }
      else if (pointSeen) {
        // Each fractional digit is scaled by a divisor that grows tenfold: 0.2, then 0.05.
        value += (c - 48) / divisor;
        divisor *= 10;
        decimals++;
      }
      else {
        value = value * 10.0 + c - 48.0;
      }
    }
    if (pDecimals != null) {
      *pDecimals = decimals;
    }
    double result = sign * value;
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool AtoF(sbyte* pString, double* pFloat) {
    *pFloat = 0.0;
    bool signSeen = false;
    int sign = 1;
    bool pointSeen = false;
    double divisor = 10;
    for (uint i = 0u; i < strlen(pString); i += 1u) {
      sbyte c = *(pString + i);
      if (!Module1.IsDigit(c)) {
        if (c == 43) {
          if (!signSeen) {
            signSeen = true;
          }
          else {
            return false;
          }
        }
        else if (c == 45) {
          if (!signSeen) {
            signSeen = true;
            sign = -1;
          }
          else {
            return false;
          }
        }
        else if (c == 46) {
          if (!pointSeen) {
            pointSeen = true;
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else if (pointSeen) {
        *pFloat += (c - 48) / divisor;
        divisor *= 10;
      }
      else {
        *pFloat = *pFloat * 10.0 + c - 48.0;
      }
    }
    *pFloat *= sign;
    return true;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool str_to_sbyte(sbyte* str, sbyte* value) {
    if (str == null || value == null) {
      return false;
    }
    *value = 0;
    uint len = strlen(str);
    if (len < 1u) {
      return false;
    }
    for (uint i = 0u; i < len; i += 1u) {
      int c = *(str + i);
      if (!Module1.IsDigit(c) && c != 45 && c != 43) {
        return false;
      }
      // A '+' or '-' is accepted only at position 0.
      if ((c == 45 || c == 43) && i != 0u) {
        return false;
      }
    }
    bool result;
    int number = atol(str);
    if (number < -128 || number > 127) {
      result = false;
    }
    else if (number == 0 && len == 1u && *str != 48) {
      result = false;
    }
    else {
      *value = (sbyte)number;
      result = true;
    }
    return result;
  }
  
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool str_to_byte(sbyte* str, byte* value) {
    bool result;
    if (str != null && value != null) {
      *value = 0;
      uint len = strlen(str);
      // One to three characters, all digits, so a sign is never accepted. "007" gives 7 and "256"
      // fails the range test.
      if (len > 3u || len < 1u) {
        result = false;
      }
      else if (!Module1.IsDigit(str)) {
        result = false;
      }
      else {
        int number = atoi(str);
        if (number < 0 || number > 255) {
          result = false;
        }
        else if (number == 0 && len != 1u && *str != 48) {
          result = false;
        }
        else {
          *value = (byte)number;
          result = true;
        }
      }
    }
    else {
      result = false;
    }
    return result;
  }
}
