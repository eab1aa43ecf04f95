/*
 * Validates and converts the text fields of routing configuration entries: numeric text to 16-bit
 * values and back, dotted-decimal text to 32-bit values, netmasks to and from prefix lengths, and
 * a DLCI read from a run of header bytes. MyStrCmp and the Wildcard and ExtWildcard comparers
 * decide whether a pattern matches a value. In a pattern, '#' means an empty value and a lone '*'
 * means anything. A '*' at one end (or, in the extended set, '_') turns the rest into a suffix or
 * prefix test, '?' matches any character and '^' matches a digit. The ChkConf*, Check_CTI_*,
 * Check_TELNET_*, Check_SSH_* and ISDN checkers accept or refuse field text by its character set
 * and wildcard placement, many of them thin wrappers around one shared routine. All methods are
 * static, work on raw byte pointers with explicit lengths or NUL terminators, keep no shared state
 * and report results as bool or as 0 for match and 1 for mismatch.
 */
using System.Windows.Forms;

unsafe partial class Module1 {

    /// <summary>
    /// Parses 1 to 5 characters of decimal text into *value and returns true only when the number
    /// fits 0 to 65535. *value is zeroed first, so any refusal after the null test leaves 0 behind.
    /// The text must pass the string form of IsDigit before atoi runs.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool str_to_word(sbyte* str, ushort* value) {
        bool str_to_wordRet;

