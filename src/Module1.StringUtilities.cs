using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe eX29ERROR compilaX29(sbyte* strASCII, uint strASCIIlen, byte* strX29, uint* strX29len)
    {
        uint i;
        int ch;
        uint j;
        eX29ERROR result = default(eX29ERROR);
        if (strASCIIlen % 2u > 0u)
        {
            result = eX29ERROR.X29ERROR_INVALID_ASCII_STRING_LENGTH;
        }
        else if (strASCIIlen / 2u > *strX29len)
        {
            result = eX29ERROR.X29ERROR_INVALID_ASCII_STRING_LENGTH;
        }
        else
        {
            // check whether the supplied ASCII string has non-hex characters
            for (i = 0; i < strASCIIlen; i++)
            {
                if (isxdigit(*(strASCII + i)) == 0)
                {
                    return eX29ERROR.X29ERROR_INVALID_CHARACTERS;
                }
            }
            i = 0;
            for (j = 0; (i < strASCIIlen) && (j < *strX29len); i = i + 2, j = j + 1)
            {
                ch = toupper((int)*(strASCII + i));
                byte hch = (byte)(ch - (IsDigit(ch) ? 48 : 55));
                byte lch = 0;
                if (i + 1 < strASCIIlen)
                {
                    ch = toupper((int)*(strASCII + (i + 1)));
                    lch = (byte)(ch - (IsDigit(ch) ? 48 : 55));
                }

                *(strX29 + j) = (byte)(hch * 16 + lch);
            }
            *(int*)strX29len = (int)j;
            result = eX29ERROR.X29ERROR_SUCCESS;
        }

        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DecodeQuotedPrintable(sbyte* pQPText, uint* uiTextLength)
    {
        // remove quoted-printable transfer-encoding characters and decode them to output text

        // 3. Octets with decimal values of 33 through 60 inclusive, and 62
        //    through 126, inclusive, MAY be represented as the US-ASCII
        //    characters which correspond to those octets (EXCLAMATION POINT
        //    through LEFT ANGLE BRACKET, AMPERSAND through TILDE,
        //    respectively).

        // NOTE THAT WE DO NOT CHECK FOR LINE LENGTHS

        uint i;
        for (i = 0; i < *uiTextLength; i++)
        {
            // rules about plain carraige return and linfeed chars
            if (*(pQPText + i) == (sbyte)'\r' || *(pQPText + i) == (sbyte)'\n')
            {
                // just ignore if it is carriage return or line feed
            }
            // rules about linear whitespace
            else if (*(pQPText + i) == (sbyte)'\t' || *(pQPText + i) == (sbyte)' ')
            {
                // a tab or space at the end of a line is not allowed
                if (i + 2 < *uiTextLength && *(pQPText + i + 1) == (sbyte)'\r' && *(pQPText + i + 2) == (sbyte)'\n')
                {
                    return false;
                }
            }
            // rules about decimal values
            else if (*(pQPText + i) >= (sbyte)'!' && *(pQPText + i) <= (sbyte)'<' || *(pQPText + i) >= (sbyte)'>' && *(pQPText + i) <= (sbyte)'~')
            {
                // ignore
            }
            else if (*(pQPText + i) == (sbyte)'=') // equals sign rule
            {
                if ((i + 2) < *uiTextLength && (*(pQPText + i + 1) == (sbyte)'\r') && (*(pQPText + i + 2) == (sbyte)'\n')) // a padded linefeed
                {
                    memcpy(pQPText + i, pQPText + i + 3, *uiTextLength - i - 3);
                    i--;
                    *uiTextLength = *uiTextLength - 3;
                }
                else if ((i + 2) < *uiTextLength && isxdigit(*(pQPText + i + 1)) != 0 && isxdigit(*(pQPText + i + 2)) != 0) // we have a proper encoded value
                {
                    byte lastChar = (byte)(*(pQPText + i + 3));
                    *(pQPText + i + 3) = (sbyte)'\0'; hex_to_byte(pQPText + i + 1, (byte*)(pQPText + i)); *(pQPText + i + 3) = (sbyte)lastChar;
                    memcpy(pQPText + i + 1, pQPText + i + 3, *uiTextLength - i - 3); *uiTextLength -= 2;
                }
                else // there is an equal sign but there are no proper valid characters following, fail.
                {
                    return false;
                }
            }
            else // something is wrong - fail
            {
                return false;
            }
        }
        *(pQPText + *uiTextLength) = (sbyte)'\0';
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StrInsensitiveMatchWithFilter(sbyte* InputStr, sbyte* FilterStr)
    {
        bool result;

        // both strings must be non-null
        if (InputStr == null || FilterStr == null)
        {
            result = false;
        }
        else
        {
            // get string lengths
            uint sInLen = strlen(InputStr);
            uint sFiltLen = strlen(FilterStr);

            // do the comparison
            result = StrInsensitiveMatchWithFilter((byte*)InputStr, sInLen, (byte*)FilterStr, sFiltLen);
        }

        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StrInsensitiveMatchWithFilter(byte* InputStr, uint sInLen, byte* FilterStr, uint sFiltLen)
    {
        // in the filter only, '*' matches any run of characters (none included) and '?' exactly one;
        // every other character matches itself, case does not matter, and the whole input must match
        uint i = 0;
        uint j = 0;
        uint starFilt = uint.MaxValue; // the filter position after the last '*', none yet
        uint starIn = 0;               // the input position where that '*' run ends so far
        while (i < sInLen)
        {
            if (j < sFiltLen && *(FilterStr + j) == (byte)'*')
            {
                starFilt = ++j;
                starIn = i;
            }
            else if (j < sFiltLen && (*(FilterStr + j) == (byte)'?' || memicmp(FilterStr + j, InputStr + i, 1) == 0))
            {
                i++;
                j++;
            }
            else if (starFilt != uint.MaxValue)
            {
                // no match here: let the last '*' take one more character and go on after it
                j = starFilt;
                i = ++starIn;
            }
            else
            {
                return false;
            }
        }

        // only '*' may be left over in the filter
        while (j < sFiltLen && *(FilterStr + j) == (byte)'*')
        {
            j++;
        }

        return j == sFiltLen;
    }
    internal static unsafe sbyte* strstr(sbyte* s1, uint l1, sbyte* s2, uint l2)
    {
        // s1 and s2 must be non-null
        if (s1 != null && s2 != null)
        {
            // look through string s1 and match s2
            uint i;
            for (i = 0; i < l1; i++)
            {
                if (l1 - i < l2)
                {
                    break;
                }

                if (memcmp(s1 + i, s2, l2) == 0) // match was found
                {
                    return s1 + i; // no point in wasting time looping through the rest of s1.
                }
            }
        }

        // return null if no match
        return null;
    }
    internal static unsafe sbyte* strIstr(sbyte* s1, uint l1, sbyte* s2, uint l2)
    {
        // s1 and s2 must be non-null
        if (s1 != null && s2 != null)
        {
            // look through string s1 and match s2
            uint i;
            for (i = 0; i < l1; i++)
            {
                if (l1 - i < l2)
                {
                    break;
                }

                if (memicmp(s1 + i, s2, l2) == 0) // match was found
                {
                    return s1 + i; // no point in wasting time looping through the rest of s1.
                }
            }
        }

        // return null if no match
        return null;
    }
    internal static unsafe sbyte* strIstr(sbyte* s1, sbyte* s2)
    {
        sbyte* result;
        // s1 and s2 must be non-null
        if (s1 != null && s2 != null)
        {
            // get string lengths
            uint l1 = strlen(s1);
            uint l2 = strlen(s2);

            // call the length qualified version of the function - this one doesn't have the length parameters
            result = strIstr(s1, l1, s2, l2);
        }
        else // invalid inputs, return null
        {
            result = null;
        }

        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsWordChar(int c)
    {
        int value;
        if (c != (int)'_' && !IsAlphaNum(c))
        {
            value = 0;
        }
        else
        {
            value = 1;
        }
        bool result = value != 0;
        return result;
    }
    internal static unsafe sbyte* strstrW(sbyte* s1, uint l1, sbyte* s2, uint l2)
    {
        // s1 and s2 must be non-null
        if (s1 != null && s2 != null)
        {
            // look through string s1 and match s2
            uint i;
            for (i = 0; i < l1; i++)
            {
                if (l1 - i < l2)
                {
                    break;
                }

                if (memcmp(s1 + i, s2, l2) == 0) // match was found
                {
                    // check if neighbouring character are not part of an ansi word
                    if (i == 0 || !IsWordChar(*(s1 + (i - 1))))
                    {
                        if (i + l2 == l1 || !IsWordChar(*(s1 + (i + l2))))
                        {
                            return s1 + i; // no point in wasting time looping through the rest of s1.
                        }
                    }
                }
            }
        }

        // return null if no match
        return null;
    }
    internal static unsafe sbyte* strIstrW(sbyte* s1, uint l1, sbyte* s2, uint l2)
    {
        // s1 and s2 must be non-null
        if (s1 != null && s2 != null)
        {
            // look through string s1 and match s2
            uint i;
            for (i = 0; i < l1; i++)
            {
                if (l1 - i < l2)
                {
                    break;
                }

                if (memicmp(s1 + i, s2, l2) == 0) // match was found
                {
                    // check if neighbouring character are not part of an ansi word
                    if (i == 0 || !IsWordChar(*(s1 + (i - 1))))
                    {
                        if (i + l2 == l1 || !IsWordChar(*(s1 + (i + l2))))
                        {
                            return s1 + i; // no point in wasting time looping through the rest of s1.
                        }
                    }
                }
            }
        }

        // return null if no match
        return null;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StrIReplaceKeyword(sbyte* inStr, sbyte* key1, sbyte* key2, sbyte* outStr, uint outStrSize)
    {
        bool result;

        // variables must be valid and non-null
        if (inStr != null && key1 != null && key2 != null && outStr != null && outStrSize != 0)
        {
            uint outIndex, inIndex;
            // get string length of what we are going to substitute
            var kLen1 = strlen(key1);
            var kLen2 = strlen(key2);

            outIndex = 0;
            for (inIndex = 0; inIndex < strlen(inStr); inIndex++)
            {
                if (strnicmp(inStr + inIndex, key1, kLen1) != 0) // non-matching character found - no substitution required
                {
                    if (outIndex + 1 >= outStrSize)
                    {
                        return false;
                    }

                    *(outStr + outIndex) = *(inStr + inIndex); outIndex++;
                }
                else // matching character found - substitute characters
                {
                    if (outIndex + kLen2 >= outStrSize)
                    {
                        return false;
                    }

                    strcpy(outStr + outIndex, key2);
                    outIndex = outIndex + kLen2; inIndex = inIndex + (kLen1 - 1);
                }
            }
            *(outStr + outIndex) = (sbyte)'\0';
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StrReplaceKeyword(sbyte* inStr, sbyte* key1, sbyte* key2, sbyte* outStr, uint outStrSize)
    {
        bool result;

        // variables must be valid and non-null
        if (inStr != null && key1 != null && key2 != null && outStr != null && outStrSize != 0)
        {
            uint outIndex, inIndex;
            // get string length of what we are going to substitute
            var kLen1 = strlen(key1);
            var kLen2 = strlen(key2);

            outIndex = 0;
            for (inIndex = 0; inIndex < strlen(inStr); inIndex++)
            {
                if (strncmp(inStr + inIndex, key1, kLen1) != 0) // non-matching character found - no substitution required
                {
                    if (outIndex + 1 >= outStrSize)
                    {
                        return false;
                    }

                    *(outStr + outIndex) = *(inStr + inIndex); outIndex++;
                }
                else // matching character found - substitute characters
                {
                    if (outIndex + kLen2 >= outStrSize)
                    {
                        return false;
                    }

                    strcpy(outStr + outIndex, key2);
                    outIndex = outIndex + kLen2; inIndex = inIndex + (kLen1 - 1);
                }
            }
            *(outStr + outIndex) = (sbyte)'\0';
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool RemoveStartAndEndDoubleQuotes(sbyte* srcStr, sbyte* dstStr, uint dstStrSize)
    {
        bool result;
        if (srcStr != null && dstStr != null && dstStrSize > 0)
        {
            *dstStr = (sbyte)'\0';
            if (*srcStr != (sbyte)'\0') // possiblly has a start and end double quotes
            {
                uint inLen = strlen(srcStr);
                if (inLen > 1 && *srcStr == (sbyte)'\"' && *(srcStr + (inLen - 1)) == (sbyte)'\"') // remove the start and end double quotes
                {
                    RemoveQuotes(srcStr, dstStr, dstStrSize);
                    return true;
                }
                else // no quotes present - so just pass to the output
                {
                    strncpy(dstStr, srcStr, dstStrSize - 1);
                    *(dstStr + (dstStrSize - 1)) = (sbyte)'\0';
                }
            }
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }
    internal static unsafe void RemoveQuotes(sbyte* srcStr, sbyte* dstStr, uint dstStrSize)
    {
        if (srcStr != null && dstStr != null && dstStrSize > 0)
        {
            uint outIndex = 0;
            uint inLen = strlen(srcStr);
            uint i;
            for (i = 0; (i < inLen) && (outIndex < dstStrSize - 1); i++)
            {
                if (*(srcStr + i) != (sbyte)'\"' || (i != 0 && i != inLen - 1))
                {
                    *(dstStr + outIndex) = *(srcStr + i); outIndex++;
                }
            }
            *(dstStr + outIndex) = (sbyte)'\0';
        }
    }
    internal static unsafe void RemoveSpaces(sbyte* srcStr, sbyte* dstStr, uint dstStrSize)
    {
        if (srcStr != null && dstStr != null && dstStrSize > 0)
        {
            uint outIndex = 0;
            uint inLen = strlen(srcStr);
            uint i;
            for (i = 0; (i < inLen) && (outIndex < dstStrSize - 1); i++)
            {
                if (*(srcStr + i) != (sbyte)' ')
                {
                    *(dstStr + outIndex) = *(srcStr + i); outIndex++;
                }
            }
            *(dstStr + outIndex) = (sbyte)'\0';
        }
    }
    internal static unsafe sbyte* trimStart(sbyte* s, sbyte c)
    {
        while (*s == c)
        {
            s++;
        }

        sbyte* result = s;
        return result;
    }
    internal static unsafe sbyte* trimEnd(sbyte* s, sbyte c)
    {
        sbyte* e = s + strlen(s);
        while (e > s && *(e - 1) == c)
        {
            e--;
        }
        *e = (sbyte)'\0';

        sbyte* result = s;
        return result;
    }
    internal static unsafe sbyte* trim(sbyte* s, sbyte c)
    {
        sbyte* result = trimEnd(trimStart(s, c), c);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsValidValue(cCX32_SIGFLTVAL* c)
    {
        int value;
        if (-9999000 <= *(int*)c && *(int*)c <= 9999000 || *(int*)c == unchecked((int)0x60000000))
        {
            value = 1;
        }
        else
        {
            value = 0;
        }
        bool result = value != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNonNegativeValue(cCX32_SIGFLTVAL* c)
    {
        bool result;
        if (IsValidValue(c))
        {
            int value;
            if (0 <= *(int*)c && *(int*)c <= 9999000)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            result = value != 0;
        }
        else
        {
            result = false;
        }
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInRangeOrMinimum(cCX32_SIGFLTVAL* c)
    {
        bool result;
        if (IsValidValue(c))
        {
            int value;
            if (-9998000 <= *(int*)c && *(int*)c <= 9998000 || *(int*)c == -9999000)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            result = value != 0;
        }
        else
        {
            result = false;
        }
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInRangeOrMaximum(cCX32_SIGFLTVAL* c)
    {
        bool result;
        if (IsValidValue(c))
        {
            int value;
            if (-9998000 <= *(int*)c && *(int*)c <= 9998000 || *(int*)c == 9999000)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            result = value != 0;
        }
        else
        {
            result = false;
        }
        return result;
    }
    internal static unsafe int CompareValues(cCX32_SIGFLTVAL* c, cCX32_SIGFLTVAL* other)
    {
        int result;
        if (*(int*)c < *(int*)other)
        {
            result = -1;
        }
        else if (*(int*)c > *(int*)other)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
}
