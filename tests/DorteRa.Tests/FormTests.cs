/*
 * Checks the input filtering of the shared text boxes, and that each reader's station dialog opens
 * on the id passed in and hands back the one chosen. The dialog checks use a WinForms timer that
 * fires inside the modal loop of EditRadioStation, where it inspects and answers the dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DorteRa.Controls;
using DorteRa.Core.Radio;
using Xunit;

namespace DorteRa.Tests
{
    public class FormTests
    {
        [Fact]
        public void TextBoxesTrimJoinLinesAndDropWhatANameCannotHold()
        {
            // Surrounding spaces are trimmed and line breaks removed; a file name loses its slash,
            // Extension mode also loses the dot, and Path mode keeps both.
            Assert.Equal("ab", new FormTextBox { Text = " a\r\nb " }.Text);
            Assert.Equal("ab.txt", new FileNameTextBox { Text = "a/b.txt" }.Text);
            Assert.Equal("targz", new FileNameTextBox { TextInputMode = FileNameTextBox.InputMode.Extension, Text = "tar.gz" }.Text);
            Assert.Equal("/tmp/a.txt", new FileNameTextBox { TextInputMode = FileNameTextBox.InputMode.Path, Text = "/tmp/a.txt" }.Text);
        }

        /// <summary>Opens the reader's station dialog, and answers it with OK once it shows.</summary>
        static string Edit(IRadioProgramGeter geter, string id, Action<Form> answer)
        {
            // The timer ticks on the UI thread while the modal dialog pumps messages; it stops on
            // its first tick so it answers only once.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // The most recently opened form is taken to be the dialog just shown.
                var dialog = Application.OpenForms.Cast<Form>().Last();
                answer(dialog);
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            // The dialog's choice comes back through ref id only on OK.
            Assert.Equal(DialogResult.OK, geter.EditRadioStation(null, ref id));
            return id;
        }

        [Fact]
        public void StationDialogsStartOnTheCurrentIdAndReturnTheChosenOne()
        {
            string shown = null;
            Assert.Equal("ABC-RADIO", Edit(new BeldevelMusicProgramGeterPlugin(), "TBS-RADIO", dialog =>
            {
                var mufi = dialog as BeldevelDialog;
                shown = mufi?.SelectID;
                if (mufi != null) mufi.SelectID = "ABC-RADIO";
            }));
            Assert.Equal("TBS-RADIO", shown);

            Assert.Equal("0555", Edit(new NikkanSportsProgramGeterPlugin(), "0054", dialog =>
            {
                var nikkan = dialog as NikkanSportsDialog;
                shown = nikkan?.SelectID;
                if (nikkan != null) nikkan.SelectID = "0555";
            }));
            Assert.Equal("0054", shown);
        }
    }
}
