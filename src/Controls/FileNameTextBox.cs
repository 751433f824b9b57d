/*
 * Removes characters that are not allowed in a file name, an extension or a path each time the
 * text changes, depending on TextInputMode. The result is written back, and the caret and
 * selection are put back where they were.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DorteRa.Controls
{
    public class FileNameTextBox : FormTextBox
    {
        [DefaultValue(InputMode.FileName)]
        public InputMode TextInputMode {
            get;
            set;
        }

        public FileNameTextBox()
        {
            TextChanged += new EventHandler(FileNameTextBox_TextChanged);
        }

        /// <summary>
        /// Writing the stripped text back raises TextChanged again. That second pass finds nothing
        /// to remove, so the assignment below is skipped and no loop forms.
        /// </summary>
        void FileNameTextBox_TextChanged(object sender, EventArgs e)
        {
            string text = this.Text;
            if(this.TextInputMode ==  InputMode.FileName ||
                this.TextInputMode == InputMode.Extension)
            {
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    text = text.Replace(invalidChar.ToString(), "");
                }
                if (this.TextInputMode == InputMode.Extension)
                {
                    // Extension mode also drops every dot, so typing ".txt" leaves "txt".
                    text = text.Replace(".", "");
                }
            }
            else
            {
                foreach (char invalidChar in Path.GetInvalidPathChars())
                {
                    text = text.Replace(invalidChar.ToString(), "");
                }
            }

            if (this.Text != text)
            {
                int selectionStart = this.SelectionStart;
                int selectionLength = this.SelectionLength;
                this.Text = text;
                this.SelectionStart = selectionStart;
                this.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// FileName is the enum's zero value, so an unset TextInputMode already equals the
        /// DefaultValue given above.
        /// </summary>
        public enum InputMode
        {
            FileName,
            Extension,
            Path,
        }
    }
}