        if ((str != null) && (value != null)) {
            *(short*)value = 0; // preset returned value
            // check length
            uint length = strlen(str);
            // Five characters is the widest text 65535 needs; "65536" and "99999" still get past
            // here and are refused by the range test below.
            if ((length > 5) || (length < 1)) // assume 0-65535
                str_to_wordRet = false;
            else if (!IsDigit(str))
                str_to_wordRet = false;
            else {
                // The zero test that follows refuses a parse of 0 from text longer than one
                // character unless that text starts with '0', so "00" yields 0 and true.
                int convented = atoi(str);
                if ((convented < 0) || (convented > 65535))
                    str_to_wordRet = false;
                else if ((convented == 0) && (length != 1) && (str[0] != '0'))
                    str_to_wordRet = false;
                else {
                    *(short*)value = (short)convented;
                    // Writing through a short pointer stores the low 16 bits, so in an unchecked
                    // context 65535 is stored as (short)-1 and reads back as 65535 through the
                    // ushort pointer.
                    str_to_wordRet = true;
                }
            }
        } else
            str_to_wordRet = false;
        return str_to_wordRet;
    }

    /// <summary>
    /// Formats value into the len-byte buffer str through a COutStream and adds a terminating zero.
    /// It returns true only if OutStream_GetFlag reports false afterwards; a null buffer or a len
    /// of zero or less returns false without writing.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool dword_to_dotstr(uint value, sbyte* str, int len, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dot) {
        bool dword_to_dotstrRet = false;

        // As int_to_dotstr, unsigned: decimal text, or dotted decimal (high byte first) when dot.
        if ((str != null) && (len > 0)) {
            COutStream stream;
            // The stream is given len as its size, and the terminator below goes through the same
            // stream as the digits.
            InitStream(&stream, str, (uint)len);
            if (dot)
                DispIpAddress(&stream, value, 0);
            else
                WriteUInt(&stream, value);
            WriteChar(&stream, 0);
            // The flag is read once, after the terminator, so it reflects the stream state after
            // every write above.
            dword_to_dotstrRet = !OutStream_GetFlag(&stream);
        }
        return dword_to_dotstrRet;
    }

    /// <summary>
    /// Non-negative values go straight to dword_to_dotstr. Negatives are formatted by their
    /// magnitude and then get a '-' inserted in front, so with dot set the sign precedes the dotted
    /// text.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool int_to_dotstr(int value, sbyte* str, int len, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dot) {
        bool int_to_dotstrRet;

        // Converte un dword in stringa. Se dot = TRUE converte in stringa in
        // notazione punto decimale.
        // Restituisce TRUE se tutto ok. In questo caso in str c'e' la stringa 
        // relativa.
        // Restituisce FALSE se str e' nulla oppure se in str non ci sta la
        // stringa corrispondente.

        if (str != null) {
            if (value < 0) {
                // si comporta come con value positiva e mette il segno meno davanti.
                bool ok;
                // In an unchecked context, negating int.MinValue wraps back to int.MinValue, and
                // the uint cast then gives 2147483648, the correct magnitude.
                ok = dword_to_dotstr((uint)(-(value)), str, len, dot);
                if (ok) {
                    ok = false;
                    // Room is needed for the digits, the terminator and the added '-': for -42 the
                    // text "42" has strlen 2, so len must be at least 4.
                    if (len >= (int)(strlen(str) + 2)) {
                        uint index;
                        // The shift starts at the terminator and walks down, so each byte is
                        // copied one place right before it is overwritten: "42\0" becomes "442\0",
                        // and the '-' below then gives "-42\0".
                        index = (strlen(str) + 1);
                        for (; index > 0; index--)
                            str[index] = str[index - 1];
                        str[0] = (sbyte)'-';

                        ok = true;
                    }
                }
                // If the room test fails after a successful conversion, false is returned while
                // the buffer still holds the unsigned text.
                int_to_dotstrRet = ok;
            } else
                int_to_dotstrRet = dword_to_dotstr((uint)value, str, len, dot);
        } else
            int_to_dotstrRet = false;
        return int_to_dotstrRet;
    }

    /// <summary>
    /// Compares two equal-length strings position by position, returning 0 when they match and 1
    /// otherwise. A '?' on either side matches any character, and when boSensitive is false both
    /// sides go through toupper first. Example: "12?4" against "1234" gives 0, and against "123"
    /// gives 1 because the lengths differ.
    /// </summary>
    internal static int WildcardCmpExact(sbyte* str1, sbyte* str2, int len1, int len2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSensitive) {
        int wildcardCmpExactRet;
        if (str1 != null && str2 != null) {
            // The pair of tests amounts to requiring len1 equal to len2.
            if ((len1 >= len2) && (len1 <= len2)) {
                for (int index = 0; index < len1; index += 1) {
                    int c1, c2;
                    if (boSensitive)
                        c1 = str1[index];
                    else
                        c1 = toupper(str1[index]);
                    if (boSensitive)
                        c2 = str2[index];
                    else
                        c2 = toupper(str2[index]);
                    // Unlike the extended comparers, a '?' in str2 also acts as a wildcard here.
                    if ((c1 != c2) && (c1 != '?') && (c2 != '?'))
                        return 1;
                }
                wildcardCmpExactRet = 0;
            } else
                wildcardCmpExactRet = 1;
        } else
            wildcardCmpExactRet = 1;
        return wildcardCmpExactRet;
    }

    /// <summary>
    /// Matches a pattern str1 that has '*' at one end against str2, returning 0 on match and 1
    /// otherwise. A leading '*' makes the rest a suffix test and a trailing '*' a prefix test, with
    /// the '*' standing for zero or more characters. '?' and case rules are as in WildcardCmpExact,
    /// and a pattern with no '*' at either end gives 1.
    /// </summary>
    internal static int WildcardCmpAsterisk(sbyte* str1, sbyte* str2, int len1, int len2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSensitive) {
        int wildcardCmpAsteriskRet;
        if (str1 != null && str2 != null) {
            // The pattern without its '*' may not be longer than the value: "*345" (len1 4)
            // against "45" (len2 2) fails here.
            if (len1 - 1 > len2)
                wildcardCmpAsteriskRet = 1;
            else {
                // When both ends are '*', this branch is taken and the trailing '*' is compared as
                // an ordinary character.
                if (str1[0] == '*') {
                    int index, index1;
                    // Walks both strings backwards from their last characters and stops before the
                    // '*' at index 0. "*34" against "1234" compares '4' with '4', then '3' with
                    // '3', and gives 0; against "34" every value character is compared and it also
                    // gives 0.
                    for (index = len1 - 1, index1 = len2 - 1; index > 0; index--, index1 -= 1) {
                        int c1, c2;
                        if (boSensitive)
                            c1 = str1[index];
                        else
                            c1 = toupper(str1[index]);
                        if (boSensitive)
                            c2 = str2[index1];
                        else
                            c2 = toupper(str2[index1]);
                        if ((c1 != c2) && (c1 != '?') && (c2 != '?'))
                            return 1;
                    }
                    wildcardCmpAsteriskRet = 0;
                } else if (str1[len1 - 1] == '*') {
                    int index, index1;
                    // Prefix test: only the len1 - 1 characters before the '*' are compared, at
                    // the same indices in both strings, so "12*" matches "12", "123" and "1299".
                    for (index = 0, index1 = 0; index < len1 - 1; index += 1, index1 += 1) {
                        int c1, c2;
                        if (boSensitive)
                            c1 = str1[index];
                        else
                            c1 = toupper(str1[index]);
                        if (boSensitive)
                            c2 = str2[index];
                        else
                            c2 = toupper(str2[index]);
                        if ((c1 != c2) && (c1 != '?') && (c2 != '?'))
                            return 1;
                    }
                    wildcardCmpAsteriskRet = 0;
                } else
                    wildcardCmpAsteriskRet = 1;
            }
        } else
            wildcardCmpAsteriskRet = 1;
        return wildcardCmpAsteriskRet;
    }

    // -------------------------------		
    //	MyStrCmp                  
    //  

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsEmptyField(sbyte* str) {
        // A field counts as empty when its first character is '#'; a null pointer counts as not
        // empty.
        bool IsEmptyFieldRet;

        if (str != null)
            IsEmptyFieldRet = (str[0] == '#');
        else
            IsEmptyFieldRet = false;
        return IsEmptyFieldRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsAnyField(sbyte* str) {
        bool IsAnyFieldRet;

        // Only the first character is tested, so "*12" is also reported here; MyStrCmp adds its
        // own len1 == 1 test before treating a '*' as match-all.
        if (str != null)
            IsAnyFieldRet = (str[0] == '*');
        else
            IsAnyFieldRet = false;
        return IsAnyFieldRet;
    }

    /// <summary>
    /// Chooses how to compare pattern str1 with value str2, in a fixed order. '#' matches only an
    /// empty value; a lone '*' matches anything, even an empty value; an empty side against a
    /// non-empty one differs. A '*' at either end of str1 goes to WildcardCmpAsterisk, and anything
    /// else goes to WildcardCmpExact. Examples: "#" against "" gives 0, "*" against "5551" gives 0,
    /// "55*" against "5551" gives 0, "5?51" against "5551" gives 0.
    /// </summary>
    internal static int MyStrCmp(sbyte* str1, sbyte* str2, int len1, int len2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSensitive) {
        int MyStrCmpRet;

        // torna 0 se le due stringhe sono uguali
        // torna 1 altrimenti


        if ((str1 != null) && (str2 != null)) {
            // The '#' tests look only at str1[0], so any pattern starting with '#' is handled as
            // an empty-field marker whatever len1 says.
            if (IsEmptyField(str1) && (len2 != 0))
                MyStrCmpRet = 1;                // # e str non nulla => diverse
            else if (IsEmptyField(str1) && (len2 == 0))
                MyStrCmpRet = 0;                // # e str nulla => uguali
            else if (IsAnyField(str1) && (len1 == 1))
                MyStrCmpRet = 0;                // * => uguali
            else if (((len1 == 0) && (len2 != 0)) || ((len1 != 0) && (len2 == 0)))
                MyStrCmpRet = 1;                // una delle due nulla => diverse
            else if ((str1[0] == '*') || (str1[len1 - 1] == '*')) //il primo o l'ultimo caretere è '*'
                MyStrCmpRet = WildcardCmpAsterisk(str1, str2, len1, len2, boSensitive);
            else
                MyStrCmpRet = WildcardCmpExact(str1, str2, len1, len2, boSensitive);
        } else
            MyStrCmpRet = 1;
        return MyStrCmpRet;
    }

    /// <summary>
    /// Same equal-length, position-by-position comparison as WildcardCmpExact, with two
    /// differences. Only str1 may carry wildcards, so a '?' in str2 must be matched literally, and
    /// a '^' in str1 matches any single digit. Example: "0^^1" against "0231" gives 0, and against
    /// "02A1" gives 1.
    /// </summary>
    internal static int ExtWildcardCmpExact(sbyte* str1, sbyte* str2, int len1, int len2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSensitive) {
        int extWildcardCmpExactRet;
        if (str1 != null && str2 != null) {
            if ((len1 >= len2) && (len1 <= len2)) {
                for (int index = 0; index < len1; index += 1) {
                    int c1, c2;
                    if (boSensitive)
                        c1 = str1[index];
                    else
                        c1 = toupper(str1[index]);
                    if (boSensitive)
                        c2 = str2[index];
                    else
                        c2 = toupper(str2[index]);
                    // A position fails unless the characters are equal, str1 has '?', or str1 has
                    // '^' and str2 has a digit there.
                    if ((c1 != c2) && (c1 != '?') && ((c1 != '^') || ((c1 == '^') && !IsDigit(c2))))
                        return 1;
                }
                extWildcardCmpExactRet = 0;
            } else
                extWildcardCmpExactRet = 1;
        } else
            extWildcardCmpExactRet = 1;
        return extWildcardCmpExactRet;
    }

    /// <summary>
    /// Extended form of WildcardCmpAsterisk, returning 0 on match and 1 otherwise. The end marker
    /// may be '*' (any characters) or '_' (zero or more digits only). The compared characters
    /// follow the '?' and '^' rules of ExtWildcardCmpExact.
    /// </summary>
    internal static int ExtWildcardCmpAsterisk(sbyte* str1, sbyte* str2, int len1, int len2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSensitive) {
        int extWildcardCmpAsteriskRet;
        if (str1 != null && str2 != null) {
            if (len1 - 1 > len2)
                extWildcardCmpAsteriskRet = 1;
            else {
                if (str1[0] == '*' || str1[0] == '_') {
                    int index, index1;
                    for (index = len1 - 1, index1 = len2 - 1; index > 0; index--, index1 -= 1) {
                        int c1, c2;
                        if (boSensitive)
                            c1 = str1[index];
                        else
                            c1 = toupper(str1[index]);
                        if (boSensitive)
                            c2 = str2[index1];
                        else
                            c2 = toupper(str2[index1]);
                        if ((c1 != c2) && (c1 != '?') && ((c1 != '^') || ((c1 == '^') && !IsDigit(c2))))
                            return 1;
                    }
                    // Once the suffix has matched, the characters '_' stands for are str2[0]
                    // through str2[len2 - len1], len2 - len1 + 1 of them. "_34" against "1234"
                    // checks '1' and '2' and gives 0, against "A234" gives 1, and against "34"
                    // checks nothing and gives 0.
                    if (str1[0] == '_') {
                        // Se il primo carattere è '_', ovvero è un carattere
                        // jolly, devo assicurarmi che i caratteri che sto
                        // sostituendo siano tutti digit
                        for (int pos = 0; pos <= len2 - len1; pos += 1) {
                            if (!IsDigit(str2[pos]))
                                return 1;
                        }
                    }
                    extWildcardCmpAsteriskRet = 0;
                } else if (str1[len1 - 1] == '*' || str1[len1 - 1] == '_') {
                    // For a trailing '_' the digit test runs before the prefix comparison and
                    // covers str2 from index len1 - 1 to its end: "12_" against "12345" checks
                    // '3', '4' and '5'.
                    if (str1[len1 - 1] == '_') {
                        // Se last di str1 contiene '_', ovvero ho dei caratteri
                        // jolly, devo assicurarmi che i caratteri che sto
                        // sostituendo siano tutti digit
                        for (int pos = len1 - 1; pos < len2; pos += 1) {
                            if (!IsDigit(str2[pos]))
                                return 1;
                        }
                    }
                    int index, index1;
                    for (index = 0, index1 = 0; index < len1 - 1; index += 1, index1 += 1) {
                        int c1, c2;
                        if (boSensitive)
                            c1 = str1[index];
                        else
                            c1 = toupper(str1[index]);
                        if (boSensitive)
                            c2 = str2[index];
                        else
                            c2 = toupper(str2[index]);
                        if ((c1 != c2) && (c1 != '?') && ((c1 != '^') || ((c1 == '^') && !IsDigit(c2))))
                            return 1;
                    }
                    extWildcardCmpAsteriskRet = 0;
                } else
                    extWildcardCmpAsteriskRet = 1;
            }
        } else
            extWildcardCmpAsteriskRet = 1;
        return extWildcardCmpAsteriskRet;
    }


    // -------------------------------		

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool DotDecBuf_to_dword(sbyte* str, int len, uint* value) {
        // The len characters must be four fields of one to three digits, each 0 to 255, joined by
        // three dots; the first field goes to the high byte. value is set only on success.
        if ((str == null) || (value == null))
            return false;
        // result collects the finished fields, field holds the value of the field being read,
        // digits counts its length and fields counts how many have been closed.
        uint result = 0, field = 0;
        int digits = 0, fields = 0;
        // The loop runs one step past the text, and that extra step at index len closes the last
        // field just as a dot would.
        for (int index = 0; index <= len; index += 1) {
            if ((index < len) && IsDigit(str[index])) {
                field = field * 10 + (uint)(str[index] - '0');
                digits += 1;
                // Testing after each digit refuses "256" at its third digit and "0001" at its
                // fourth; a short field with leading zeros, such as "010", is allowed.
                if ((digits > 3) || (field > 255))
                    return false;
            } else if ((digits > 0) && ((index == len) || (str[index] == '.'))) {
                result = (result << 8) | field;
                fields += 1;
                field = 0;
                // With digits back at 0, a second dot right after this one, or the end right after
                // a trailing dot, falls to the final else and fails, as for "1..2.3" or
                // "1.2.3.4.".
                digits = 0;
            } else
                return false;
        }
        // A fifth field still gets through the loop, with the first field shifted out of result,
        // so this count is what refuses "1.2.3.4.5"; too few fields, as in "1.2.3", are refused
        // here too.
        if (fields != 4)
            return false;
        value[0] = result;
        return true;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool DotDec_to_dword(sbyte* str, uint* value) {
        bool DotDec_to_dwordRet;

        // The length comes from strlen, so this is the NUL-terminated form of DotDecBuf_to_dword,
        // and *value is likewise set only on success.
        if ((str != null) && (value != null))
            DotDec_to_dwordRet = DotDecBuf_to_dword(str, (int)strlen(str), value);
        else
            DotDec_to_dwordRet = false;
        return DotDec_to_dwordRet;
    }


    /// <summary>
    /// Besides the digits, '?' and single-'*' rules, '#' is accepted only when it is the whole
    /// string. Examples: "*123", "12?4", "*" and "#" pass, while "12*3", "*12*" (second asterisk)
    /// and "1#" fail. A len of zero fails.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrInCGCD(sbyte* tmp, int len) {
        bool ChkConfStrInCGCDRet;

        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa IN per le tabelle CGCD, ovvero solo digits, punti
        // interrogativi, una sola '*' solo all'inizio o alla fine
        if (len == 0)
            ChkConfStrInCGCDRet = false;
        else {
            int asterisks = 0;
            for (int row = 0; row < len; row += 1) {
                if (!IsDigit(tmp[row]) && ((tmp[row] != '?') && (tmp[row] != '#') && (tmp[row] != '*')))
                    return false;
                else {
                    if (tmp[row] == '#') {
                        if (len != 1)
                            return false;
                    } else if (tmp[row] == '*') {
                        asterisks++;
                        if (asterisks > 1)
                            return false;
                        if ((row != 0) && (row != len - 1))
                            return false;
                    }
                }
            }
            ChkConfStrInCGCDRet = true;
        }
        return ChkConfStrInCGCDRet;
    }

    /// <summary>
    /// The first '#' or '*' decides the result at once, true only when it is the whole string, so
    /// "#" passes while "1#" and "#1" fail. A string of digits alone passes after the loop.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrOutCGCD(sbyte* tmp, int len) {
        bool ChkConfStrOutCGCDRet;

        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa OUT per le tabelle CGCD, ovvero solo digits
        // oppure un solo '#' o '*'
        if (len == 0)
            ChkConfStrOutCGCDRet = false;
        else {
            for (int row = 0; row < len; row += 1) {
                if (!IsDigit(tmp[row]) && ((tmp[row] != '#') && (tmp[row] != '*'))) {
                    return false;
                } else if (tmp[row] == '#' || tmp[row] == '*') {
                    if (len != 1)
                        return false;
                    else
                        return true;
                }
            }
            ChkConfStrOutCGCDRet = true;
        }
        return ChkConfStrOutCGCDRet;
    }

    /// <summary>
    /// Each character must pass IsAlphaNumExt_NoSpace. Among those that do, a '#' must be the whole
    /// string, and a '*' may occur once, at the first or last position, the same placement rules as
    /// ChkConfStrInCGCD.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrInUDF(sbyte* tmp, int len) {
        bool ChkConfStrInUDFRet;

        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa IN per le tabelle UDF, ovvero solo caratteri alfanum, spazio,
        // punti interrogativi, una sola '*' solo all'inizio o alla fine
        if (len == 0)
            ChkConfStrInUDFRet = false;
        else {
            int asterisks = 0;
            for (int row = 0; row < len; row += 1) {
                if (!IsAlphaNumExt_NoSpace(tmp[row])) {
                    return false;
                } else {
                    if (tmp[row] == '#') {
                        if (len != 1)
                            return false;
                    } else {
                        if (tmp[row] == '*') {
                            asterisks++;
                            if (asterisks > 1)
                                return false;
                            if ((row != 0) && (row != len - 1))
                                return false;
                        }
                    }
                }
            }
            ChkConfStrInUDFRet = true;
        }
        return ChkConfStrInUDFRet;
    }

    /// <summary>
    /// Any character refused by IsAlphaNumExt_NoSpace fails, a '?' fails anywhere, and '#' or '*'
    /// pass only as the whole string. Unlike ChkConfStrOutCGCD the loop does not stop at them, but
    /// the length test gives the same outcome.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrOutUDF(sbyte* tmp, int len) {
        bool ChkConfStrOutUDFRet;

        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa OUT per le tabelle UDF, ovvero caratteri alfanumerici,
        // spazio, tutti gli altri caratteri e gli altri wild card non sono ammessi
        if (len == 0)
            ChkConfStrOutUDFRet = false;
        else {
            for (int row = 0; row < len; row += 1) {
                if (!IsAlphaNumExt_NoSpace(tmp[row])) {
                    return false;
                } else {
                    if (tmp[row] == '?') {
                        return false;
                    } else {
                        if (tmp[row] == '#' || tmp[row] == '*') {
                            if (len != 1)
                                return false;
                        }
                    }
                }
            }
            ChkConfStrOutUDFRet = true;
        }
        return ChkConfStrOutUDFRet;
    }

    /// <summary>
    /// Accepts a buffer of exactly four bytes, whatever they hold, or a single byte that is '#' or
    /// '*'; null, empty and every other length are refused. ChkConfStrInPID and ChkConfStrOutPID
    /// both return this result unchanged.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrPID(byte* Buf, int Len) {
        bool chkConfStrPIDRet;
        if (Buf == null) {
            chkConfStrPIDRet = false;
        } else if (Len == 0) {
            chkConfStrPIDRet = false;
        } else {
            if (Len == 1) {
                if (Buf[0] != '#' && Buf[0] != '*')
                    return false;
            } else if (Len != 4) {
                return false;
            }
            chkConfStrPIDRet = true;
        }
        return chkConfStrPIDRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrInPID(byte* Buf, int Len) {
        bool ChkConfStrInPIDRet;


        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa IN per le tabelle STATISTICS, ovvero una stringa lunga 4
        // oppure un solo '#' o '*'
        ChkConfStrInPIDRet = ChkConfStrPID(Buf, Len);

        return ChkConfStrInPIDRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkConfStrOutPID(byte* Buf, int Len) {
        bool ChkConfStrOutPIDRet;

        // Ritorna True se i contenuti della stringa sono congruenti con quelli che deve
        // contenere una stringa OUT per le tabelle STATISTICS, ovvero una stringa lunga 4
        // oppure un solo '#' o '*'
        ChkConfStrOutPIDRet = ChkConfStrPID(Buf, Len);
        return ChkConfStrOutPIDRet;
    }

    // -------------------------------

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkCtiRoutingInput(sbyte* tmp, int len, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boExtendedWildcards) {
        // Digits, 'C' in either case and '?' are accepted anywhere, and '#' only as the whole
        // string. '*' is accepted only alone or last. With boExtendedWildcards, '_' is accepted
        // only alone or last and '^' anywhere; without it both fail. A leading '*', as in "*123",
        // is refused here even though the comparers handle one. A len of zero or less returns
        // false.
        bool chkCtiRoutingInputRet;
        if (len > 0) {
            sbyte c;
            for (int I = 0; I < len; I += 1) {
                c = tmp[I];
                if (!IsDigit(c) && (c != 'C') && (c != 'c') && (c != '?')) {
                    if (c == '#') {
                        if (len != 1)
                            return false;
                    } else if (c == '*') {
                        // Only the final position passes, so at most one '*' or '_' can appear and
                        // never both: "12*_" fails at the '*'.
                        if (len != 1 && I != len - 1)
                            return false;
                    } else if (c == '_') {
                        if (!boExtendedWildcards)
                            return false;
                        if (len != 1 && I != len - 1)
                            return false;
                    } else if (c == '^') {
                        if (!boExtendedWildcards)
                            return false;
                    } else {
                        return false;
                    }
                }
            }
            chkCtiRoutingInputRet = true;
        } else
            chkCtiRoutingInputRet = false;

        return chkCtiRoutingInputRet;
    }

    /// <summary>
    /// Measures the NUL-terminated text with strlen and applies ChkCtiRoutingInput, and
    /// Check_CTI_ROUTING_Cgi below does exactly the same. Example: "0^^C" passes only when
    /// boExtendedWildcards is true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Cdi(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boExtendedWildcards) {
        bool Check_CTI_ROUTING_CdiRet;


        /**********************************************
         Ritorna True se la stringa contiene un codice
         corretto per una routing key di un CTI
        ***********************************************/

        uint len = strlen(str);
        Check_CTI_ROUTING_CdiRet = ChkCtiRoutingInput(str, (int)len, boExtendedWildcards);

        return Check_CTI_ROUTING_CdiRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Cgi(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boExtendedWildcards) {
        bool Check_CTI_ROUTING_CgiRet;

        uint len = strlen(str);
        Check_CTI_ROUTING_CgiRet = ChkCtiRoutingInput(str, (int)len, boExtendedWildcards);

        return Check_CTI_ROUTING_CgiRet;
    }

    /// <summary>
    /// Runs a state machine from the opening quote, uppercasing each character so letters may be
    /// given in either case. It returns true at the first quote that completes a form and adds that
    /// quote's index to last[0], which is left unchanged on any failure. Text after the closing
    /// quote is not read, and running out of characters before a completing quote returns false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckCtiMacro(sbyte* macroStr, uint* last) {

        /**********************************************
         Ritorna True se la stringa contiene un codice
         corretto per una macro di un CTI
        ***********************************************/

        if (macroStr == null)
            return false;

        int state = 0;
        uint index = 0;
        int c;
        uint len = strlen(macroStr);

        while (index < len) {
            c = toupper(macroStr[index]);

            switch (state) {
            case 0:
                if (c != '\'')
                    return false;
                state = 1;
                break;
            // State 1 splits the forms: a second quote starts the numeric form (state 2), and C, S
            // or R starts the named form (state 11).
            case 1:
                if (c == '\'')
                    state = 2;
                else if (c == 'C' || c == 'S' || c == 'R')
                    state = 11;
                else
                    return false;
                break;
            case 2:
                if (!IsDigit(c))
                    return false;
                state = 3;
                break;
            // States 3 to 5 count digits after the first, and a fourth digit reaches state 6,
            // which then needs "CD" or "CG". A '.' jumps to state 6 earlier and a quote goes to
            // state 9. Example: "''12''" passes states 1, 2, 3, 4 and 9 and is accepted at index
            // 5; "''1.CD''" is accepted at index 7.
            case 3:
            case 4:
            case 5:
                if (IsDigit(c))
                    state = state + 1;
                else if (c == '.')
                    state = 6;
                else if (c == '\'')
                    state = 9;
                else
                    return false;
                break;
            case 6:
                if (c != 'C')
                    return false;
                state = state + 1;
                break;
            case 7:
                if (c != 'D' && c != 'G')
                    return false;
                state = state + 1;
                break;
            case 8:
                if (c != '\'')
                    return false;
                state = state + 1;
                break;
            // State 9 closes the numeric form: a quote accepts, and a '.' adds a suffix handled
            // from state 21.
            case 9:
                if (c == '.')
                    state = 21;
                else if (c == '\'') {
                    last[0] = last[0] + index;
                    return true;
                } else
                    return false;
                break;
            case 10:
                break;
            // Named forms are C, S or R, then G or D, then I, as in "'CGI'"; index - 1 here is the
            // letter that led into state 11.
            case 11:
                if (c != 'G' && c != 'D')
                    return false;
                // RDI is refused in either letter case.
                if (c == 'D' && toupper(macroStr[index - 1]) == 'R')
                    return false;
                state = state + 1;
                break;
            case 12:
                if (c != 'I')
                    return false;
                state = state + 1;
                break;
            // Example: "'CDI'" moves through states 1, 11, 12 and 13 and is accepted at index 4,
            // so last[0] grows by 4.
            case 13:
                if (c == '.')
                    state = 21;
                else if (c == '\'') {
                    last[0] = last[0] + index;
                    return true;
                } else
                    return false;
                break;
            case 14:
                break;
            case 15:
                break;
            case 16:
                break;
            case 17:
                break;
            case 18:
                break;
            case 19:
                break;
            case 20:
                break;
            // The suffix is '.', one of S, R or L, and one or two digits before the closing quote.
            // "'SGI.L5'" is accepted at index 7 and "'SGI.L56'" at index 8, while a third digit
            // fails in state 24.
            case 21:
                if (c != 'S' && c != 'R' && c != 'L')
                    return false;
                state = state + 1;
                break;
            case 22:
                if (!IsDigit(c))
                    return false;
                state = state + 1;
                break;
            case 23:
                if (IsDigit(c))
                    state = state + 1;
                else if (c == '\'') {
                    last[0] = last[0] + index;
                    return true;
                } else
                    return false;
                break;
            case 24:
                if (c == '\'') {
                    last[0] = last[0] + index;
                    return true;
                }
                return false;
            }
            index += 1;
        }
        return false;
    }

    /// <summary>
    /// Shared by the Cdo, Cgo, Sdo and Sgo checks. With boSubAddress, each non-macro character must
    /// pass IsAlphaNumExt_NoSpace and not be '#' or '?'; without it, each must be a digit.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ChkCtiRoutingOutput(sbyte* tmp, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boExtendedWildcards, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool boSubAddress) {
        uint len = strlen(tmp);
        // A lone '#' or '*', or else digits (sub-address characters for the sub-address), and
        // with extended wildcards also macros: a '\'' starts one, and the scan goes on after the
        // closing quote that CheckCtiMacro finds.
        if (len == 0)
            return false;
        if ((len == 1) && ((tmp[0] == '#') || (tmp[0] == '*')))
            return true;
        // Without boExtendedWildcards a quote gets no special handling and is judged by the
        // character test like any other byte.
        for (uint I = 0; I < len; I += 1) {
            sbyte c = tmp[I];
            if (boExtendedWildcards && (c == '\'')) {
                // last starts at the macro's offset, and CheckCtiMacro counts from tmp + I, so on
                // return last is the index of the closing quote within the whole string.
                uint last = I;
                if (!CheckCtiMacro(tmp + I, &last))
                    return false;
                // The loop step then moves past the closing quote. Example: "12'CDI'3" meets the
                // quote at 2, gets last 2 + 4 = 6, and resumes scanning at the '3'.
                I = last;
            } else if (boSubAddress ? (!IsAlphaNumExt_NoSpace(c) || c == '#' || c == '?') : !IsDigit(c))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Digit-only output check with optional macros; Check_CTI_ROUTING_Cgo returns the same result.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Cdo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Check_CTI_ROUTING_CdoRet;
        Check_CTI_ROUTING_CdoRet = ChkCtiRoutingOutput(str, Ext, false);
        return Check_CTI_ROUTING_CdoRet;
    }

    /// <summary>
    /// The string is uppercased in place only after it passes, so a refused string is left as
    /// given, and lower-case macro letters accepted by CheckCtiMacro come out in upper case.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Uppercase_CTI_ROUTING_Cdo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Uppercase_CTI_ROUTING_CdoRet;
        Uppercase_CTI_ROUTING_CdoRet = Check_CTI_ROUTING_Cdo(str, Ext);
        if (Uppercase_CTI_ROUTING_CdoRet)
            strupr(str);
        return Uppercase_CTI_ROUTING_CdoRet;
    }

    /// <summary>
    /// Sub-address variant of the output check; Check_CTI_ROUTING_Sgo returns the same result.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Sdo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Check_CTI_ROUTING_SdoRet;
        Check_CTI_ROUTING_SdoRet = ChkCtiRoutingOutput(str, Ext, true);
        return Check_CTI_ROUTING_SdoRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Cgo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Check_CTI_ROUTING_CgoRet;
        Check_CTI_ROUTING_CgoRet = Check_CTI_ROUTING_Cdo(str, Ext);
        return Check_CTI_ROUTING_CgoRet;
    }

    /// <summary>
    /// Same as Uppercase_CTI_ROUTING_Cdo, including the in-place uppercasing on success.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Uppercase_CTI_ROUTING_Cgo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Uppercase_CTI_ROUTING_CgoRet;
        Uppercase_CTI_ROUTING_CgoRet = Uppercase_CTI_ROUTING_Cdo(str, Ext);

        return Uppercase_CTI_ROUTING_CgoRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_CTI_ROUTING_Sgo(sbyte* str, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool Ext) {
        bool Check_CTI_ROUTING_SgoRet;
        Check_CTI_ROUTING_SgoRet = Check_CTI_ROUTING_Sdo(str, Ext);

        return Check_CTI_ROUTING_SgoRet;
    }

    /// <summary>
    /// Accepts 1 to 255 digits or a lone '#'. len is a byte count, and the text is read only up to
    /// it, with no terminator needed. "#" passes, while "#1" and "1#" fail. Check_SSH_Cdo returns
    /// the same result.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_TELNET_Cdo(byte* str, byte len) {
        bool Check_TELNET_CdoRet;

        if (len == 0)
            Check_TELNET_CdoRet = false;
        else {
            for (int I = 0; I < len; I += 1) {
                if (!IsDigit(str[I])) {
                    if (str[I] == '#') {
                        if (I != 0 || len > 1)
                            return false;
                    } else {
                        return false;
                    }
                }
            }
            Check_TELNET_CdoRet = true;
        }

        return Check_TELNET_CdoRet;
    }

    /// <summary>
    /// Characters must pass IsAlphaNumExt_NoSpace and may not be '?' or '*', and '#' passes only as
    /// the whole string. A len of zero fails, and Check_SSH_Udo returns the same result.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_TELNET_Udo(byte* str, byte len) {
        bool Check_TELNET_UdoRet;

        if (len == 0)
            Check_TELNET_UdoRet = false;
        else {
            for (int I = 0; I < len; I += 1) {
                if (!IsAlphaNumExt_NoSpace(str[I]))
                    return false;
                if (str[I] == '?' || str[I] == '*')
                    return false;
                if (str[I] == '#') {
                    if (I != 0 || len > 1)
                        return false;
                }
            }
            Check_TELNET_UdoRet = true;
        }

        return Check_TELNET_UdoRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_SSH_Cdo(byte* str, byte len) {
        bool Check_SSH_CdoRet;
        Check_SSH_CdoRet = Check_TELNET_Cdo(str, len);


        return Check_SSH_CdoRet;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool Check_SSH_Udo(byte* str, byte len) {
        bool Check_SSH_UdoRet;
        Check_SSH_UdoRet = Check_TELNET_Udo(str, len);

        return Check_SSH_UdoRet;
    }

    // -------------------------------

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckIsdnAddress(sbyte* Address) {
        // Address must be writable up to index 20. That byte is zeroed before anything else, which
        // cuts longer text to 20 characters before the digit test.
        bool CheckIsdnAddressRet;                       // almeno una cifra
        Address[20] = (sbyte)0;
        if (!IsDigit(Address))
            CheckIsdnAddressRet = false;
        else {
            // estenzione a piu' di 20 cifre i non significativi
            // mettono la NULL
            uint len = strlen(Address);
            // On success every byte from the terminator through index 20 is zero: "12345" leaves
            // indexes 5 to 20 cleared. A refused address keeps only the truncation.
            for (uint I = len; I <= 20; I += 1)
                Address[I] = (sbyte)0;
            CheckIsdnAddressRet = true;
        }

        return CheckIsdnAddressRet;
    }

    /// <summary>
    /// Checks the characters without changing the buffer. Anything IsAlphaNumExt_NoSpace refuses
    /// fails, as do '#', '?' and a space, and a null pointer returns false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckIsdnSubAddressCharSet(sbyte* Address) {
        bool CheckIsdnSubAddressCharSetRet;

        if (Address != null) {
            sbyte C;
            for (uint i = 0; i < strlen(Address); i += 1) {
                C = Address[i];
                if (!IsAlphaNumExt_NoSpace(C) || C == '#' || C == '?' || C == ' ')
                    return false;
            }
            CheckIsdnSubAddressCharSetRet = true;
        } else
            CheckIsdnSubAddressCharSetRet = false;

        return CheckIsdnSubAddressCharSetRet;
    }

    /// <summary>
    /// Applies the same character rules as CheckIsdnSubAddressCharSet but also rewrites the buffer.
    /// Index 20 is zeroed before the scan, so even a refused string is cut to 20 characters. An
    /// accepted one has its tail through index 20 zero-filled and is uppercased with strupr.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckIsdnSubAddress(sbyte* Address) {
        bool CheckIsdnSubAddressRet;
        // almeno una cifra
        Address[20] = (sbyte)0;
        uint indice = 0;
        for (; Address[indice] != (sbyte)0; indice += 1) {
            if (!IsAlphaNumExt_NoSpace(Address[indice]) || Address[indice] == '#' || Address[indice] == '?' || Address[indice] == ' ')
                return false;
        }
        // The scan leaves indice on the terminator, so zero-filling starts exactly there.
        for (; indice <= 20; indice += 1)
            Address[indice] = (sbyte)0;
        // estenzione a piu' di 20 cifre i non significativi
        // mettono la NULL
        strupr(Address);
        CheckIsdnSubAddressRet = true;
        return CheckIsdnSubAddressRet;
    }

    /// <summary>
    /// Counts 1 bits from bit 31 downwards and stops at the first 0, so only the leading run
    /// counts: 0xFFFFFF00 gives 24, 0xFF00FF00 gives 8, 0 gives 0 and 0xFFFFFFFF gives 32.
    /// </summary>
    internal static byte Ret_NumBitFromNetmask(uint netmask) {
        byte Ret_NumBitFromNetmaskRet;
        byte numbit = 0;
        for (int iter = 31; iter >= 0; iter--) {
            if (((netmask >> iter & 0x00000001) != 0))      // solo se bit significativo vale 1
                numbit++;                   // conta bit a uno, poi *dopo* aver letto il bit relativo
            else
                break;
        }
        Ret_NumBitFromNetmaskRet = numbit;

        return Ret_NumBitFromNetmaskRet;
    }

    /// <summary>
    /// Builds a mask whose numBit highest bits are 1: 0 gives 0, and any value of 32 or more gives
    /// all ones. For contiguous masks it is the inverse of Ret_NumBitFromNetmask.
    /// </summary>
    internal static uint Ret_NetmaskFromNumBit(byte numBit) {
        uint Ret_NetmaskFromNumBitRet;

        if (numBit == 0)
            Ret_NetmaskFromNumBitRet = 0x00000000;
        else if (numBit >= 32)
            Ret_NetmaskFromNumBitRet = 0xffffffff;
        else {
            // faccio l'or ad or con i suoi shiftati; il significativo
            // resta a 1 mentre gli altri bit in numero necessario arrivano a 1
            uint ret = 2147483648;          // primo bit significativo a 1: 2^31 = 2147483648
            // ret is always a run of leading ones, so each OR with ret >> 1 adds exactly one bit:
            // numBit 3 gives 0x80000000, then 0xC0000000, then 0xE0000000.
            for (int iter = 1; iter < numBit; iter++)
                ret = ret | (ret >> 1);
            Ret_NetmaskFromNumBitRet = ret;
        }

        return Ret_NetmaskFromNumBitRet;
    }

    /// <summary>
    /// Reads a DLCI from an address field of two to four bytes, which ends at the first byte with
    /// bit 0 set. lung is that byte's index, and 1, 2 and 3 select the two-, three- and four-byte
    /// layouts. An end bit in byte 0, or none within the search, returns false with *dlci
    /// untouched.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool GetDLCI(byte* buffer, uint length, uint* dlci) {
        bool GetDLCIRet;
        uint tmp;

        bool eaFlag = false;
        uint lung;

        // The search stops at four bytes or at length, whichever comes first, and every byte read
        // afterwards has an index no greater than lung.
        for (lung = 0; lung < 4 && lung < length; lung += 1) {
            if ((buffer[lung] & 0x01) != 0) {
                eaFlag = true;
                break;
            }
        }

        if (!eaFlag)
            GetDLCIRet = false;
        else {
            switch (lung) {
            // Two bytes: the top six bits of byte 0 and the top four of byte 1 give a 10-bit
            // value. Example: 0x18, 0x41 give (0x18 << 2) | (0x40 >> 4) = 0x60 | 0x04 = 100.
            case 1:
                tmp = (uint)((buffer[0] & 0xFC) << 2);
                tmp |= ((buffer[1] & 0xF0u) >> 4);
                dlci[0] = tmp;
                break;
            // Three bytes: 6 + 4 + 6 bits from bytes 0, 1 and 2 give a 16-bit value, with byte 0
            // at bits 15 to 10, byte 1 at 9 to 6 and byte 2 at 5 to 0.
            case 2:
                tmp = (uint)((buffer[0] & 0xFC) << 8);
                tmp |= ((buffer[1] & 0xF0u) << 2);
                tmp |= ((buffer[2] & 0xFCu) >> 2);
                dlci[0] = tmp;
                break;
            // Four bytes: 6 + 4 + 7 + 6 bits give a 23-bit value. Byte 0 lands at bits 22 to 17,
            // byte 1 at 16 to 13, the top seven bits of byte 2 at 12 to 6 and the top six of byte
            // 3 at 5 to 0.
            case 3:
                tmp = (uint)((buffer[0] & 0xFC) << 15);
                tmp |= ((buffer[1] & 0xF0u) << 9);
                tmp |= ((buffer[2] & 0xFEu) << 5);
                tmp |= ((buffer[3] & 0xFCu) >> 2);
                dlci[0] = tmp;
                break;
            default:
                return false;
            }
            GetDLCIRet = true;
        }
        return GetDLCIRet;
    }
} // Module1
