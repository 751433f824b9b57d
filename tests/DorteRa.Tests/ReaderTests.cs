/*
 * Checks the listing readers against the stub's data for one day. Each plugin's GetPrograms turns
 * a station code and a day into RadioProgram entries with a title, a personality or comment, a
 * link, and begin and end times. An unknown station makes it throw RadioProgramGeterException. The
 * last test checks the readers' cache file in the scratch folder: an older day is served from the
 * cache, while a day within the last week is fetched again.
 */
using System;
using System.IO;
using System.Linq;
using DorteRa.Core.Radio;
using Xunit;

namespace DorteRa.Tests
{
    public class ReaderTests : Scratch
    {
        /// <summary>
        /// This is the single day every reader test asks for.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 1);

        [Fact]
        public void MufiOnAirReaderReturnsTheSongsBeginningThatDay()
        {
            var plugin = new BeldevelMusicProgramGeterPlugin();
            var songs = plugin.GetPrograms("TBS-RADIO", Day);

            // Only songs beginning on Day are returned. The 00:03 song seen in the export test
            // belongs to the next day.
            Assert.Equal(new[] { "夜空ノムコウ", "Rock & Roll Widow" }, songs.Select(p => p.Title));
            Assert.Equal("山口百恵", songs[1].Personality);
            Assert.Equal("http://music.example.jp/2", songs[1].URL);
            // Begin keeps seconds, at 23:50:15.
            Assert.Equal(Day.AddHours(23).AddMinutes(50).AddSeconds(15), songs[1].Begin);
            Assert.Equal(Day.AddHours(23).AddMinutes(55), songs[1].End);
            Assert.Throws<RadioProgramGeterException>(() => plugin.GetPrograms("NOWHERE", Day));
        }

        [Fact]
        public void MufiProgramReaderPlacesTheWeeklyTableOnTheDay()
        {
            var plugin = new BeldevelProgramGeterPlugin();
            var programs = plugin.GetPrograms("TBS-RADIO", Day);

            Assert.Equal(new[] { "昼の番組", "夜の番組", "特別番組" }, programs.Select(p => p.Title));
            // A weekly slot from 17:00 whose end time falls earlier on the clock ends at 05:00 on
            // the following day.
            Assert.Equal(Day.AddHours(17), programs[1].Begin);
            Assert.Equal(Day.AddDays(1).AddHours(5), programs[1].End);
            // The one-day special from 23:00 runs to 01:00 the next day. It comes after the weekly
            // slots and carries its own comment and link.
            Assert.Equal(Day.AddHours(23), programs[2].Begin);
            Assert.Equal(Day.AddDays(1).AddHours(1), programs[2].End);
            Assert.Equal("一日限り", programs[2].Comment);
            Assert.Equal("http://www.tbs.co.jp/radio/special/", programs[2].URL);
            // A week later the weekly slots repeat but the special does not, because it belongs
            // only to its own day.
            Assert.DoesNotContain("特別番組", plugin.GetPrograms("TBS-RADIO", Day.AddDays(7)).Select(p => p.Title));
            Assert.Throws<RadioProgramGeterException>(() => plugin.GetPrograms("NOWHERE", Day));
        }

        [Fact]
        public void NikkanSportsReaderReturnsTheProgramsOfTheDay()
        {
            var plugin = new NikkanSportsProgramGeterPlugin();
            // This reader takes a numeric station code instead of the station id the other readers
            // use.
            var programs = plugin.GetPrograms("0054", Day);

            Assert.Equal(new[] { "森本毅郎・スタンバイ!", "ジェーン・スー　生活は踊る" }, programs.Select(p => p.Title));
            Assert.Equal("http://www.tbs.co.jp/radio/odoru/", programs[1].URL);
            // This program comes in UTC form, with a trailing Z.
            Assert.Equal(Day.AddHours(23), programs[1].Begin);
            // The end is read the same way and crosses into the next day.
            Assert.Equal(Day.AddDays(1).AddHours(1), programs[1].End);
            Assert.Throws<RadioProgramGeterException>(() => plugin.GetPrograms("9999", Day));
        }

        [Fact]
        public void CacheServesAPastDayButRefetchesTheLastWeek()
        {
            // Two days back falls within the last week, so this day must be fetched again instead
            // of being served from the cache.
            var recent = DateTime.Now.Date.AddDays(-2);
            // The shared stub data file is saved here and restored in finally, so later tests see
            // the original listings.
            var original = File.ReadAllText(FeedsData);
            try
            {
                var plugin = new BeldevelMusicProgramGeterPlugin();
                // The feed holds one song on each of the two days.
                File.WriteAllText(FeedsData, OnAir("first", Day, recent));
                Assert.Equal("first", plugin.GetPrograms("CACHE", Day)[0].Title);
                Assert.Equal("first", plugin.GetPrograms("CACHE", recent)[0].Title);

                File.WriteAllText(FeedsData, OnAir("second", Day, recent));
                // A fresh plugin still gets "first" for the older day, so the cache is the file in
                // the current folder, not state held by the plugin object.
                Assert.Equal("first", new BeldevelMusicProgramGeterPlugin().GetPrograms("CACHE", Day)[0].Title);
                // The recent day is fetched again and picks up the rewritten data.
                Assert.Equal("second", plugin.GetPrograms("CACHE", recent)[0].Title);
            }
            finally
            {
                File.WriteAllText(FeedsData, original);
            }
        }

        /// <summary>
        /// Builds a feed for the station CACHE with one 12:00–12:05 song on each given day. Doubled
        /// braces are literal braces in the format string.
        /// </summary>
        static string OnAir(string title, params DateTime[] days)
        {
            var songs = days.Select(d => string.Format(
                "{{\"title\": \"{0}\", \"artist\": \"a\", \"url\": \"u\", \"begin\": \"{1:yyyy-MM-dd} 12:00:00\", \"end\": \"{1:yyyy-MM-dd} 12:05:00\"}}",
                title, d));
            return "{\"onair\": {\"CACHE\": [" + string.Join(", ", songs) + "]}}";
        }
    }
}
