/*
 * Tests for reading package files in Module1 and pkglistw.ListForm. The helpers build a 74-byte
 * file header and 102-byte block headers through Module1's setters, with raw bytes at fixed
 * offsets where the test uses no setter. The test joins them into a temp file and loads it with
 * LoadPackageFile, then reads back the list-view rows and the file label. Other tests check the
 * header getters against those byte offsets, the file-info predicates, AppendPadding on a C stdio
 * stream, and LocalTime64. The class is in the WinForms collection, so it never runs at the same
 * time as StartTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// Serialized with StartTests: WinForms on two threads corrupts the heap under Mono.
[Collection("WinForms")]
public unsafe class PackageTests
{
    /// <summary>
    /// Copies n bytes of native memory into an array, so header structs can be compared and joined
    /// like file bytes.
    /// </summary>
    static byte[] Bytes(void* p, int n)
    {
        byte[] b = new byte[n];
        Marshal.Copy((IntPtr)p, b, 0, n);
        return b;
    }

    static byte[] FileHeader(uint fileLen, uint dataLen, ushort crc)
    {
        CFileHeader_PackageFile h;
        Module1.ClearFileHeader(&h);
        // The magic goes at offset 3; only its 6 characters are copied, not Z's terminator.
        Marshal.Copy(Native.Z("PKGLST"), 0, (IntPtr)((byte*)&h + 3), 6);
        Module1.SetFileHeaderFileLength(&h, fileLen);
        Module1.SetFileHeaderDataLength(&h, dataLen);
        Module1.SetFileHeaderCrc(&h, crc);
        // 74 bytes is the file-header size these tests write; the lengths sit at 62 and 66 and the
        // CRC at 70, as HeadersReadBackTheirFields shows.
        return Bytes(&h, 74);
    }

    static byte[] Block(string name, ushort type, uint blockLen, uint dataLen, ushort crc)
    {
        CFileHeader_PackageBlock b;
        byte* p = (byte*)&b;
        Module1.ClearBlockHeader(&b);
        Module1.SetBlockHeaderBlockLength(&b, blockLen);
        *(ushort*)(p + 4) = type;
        fixed (byte* n = Native.Z(name))
        {
            // The name starts at offset 6.
            Module1.SetBlockHeaderName(&b, (sbyte*)n, (uint)name.Length);
        }
        // 29/02/2024 13:05:09: year 0x07E8, month, day, hour, minute, second
        Marshal.Copy(new byte[] { 0xE8, 0x07, 2, 29, 13, 5, 9 }, 0, (IntPtr)(p + 87), 7);
        // Data length goes at 94 and CRC at 98, in the 102 bytes copied out below.
        Module1.SetBlockHeaderDataLength(&b, dataLen);
        Module1.SetBlockHeaderCrc(&b, crc);
        return Bytes(&b, 102);
    }

    /// <summary>
    /// Writes the bytes to path and loads them, then returns each row's sub-item texts. error gets
    /// LoadPackageFile's result, which these tests expect to be null on success.
    /// </summary>
    static string[][] Load(pkglistw.ListForm form, string path, byte[] file, out string error)
    {
        File.WriteAllBytes(path, file);
        error = form.LoadPackageFile(path);
        return form.listView.Items.Cast<ListViewItem>()
            .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
    }

    // A header line, a row a block, each block-length bytes on; a short file is refused.
    [Fact]
    public void ListsThePackageFile()
    {
        string path = Path.GetTempFileName();
        using (var form = new pkglistw.ListForm())
        {
            // 74 + block 1 (102 + 16 data = 118) + block 2 (length 0: the last)
            byte[] file = FileHeader(4660, 1016, 0xBEEF).Concat(Block("kernel", 3, 118, 16, 0x1A2B))
                .Concat(new byte[16]).Concat(Block("rootfs", 7, 0, 0, 0x00C4)).ToArray();
            string error;
            var rows = Load(form, path, file, out error);
            Assert.Null(error);
            // Columns in order: name, type, date as dd/mm/yyyy hh:mm:ss, data length, block
            // length, and CRC as 4 uppercase hex digits.
            Assert.Equal(new[]
            {
                new[] { "kernel", "3", "29/02/2024 13:05:09", "16", "118", "1A2B" },
                new[] { "rootfs", "7", "29/02/2024 13:05:09", "0", "0", "00C4" }
            }, rows);
            string label = form.fileLabel.Text;
            Assert.StartsWith(path, label);
            // Past the path, the label holds the magic, the file length, the data length and the
            // CRC in hex.
            Assert.All(new[] { "PKGLST", "4660", "1016", "BEEF" }, p => Assert.Contains(p, label.Substring(path.Length)));
            // 10 bytes is less than the 74-byte header, so no rows are listed and an error is
            // returned.
            Assert.Empty(Load(form, path, new byte[10], out error));
            Assert.NotNull(error);
        }
        File.Delete(path);
    }

    // The list stops at block length 0 and at a partial block header; a missing file is refused.
    [Fact]
    public void ListStopsAtZeroLengthPartialHeaderOrMissingFile()
    {
        string path = Path.GetTempFileName();
        using (var form = new pkglistw.ListForm())
        {
            string error;
            byte[] head = FileHeader(0, 0, 0);
            // Block "a" has length 0, so "b" after it is never listed.
            Assert.Equal("a", Load(form, path, head.Concat(Block("a", 1, 0, 0, 0)).Concat(Block("b", 2, 102, 0, 0)).ToArray(), out error).Single()[0]);
            // 101 bytes left where block "a" points
            Assert.Equal("a", Load(form, path, head.Concat(Block("a", 1, 102, 0, 0)).Concat(new byte[101]).ToArray(), out error).Single()[0]);
            // A file that is only a header lists nothing and is not an error.
            Assert.Empty(Load(form, path, head, out error));
            Assert.Null(error);
            // The missing file gives an error and leaves the list empty; the rows of the last load
            // are gone.
            Assert.NotNull(form.LoadPackageFile(path + ".missing"));
            Assert.Empty(form.listView.Items);
        }
        File.Delete(path);
    }

    // Getters read what setters and raw bytes put at the offsets; a 0-length name buffer is kept.
    [Fact]
    public void HeadersReadBackTheirFields()
    {
        CFileHeader_PackageFile f;
        byte* fp = (byte*)&f;
        // Filling with 0xFF first shows that ClearFileHeader zeroes all 74 bytes.
        Module1.memset(fp, 0xFF, 74);
        Module1.ClearFileHeader(&f);
        Assert.Equal(new byte[74], Bytes(fp, 74));
        Module1.SetFileHeaderFileLength(&f, 0x01020304);
        Module1.SetFileHeaderDataLength(&f, 70000);
        Module1.SetFileHeaderCrc(&f, 0xCAFE);
        // The fields are little-endian: file length at 62, data length at 66, CRC at 70.
        Assert.Equal(new byte[] { 4, 3, 2, 1, 0x70, 0x11, 1, 0, 0xFE, 0xCA }, Bytes(fp + 62, 10)); // 70000 = 0x11170
        Assert.Equal(new uint[] { 0x01020304, 70000, 0xCAFE }, new[] { Module1.GetFileHeaderFileLength(&f), Module1.GetFileHeaderDataLength(&f), Module1.GetFileHeaderCrc(&f) });
        Marshal.Copy(Native.Z("MAGIC!"), 0, (IntPtr)(fp + 3), 6);
        sbyte* text = stackalloc sbyte[90];
        // A 7-byte buffer takes the 6 magic characters and a terminator, and 6 is returned.
        Assert.Equal(6u, Module1.GetFileHeaderMagic(&f, text, 7));
        Assert.Equal("MAGIC!", new string(text, 0, 6));

        byte[] block = Block("kernel", 0x0102, 300, 198, 0x1234);
        fixed (byte* bp = block)
        {
            var b = (CFileHeader_PackageBlock*)bp;
            // Block length 300 is stored little-endian at 0, and type 0x0102 as 2, 1 at 4.
            Assert.Equal(new byte[] { 44, 1, 0, 0, 2, 1 }, block.Take(6)); // 300 = 0x12C
            // "kernel" fills bytes 6 to 11; byte 12 after it is 0.
            Assert.Equal(0, block[12]);
            Assert.Equal(new byte[] { 198, 0, 0, 0, 0x34, 0x12 }, block.Skip(94).Take(6));
            Assert.Equal(new uint[] { 300, 198, 0x1234, 0x0102 }, new[] { Module1.GetBlockHeaderBlockLength(b), Module1.GetBlockHeaderDataLength(b), Module1.GetBlockHeaderCrc(b), Module1.GetBlockHeaderType(b) });
            sBLOCKDATETIME t;
            Module1.GetBlockHeaderDateTime(b, &t);
            // The date comes from the raw bytes Block wrote at 87, with the year taken as a 16-bit
            // value.
            Assert.Equal(new[] { 2024, 2, 29, 13, 5, 9 }, new int[] { t.year, t.month, t.day, t.hour, t.minute, t.second });
            Assert.Equal(6u, Module1.GetBlockHeaderName(b, text, 82));
            Assert.Equal("kernel", new string(text));
            text[0] = (sbyte)'q';
            // Size 0 returns 0 and leaves the buffer alone: the 'q' is still there.
            Assert.Equal(0u, Module1.GetBlockHeaderName(b, text, 0));
            Assert.Equal((sbyte)'q', text[0]);
        }
    }

    // Per its comment: StringLen - 1 characters, terminated; at most 81 read (the date follows at 87).
    [Fact]
    public void BlockHeaderNameIsTruncated()
    {
        fixed (byte* bp = Block("0123456789", 0, 0, 0, 0))
        {
            sbyte* text = stackalloc sbyte[100];
            // Size 10 gives 9 characters and a terminator, and 9 is returned.
            Assert.Equal(9u, Module1.GetBlockHeaderName((CFileHeader_PackageBlock*)bp, text, 10));
            Assert.Equal("012345678", new string(text));
            // All 81 name bytes become 'n', so the name has no terminator of its own.
            Module1.memset(bp + 6, 'n', 81);
            Assert.Equal(81u, Module1.GetBlockHeaderName((CFileHeader_PackageBlock*)bp, text, 100));
            Assert.Equal(new string('n', 81), new string(text));
        }
    }

    // Flagged: byte 4 == 1; extended: int at 0 is 5, 6 or 7.
    [Fact]
    public void FileInfoFlagAndExtendedType()
    {
        sPKGMAK_FILEINFO info;
        byte* p = (byte*)&info;
        // Every byte is set to 1 first, so the checks after ClearFileInfo show it cleared both the
        // byte at 4 and the int at 0.
        Module1.memset(p, 1, 532);
        Module1.ClearFileInfo(&info);
        Assert.False(Module1.IsFileInfoFlagged(&info) || Module1.IsFileInfoExtendedType(&info));
        for (int t = 0; t <= 8; t++)
        {
            *(int*)p = t;
            p[4] = (byte)t;
            Assert.Equal(t >= 5 && t <= 7, Module1.IsFileInfoExtendedType(&info));
            Assert.Equal(t == 1, Module1.IsFileInfoFlagged(&info));
        }
    }

    // 2500 zeros (1024 + 1024 + 452) go at the end whatever the position; a read-only file fails.
    [Fact]
    public void AppendPaddingWritesZerosAtTheEnd()
    {
        string path = Path.GetTempFileName();
        byte[] data = Enumerable.Repeat((byte)0x55, 100).ToArray();
        byte[] back = new byte[2700];
        fixed (byte* name = Native.Z(path), wb = Native.Z("wb+"), rb = Native.Z("rb"), d = data, r = back)
        {
            _iobuf* fp = Module1.fopen((sbyte*)name, (sbyte*)wb);
            Assert.Equal(1u, Module1.fwrite(d, 100, 1, fp));
            // The file position is moved back to 10 before padding; the length of 2600 below shows
            // the zeros still go after the 100 data bytes.
            Module1.fseek(fp, 10, 0);
            Assert.Equal(ePKGMNGR_RC.RC_OK, Module1.AppendPadding(fp, 2500));
            Module1.fseek(fp, 0, 0);
            Assert.Equal(2600u, Module1.GetStreamFileLength(fp));
            // Asking for 2700 bytes returns the 2600 there are.
            Assert.Equal(2600u, Module1.fread(r, 1, 2700, fp));
            Module1.fclose(fp);
            Assert.Equal(data.Concat(new byte[2500]), back.Take(2600));
            fp = Module1.fopen((sbyte*)name, (sbyte*)rb);
            // A stream opened "rb" cannot be written, so AppendPadding returns
            // RC_ERROR_CANT_WRITE.
            Assert.Equal(ePKGMNGR_RC.RC_ERROR_CANT_WRITE, Module1.AppendPadding(fp, 10));
            Module1.fclose(fp);
        }
        // The failed padding left the file at 2600 bytes.
        Assert.Equal(2600, new FileInfo(path).Length);
        File.Delete(path);
    }

    // struct tm: tm_hour at 8, tm_mday 12, tm_mon 16 (0-11), tm_year 20 (year - 1900).
    [Fact]
    public void LocalTime64GivesTheLocalCalendarTime()
    {
        long t = 1700000000;
        // The expected fields come from .NET converting the same instant to local time; Month - 1
        // and Year - 1900 put them in struct tm's encoding.
        var local = DateTimeOffset.FromUnixTimeSeconds(t).ToLocalTime().DateTime;
        int* tm = (int*)Module1.LocalTime64(&t);
        Assert.Equal(new[] { local.Hour, local.Day, local.Month - 1, local.Year - 1900 }, new[] { tm[2], tm[3], tm[4], tm[5] });
    }
}
