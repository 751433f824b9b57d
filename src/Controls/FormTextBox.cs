/*
 * Adds form-entry behaviour to a text box. ConvertText trims text set through Text or left on
 * validation and, when the box is single-line, removes CRLF pairs from it. The whole text is
 * selected on focus or double-click, and Enter in a multiline box inserts a line break.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorteRa.Controls
{
    public class FormTextBox : TextBox
    {
        [DefaultValue(true)]
        public bool Trim
        {
            get;
            set;
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = ConvertText(value); }
        }

        public FormTextBox()
        {
            this.Trim = true;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // Assigns base.Text, so typed text gets the same conversion before validation handlers
            // read it.
            base.Text = this.ConvertText(this.Text);
            base.OnValidating(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            // Posted with BeginInvoke so SelectAll runs after the current focus or click message
            // has been processed.
            this.BeginInvoke(new MethodInvoker(this.SelectAll));
            base.OnEnter(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(this.SelectAll));
            base.OnMouseDoubleClick(e);
        }
        const int WM_KEYDOWN = 0x100;
        public override bool PreProcessMessage(ref Message msg)
        {
            if (this.Multiline)
            {
                switch (msg.Msg)
                {
                    case WM_KEYDOWN:
                        if (msg.WParam.ToInt32() == (int)Keys.Enter)
                        {
                            // Inserts the break at the caret and returns true, so the key counts
                            // as handled and is not passed on as a dialog key.
                            this.Paste("\r\n");
                            return true;
                        }
                        break;
                }
            }
            return base.PreProcessMessage(ref msg);
        }
        protected string ConvertText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Null or empty text is returned as it is. With Trim on and a single-line box, "
                // a\r\nb " becomes "ab", while a lone \n is kept.
                if (this.Trim || !this.Multiline)
                {
                    string res = text;
                    if (this.Trim)
                    {
                        res = res.Trim();
                    }
                    if (!this.Multiline)
                    {
                        res = res.Replace("\r\n", "");
                    }
                    return res;
                }
            }
            return text;
        }
    }
}
