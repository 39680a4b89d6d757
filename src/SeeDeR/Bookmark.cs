using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SeeDeR
{
    /// <summary>
    /// One saved station; ToString supplies the text the bookmark list shows.
    /// </summary>
    public class Bookmark
    {
        public string name;
        public uint tuningFrequency;
        public uint centerFrequency;
        public EnumDecodeMode decodeMode;
        public uint ax25BitRate;
        public string ax25Modulation;

        public override string ToString()
        {
            return name;
        }
    }

    // Keeps the bookmarks in the list; choosing one retunes through the TuningInterface. The Bookmarks
    // setting holds them as name,center,tuning,mode,baud,modulation records separated by ';', the name escaped.
    public class BookmarkManager
    {
        TuningInterface m_tuning;
        ComboBox m_list;

        public BookmarkManager(TuningInterface tuning, ComboBox list, string bookmarks)
        {
            m_tuning = tuning;
            m_list = list;
            // Each record must have all six fields; a short or non-numeric record throws out of
            // the constructor, and no later bookmark is loaded.
            foreach (string record in bookmarks.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = record.Split(',');
                Bookmark bookmark = new Bookmark();
                // The name is unescaped because getBookmarkString escapes it, so a ',' or ';' in a
                // name cannot split the record.
                bookmark.name = Uri.UnescapeDataString(fields[0]);
                bookmark.centerFrequency = uint.Parse(fields[1]);
                bookmark.tuningFrequency = uint.Parse(fields[2]);
                bookmark.decodeMode = (EnumDecodeMode)int.Parse(fields[3]);
                bookmark.ax25BitRate = uint.Parse(fields[4]);
                bookmark.ax25Modulation = fields[5];
                m_list.Items.Add(bookmark);
            }
            // Attached only after the list is filled, so loading the saved bookmarks retunes
            // nothing.
            m_list.SelectedIndexChanged += list_SelectedIndexChanged;
        }

        public void AddBookmark(Bookmark bookmark)
        {
            m_list.Items.Add(bookmark);
        }

        public void RemoveCurrentBookmark()
        {
            if (m_list.SelectedIndex >= 0)
                m_list.Items.RemoveAt(m_list.SelectedIndex);
        }

        /// <summary>
        /// Builds the inverse of what the constructor parses. Example:
        /// "Air,120000000,118000000,2,1200,2FSK" with the name escaped.
        /// </summary>
        public string getBookmarkString()
        {
            List<string> records = new List<string>();
            foreach (Bookmark b in m_list.Items)
            {
                records.Add(string.Join(",", Uri.EscapeDataString(b.name), b.centerFrequency, b.tuningFrequency,
                    (int)b.decodeMode, b.ax25BitRate, b.ax25Modulation));
            }
            return string.Join(";", records);
        }

        void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is chosen, for example after the selected entry is
            // removed.
            Bookmark bookmark = m_list.SelectedItem as Bookmark;
            if (bookmark == null)
                return;
            // The manager passes itself as the source, so the form moves its controls and their
            // change handlers apply each value.
            m_tuning.setCenterFrequency(this, bookmark.centerFrequency);
            m_tuning.setTuningFrequency(this, bookmark.tuningFrequency);
            m_tuning.setDecodeMode(this, bookmark.decodeMode);
            m_tuning.setAX25BitRate(this, bookmark.ax25BitRate);
            m_tuning.setAX25Modulation(this, bookmark.ax25Modulation);
        }
    }

    // Names a new bookmark: OK adds it to the manager, Cancel drops it.
    public class BookmarkForm : Form
    {
        BookmarkManager m_bookmarkManager;
        Bookmark m_bookmark;
        TextBox textBoxName = new TextBox();

        public BookmarkForm(BookmarkManager bookmarkManager, Bookmark bookmark)
        {
            m_bookmarkManager = bookmarkManager;
            m_bookmark = bookmark;
            Text = "Add Bookmark";
            ClientSize = new Size(300, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Label label = new Label();
            label.Text = "Name:";
            label.Location = new Point(10, 13);
            label.AutoSize = true;
            textBoxName.Location = new Point(60, 10);
            textBoxName.Width = 230;
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.Location = new Point(134, 40);
            buttonOK.Click += buttonOK_Click;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(215, 40);
            buttonCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { label, textBoxName, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            // An empty name is accepted; it is saved as an empty first field.
            m_bookmark.name = textBoxName.Text;
            m_bookmarkManager.AddBookmark(m_bookmark);
            Close();
        }
    }
}
