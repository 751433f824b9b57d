/*
 * Runs the built program end to end. The command-line tests start it under mono in a scratch
 * folder and check both its printed text and the timed song list it writes. One test drives the
 * main window in process instead. Every expected song comes from the listing stub's data. Output
 * and files are read as UTF-8 because station names, messages and titles are Japanese.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BeldevelMusic2Lyrics;
using Xunit;

namespace DorteRa.Tests
{
    public class ProgramTests : Scratch
    {
        /// <summary>
        /// This path is used both as the program to run and to find error.log beside it.
        /// </summary>
        static readonly string Exe = typeof(MainForm).Assembly.Location;

        /// <summary>Runs the program with mono in the scratch folder and returns what it printed.</summary>
        string Run(params string[] args)
        {
            // Each argument is wrapped in double quotes, so a value containing a space, such as a
            // date with a time, stays one argument.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                // Redirecting output requires UseShellExecute to be false. The working folder
                // makes relative -output paths such as out.txt land in the scratch folder.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = Folder,
            };
            using (var process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so the child cannot stall
                // on a full pipe while the test waits for it.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void HelpPrintsTheOptionsAndStations()
        {
            var output = Run("-help");
            Assert.Contains("-delayminute", output);
            // Help lists each station as a frequency, an id and a name in aligned columns.
            Assert.Contains("954000      TBS-RADIO       TBSラジオ", output);
        }

        [Fact]
        public void ExportWritesTheSongsOfARangeAcrossMidnight()
        {
            // A begin of 23:45 plus 0:30:00 ends at 00:15 the next day, so songs are drawn from
            // two days of listings.
            var output = Run("-station", "TBS-RADIO", "-begin", "2026/03/01 23:45", "-length", "0:30:00", "-output", "out.txt");

            // Each line is an offset from the range begin in [mm:ss.cc], then the song's clock
            // range, title and artist. For example, a song beginning at 23:50:15 gives 05:15, and
            // a song already playing at 23:45 gets 00:00.00.
            var expected = new[] {
                "[00:00.00]:23:40～23:47:夜空ノムコウ:SMAP",
                "[05:15.00]:23:50～23:55:Rock & Roll Widow:山口百恵",
                "[18:20.00]:00:03～00:08:チェリー:スピッツ" };
            Assert.Equal(expected, File.ReadAllLines(Path.Combine(Folder, "out.txt"), Encoding.UTF8));
            Assert.Contains("取得局 : TBS-RADIO", output);
            Assert.Contains(expected[2], output);
        }

        [Fact]
        public void FreqPicksTheStation()
        {
            // -freq picks the station by the frequency that help lists. The range 23:45–23:50
            // holds exactly one song.
            var output = Run("-freq", "954000", "-begin", "2026/03/01 23:45", "-end", "2026/03/01 23:50", "-output", "out.txt");
            Assert.Contains("取得局 : TBS-RADIO", output);
            Assert.Single(File.ReadAllLines(Path.Combine(Folder, "out.txt")));
        }

        [Fact]
        public void RefusalsAndFailedFetchesArePrinted()
        {
            // Each refusal is printed as a message, not raised as a crash. A length of exactly
            // 24:00:00 is already refused, so the range must be under 24 hours.
            Assert.Contains("出力先が指定されていません。", Run("-station", "TBS-RADIO", "-beginnow", "-length", "1:00:00"));
            Assert.Contains("取得範囲が24時間以上で広すぎます。", Run("-station", "TBS-RADIO", "-beginnow", "-length", "24:00:00", "-output", "o"));
            Assert.Contains("lengthオプションの表記が不正です。", Run("-length", "x"));
            Assert.Contains("入力ファイルが見つかりません。", Run("-station", "TBS-RADIO", "-input", "nosuch.wav", "-length", "1:00:00"));
            // An unknown station fails at fetch time and is reported as an output failure.
            Assert.Contains("出力失敗", Run("-station", "NOWHERE", "-begin", "2026/03/01 23:45", "-length", "1:00:00", "-output", "o"));
        }

        [Fact]
        public void UnexpectedErrorIsPrintedAndLogged()
        {
            // error.log sits next to the executable, not in the working folder. It is deleted
            // first so the check sees only this run's entry.
            var log = Path.Combine(Path.GetDirectoryName(Exe), "error.log");
            File.Delete(log);
            // -station with no value reads past the argument array, and the exception name is both
            // printed and logged.
            Assert.Contains("IndexOutOfRangeException", Run("-station"));
            Assert.Contains("IndexOutOfRangeException", File.ReadAllText(log));
        }

        [Fact]
        public void WindowExportsWhatItWasGiven()
        {
            // The properties are set before Show. Clicking the save button runs the same export as
            // the command line: it writes to OutputPath and fills textBox_Lyrics.
            using (var form = new MainForm())
            {
                form.BeginTime = new DateTime(2026, 3, 1, 23, 45, 0);
                form.EndTime = new DateTime(2026, 3, 2, 0, 15, 0);
                form.StationId = "TBS-RADIO";
                form.OutputPath = Path.Combine(Folder, "window.txt");
                form.Show();
                ((Button)form.Controls.Find("button_Save", true)[0]).PerformClick();

                var text = File.ReadAllText(form.OutputPath);
                Assert.Contains("[18:20.00]:00:03～00:08:チェリー:スピッツ", text);
                // The saved file and the text box must match character for character.
                Assert.Equal(text, form.Controls.Find("textBox_Lyrics", true)[0].Text);
            }
        }
    }
}
