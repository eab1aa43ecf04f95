/*
 * Shows the block headers of a package file in a list, reading the file through native C
 * functions. The File menu's Open item takes a path from a file dialog and passes it to
 * LoadPackageFile, which returns null on success or an error message that the menu handler shows
 * in a message box. LoadPackageFile reads one file header and then walks block headers from just
 * after it. Each block header's next position comes from its own block length, and each block
 * header becomes one row.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace pkglistw
{
    /// <summary>
    /// The program's window: lists the blocks of a package file, one row a block header.
    /// </summary>
    public class ListForm : Form
    {
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenuItem;
        private ToolStripMenuItem openMenuItem;
        private ToolStripMenuItem exitMenuItem;
        /// <summary>
        /// LoadPackageFile fills this: it clears the list first, then adds one item per block
        /// header, with six subitems in the same order as the columns.
        /// </summary>
        internal ListView listView;
        private ColumnHeader nameColumn;
        private ColumnHeader typeColumn;
        private ColumnHeader dateTimeColumn;
        private ColumnHeader dataLengthColumn;
        private ColumnHeader blockLengthColumn;
        private ColumnHeader crcColumn;
        /// <summary>
        /// Holds the opened path and, once a whole file header has been read, the header's magic,
        /// file length, data length and CRC.
        /// </summary>
        internal Label fileLabel;
        private OpenFileDialog openFileDialog;

        public ListForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list is added before the label and the menu because WinForms docks the last-added
        /// control first. The menu gets the top, the label the bottom strip, and the Fill list
        /// whatever space is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.fileMenuItem = new ToolStripMenuItem();
            this.openMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.listView = new ListView();
            this.nameColumn = new ColumnHeader();
            this.typeColumn = new ColumnHeader();
            this.dateTimeColumn = new ColumnHeader();
            this.dataLengthColumn = new ColumnHeader();
            this.blockLengthColumn = new ColumnHeader();
            this.crcColumn = new ColumnHeader();
            this.fileLabel = new Label();
            this.openFileDialog = new OpenFileDialog();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip
            //
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.fileMenuItem });
            this.menuStrip.Name = "menuStrip";
            //
            // fileMenuItem
            //
            this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.openMenuItem, this.exitMenuItem });
            this.fileMenuItem.Name = "fileMenuItem";
            this.fileMenuItem.Text = "&File";
            //
            // openMenuItem
            //
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.Text = "&Open...";
            this.openMenuItem.Click += new EventHandler(this.openMenuItem_Click);
            //
            // exitMenuItem
            //
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new EventHandler(this.exitMenuItem_Click);
            //
            // listView
            //
            this.listView.Columns.AddRange(new ColumnHeader[] { this.nameColumn, this.typeColumn, this.dateTimeColumn, this.dataLengthColumn, this.blockLengthColumn, this.crcColumn });
            this.listView.Dock = DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.Name = "listView";
            this.listView.View = View.Details;
            this.nameColumn.Text = "Name";
            this.nameColumn.Width = 160;
            this.typeColumn.Text = "Type";
            this.typeColumn.Width = 50;
            this.dateTimeColumn.Text = "Date/Time";
            this.dateTimeColumn.Width = 140;
            this.dataLengthColumn.Text = "Data length";
            this.dataLengthColumn.Width = 90;
            this.blockLengthColumn.Text = "Block length";
            this.blockLengthColumn.Width = 90;
            this.crcColumn.Text = "CRC";
            this.crcColumn.Width = 60;
            //
            // fileLabel
            //
            this.fileLabel.AutoEllipsis = true;
            this.fileLabel.Dock = DockStyle.Bottom;
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Height = 24;
            this.fileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // openFileDialog
            //
            this.openFileDialog.Title = "Open package file";
            //
            // ListForm
            //
            this.ClientSize = new System.Drawing.Size(640, 360);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "ListForm";
            this.Text = "pkglistw";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The file is loaded only when the dialog returns OK; a null result from LoadPackageFile
        /// means success, so nothing is shown.
        /// </summary>
        private void openMenuItem_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                string error = LoadPackageFile(this.openFileDialog.FileName);
                if (error != null)
                {
                    MessageBox.Show(this, error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lists the file header on the file line and one row a block header. Returns null, or
        /// the message for a file that cannot be opened or is shorter than a file header.
        /// </summary>
        internal unsafe string LoadPackageFile(string path)
        {
            // The list is cleared and the label set to the path before opening, so a failed open
            // leaves an empty list that names the path.
            this.listView.Items.Clear();
            this.fileLabel.Text = path;
            // fopen takes NUL-terminated byte strings, so the path is encoded as UTF-8 with a
            // trailing "\0".
            byte[] pathBytes = Encoding.UTF8.GetBytes(path + "\0");
            byte[] modeBytes = Encoding.ASCII.GetBytes("rb\0");
            _iobuf* fp;
            fixed (byte* pPath = pathBytes, pMode = modeBytes)
            {
                fp = Module1.fopen((sbyte*)pPath, (sbyte*)pMode);
            }
            if (fp == null)
            {
                return "Cannot open " + path;
            }
            // The finally block closes the stream on every return after a successful fopen,
            // including the short-file return.
            try
            {
                uint fileLength = Module1.GetStreamFileLength(fp);
                CFileHeader_PackageFile header;
                Module1.ClearFileHeader(&header);
                // The length test comes first, so fread is not called on a file shorter than the
                // file header; it also fails when fread does not return one whole item.
                if (fileLength < sizeof(CFileHeader_PackageFile) || Module1.fread(&header, (uint)sizeof(CFileHeader_PackageFile), 1u, fp) != 1u)
                {
                    return path + " is not a package file: it is shorter than a file header";
                }
                // Each buffer is sized for its text plus a terminator: magic gets 7 bytes with
                // byte 6 forced to 0, and text gets 32 bytes while the stream is given 31.
                sbyte* magic = stackalloc sbyte[7];
                sbyte* name = stackalloc sbyte[82];
                sbyte* text = stackalloc sbyte[32];
                Module1.GetFileHeaderMagic(&header, magic, 7u);
                magic[6] = 0;
                this.fileLabel.Text = string.Format("{0}   magic {1}, file length {2}, data length {3}, CRC {4:X4}", path, new string(magic), Module1.GetFileHeaderFileLength(&header), Module1.GetFileHeaderDataLength(&header), Module1.GetFileHeaderCrc(&header));
                long offset = sizeof(CFileHeader_PackageFile);
                // A block is read only while a whole block header fits before the end of the file;
                // for example, with a file length of 74 + 102 = 176, the header at offset 74 is
                // read and the next one is not.
                while (offset + sizeof(CFileHeader_PackageBlock) <= fileLength)
                {
                    CFileHeader_PackageBlock block;
                    Module1.ClearBlockHeader(&block);
                    // Origin 0 is SEEK_SET, so offset counts from the start of the file.
                    Module1.fseek(fp, (int)offset, 0);
                    Module1.fread(&block, (uint)sizeof(CFileHeader_PackageBlock), 1u, fp);
                    Module1.GetBlockHeaderName(&block, name, 82u);
                    sBLOCKDATETIME dateTime;
                    Module1.GetBlockHeaderDateTime(&block, &dateTime);
                    COutStream stream;
                    Module1.InitStream(&stream, text, 31u);
                    Module1.DispDateAndTimeEU(&stream, dateTime.day, dateTime.month, dateTime.year, null, dateTime.hour, dateTime.minute, dateTime.second);
                    // The stream writes no terminator, so one is placed at its current position
                    // before the buffer is made into a string.
                    text[Module1.GetCurrentPosition(&stream)] = 0;
                    this.listView.Items.Add(new ListViewItem(new string[] {
                        new string(name),
                        Module1.GetBlockHeaderType(&block).ToString(),
                        new string(text),
                        Module1.GetBlockHeaderDataLength(&block).ToString(),
                        Module1.GetBlockHeaderBlockLength(&block).ToString(),
                        Module1.GetBlockHeaderCrc(&block).ToString("X4") }));
                    // A block length of 0 would leave offset unchanged and read the same header
                    // forever; the row for it is still added before the loop stops.
                    if (Module1.GetBlockHeaderBlockLength(&block) == 0u)
                    {
                        break;
                    }
                    // The next header starts block length bytes after this one: a block of length
                    // 500 at offset 74 puts the next header at 574.
                    offset += Module1.GetBlockHeaderBlockLength(&block);
                }
            }
            finally
            {
                Module1.fclose(fp);
            }
            // Null also covers a file that holds only a file header and so lists no rows.
            return null;
        }
    }
}
