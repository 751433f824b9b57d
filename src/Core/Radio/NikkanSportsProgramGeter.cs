/*
 * Fetches one station's daily listing as iCalendar text and turns its events into RadioProgram
 * objects for the requested day. _nikkanRegex splits each line into a name, one optional parameter
 * and a value, and a switch over the name runs a state machine. VTIMEZONE entries fill a table of
 * zone offsets, BEGIN:VEVENT opens a program, SUMMARY, DESCRIPTION, DTSTART and DTEND fill it, and
 * END:VEVENT keeps it if it starts on that day. Start and end times are converted to the local
 * time zone. The class also supplies the station-picking dialog and a day-based expiry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;

namespace DorteRa.Core.Radio
{
    public class NikkanSportsProgramGeter : BaseRadioProgramGeter2
    {
        public override RadioProgram[] GetPrograms(string arg, DateTime date)
        {
            // The public entry point hands the work to the parser and copies its result into a new
            // array.
            List<RadioProgram> programs = new List<RadioProgram>();

            programs.AddRange(GetNikkanSportsPrograms(arg, date));

            return programs.ToArray();
        }

        public override DialogResult EditRadioStation(IWin32Window dialogOwner, ref string arg)
        {
            // arg carries the current station id into the dialog and, on OK, the chosen id back
            // out. Any other dialog result is reported as Cancel and leaves arg unchanged.
            using (NikkanSportsDialog dlg = new NikkanSportsDialog())
            {
                dlg.SelectID = arg;
                if (DialogResult.OK == dlg.ShowDialog(dialogOwner))
                {
                    arg = dlg.SelectID;
                    return DialogResult.OK;
                }
                else
                {
                    return DialogResult.Cancel;
                }
            }
        }

        public override string FreqToArg(int freq)
        {
            // Returns null for every frequency, so no station id is derived from a frequency.
            return null;
        }

        #region •Ï”

        /// <summary>
        /// Per line, group 1 is the property name up to the first ';' or ':', groups 2 and 3 are an
        /// optional name=value parameter ended by ':', and group 4 is the value. For
        /// "DTSTART;TZID=X:v" the name is DTSTART, the parameter TZID=X and the value v. The value
        /// ends at the first ASCII whitespace, but full-width spaces (U+3000) stay in it.
        /// </summary>
        static Regex _nikkanRegex = new Regex(
            @"(^[^\;\:]+)[\;\:](?:([^=\s]+)=([^\:\s]+):)?([\S\u3000]+)",
            RegexOptions.Compiled | RegexOptions.Multiline);

        #endregion

        #region ƒƒ\ƒbƒh

        #region private

        private RadioProgram[] GetNikkanSportsPrograms(string id, DateTime date)
        {
            // A null or empty station id fails with a fixed message before any request is made.
            if (string.IsNullOrEmpty(id))
            {
                throw new RadioProgramGeterException("日刊スポーツ局情報についての設定が未設定です。");
            }

            try
            {
                using (WebClient wc = new WebClient())
                {
                    // Requests the station's programs for 24 hours from hour 0 of the given day,
                    // as UTF-8 iCalendar text.
                    string url =
                        @"http://tv.nikkansports.com/tv.php?mode=04&site=007&pageCharSet=UTF8&template=ical"
                        + "&shour=0&lhour=24&station=" + id + "&sdate=" + date.ToString("yyyyMMdd");
                    using (Stream stream = wc.OpenRead(url))
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            List<RadioProgram> programs = new List<RadioProgram>();
                            RadioProgram currentProgram = null;
                            // Maps a TZID to its UTC offset. VTIMEZONE blocks fill it, and DTSTART
                            // and DTEND read it when they carry a TZID parameter.
                            Dictionary<string, TimeSpan> tzInfo = new Dictionary<string, TimeSpan>();

                            #region ’²›

                            // Zone id waiting for its TZOFFSETTO. TZOFFSETTO lines with no pending
                            // id are skipped, and the id is cleared once an offset is stored, so
                            // only the first TZOFFSETTO after each TZID counts.
                            string tzId = null;
                            string all = reader.ReadToEnd();
                            foreach (Match m in _nikkanRegex.Matches(all))
                            {
                                string key = m.Groups[1].Value;
                                switch (key)
                                {
                                    case "TZID":
                                        tzId = m.Groups[4].Value;
                                        break;
                                    case "TZOFFSETTO":
                                        if (string.IsNullOrEmpty(tzId)) continue;
                                        // The offset is read as a signed hhmm number. "+0900"
                                        // becomes 900, giving 9 hours 0 minutes; "-0530" becomes
                                        // -530, giving -5 hours -30 minutes.
                                        int li = int.Parse(m.Groups[4].Value);
                                        try
                                        {
                                            tzInfo[tzId] = new TimeSpan(li / 100, li % 100, 0);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        tzId = null;
                                        break;
                                    case "BEGIN":
                                        // BEGIN lines other than VEVENT, such as VCALENDAR or
                                        // VTIMEZONE, change nothing. A second VEVENT start while
                                        // one is open is ignored, so the open program keeps being
                                        // filled.
                                        switch (m.Groups[4].ToString())
                                        {
                                            case "VEVENT":
                                                if (currentProgram != null) continue;
                                                currentProgram = new RadioProgram();
                                                break;
                                        }
                                        break;
                                    case "END":
                                        switch (m.Groups[4].ToString())
                                        {
                                            case "VEVENT":
                                                if (currentProgram == null) continue;
                                                // Only events starting on the requested calendar day
                                                // are kept; an event outside it is discarded.
                                                if (currentProgram.Begin < date.Date ||
                                                    currentProgram.Begin >= date.AddDays(1).Date)
                                                {
                                                    currentProgram = null;
                                                    continue;
                                                }
                                                programs.Add(currentProgram);
                                                currentProgram = null;
                                                break;
                                        }
                                        break;
                                    case "SUMMARY":
                                        if (currentProgram == null) continue;
                                        // SUMMARY becomes the title, and DESCRIPTION is stored in
                                        // URL.
                                        currentProgram.Title = m.Groups[4].Value;
                                        break;
                                    case "DESCRIPTION":
                                        if (currentProgram == null) continue;
                                        currentProgram.URL = m.Groups[4].Value;
                                        break;
                                    case "DTSTART":
                                        {
                                            if (currentProgram == null) continue;

                                            string value = m.Groups[4].Value;
                                            DateTime dt;
                                            // Formats are tried longest first, so the value must
                                            // have exactly one of these shapes, apart from a
                                            // trailing Z that marks UTC.
                                            if (
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHHmmss", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHHmm", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHH", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
                                            {
                                                // A value of none of these shapes throws
                                                // InvalidOperationException, which the WebException
                                                // handler below does not convert.
                                                throw new InvalidOperationException("日付文字列を解析できませんでした。");
                                            }
                                            if (value.EndsWith("Z"))
                                            {
                                                // A UTC value is moved to local time by adding the
                                                // local offset at this moment. With a local offset
                                                // of +9 hours, T150000Z becomes midnight of the
                                                // following day.
                                                dt += TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                                            }
                                            else if (m.Groups[2].Value == "TZID")
                                            {
                                                // With a TZID parameter the time is shifted by the
                                                // zone's offset minus the local one. Zone +9 and
                                                // local +9 leave it unchanged; zone +9 and local +8
                                                // move it back one hour. A zone missing from the
                                                // table, or any other parameter, leaves the value as
                                                // local time.
                                                if (tzInfo.ContainsKey(m.Groups[3].Value))
                                                {
                                                    TimeSpan ts;
                                                    try
                                                    {
                                                        ts = tzInfo[m.Groups[3].Value];
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw new RadioProgramGeterException(ex);
                                                    }
                                                    ts -= TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                                                    dt -= ts;
                                                }
                                            }
                                            currentProgram.Begin = dt;
                                        }
                                        break;
                                    case "DTEND":
                                        {
                                            if (currentProgram == null) continue;

                                            string value = m.Groups[4].Value;
                                            DateTime dt;
                                            // Parsed and converted exactly as DTSTART. No next-day
                                            // adjustment is made, so the end is taken as given.
                                            if (
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHHmmss", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHHmm", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMddTHH", null, System.Globalization.DateTimeStyles.None, out dt) &&
                                                !DateTime.TryParseExact(value.TrimEnd('Z'), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
                                            {
                                                throw new InvalidOperationException("日付文字列を解析できませんでした。");
                                            }
                                            if (value.EndsWith("Z"))
                                            {
                                                dt += TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                                            }
                                            else if (m.Groups[2].Value == "TZID")
                                            {
                                                if (tzInfo.ContainsKey(m.Groups[3].Value))
                                                {
                                                    TimeSpan ts;
                                                    try
                                                    {
                                                        ts = tzInfo[m.Groups[3].Value];
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw new RadioProgramGeterException(ex);
                                                    }
                                                    ts -= TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                                                    dt -= ts;
                                                }
                                            }
                                            currentProgram.End = dt;
                                        }
                                        break;
                                }
                            }

                            #endregion

                            // An event still open when the text ends is not returned.
                            return programs.ToArray();
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // Only web failures are wrapped here. Exceptions thrown by the parsing above keep
                // their own types unless a case caught them itself.
                throw new RadioProgramGeterException(ex);
            }
        }
        #endregion
        #region protected

        /// <summary>
        /// A past date expires one month after today's midnight; today or a later date expires at
        /// the next midnight.
        /// </summary>
        public override DateTime GetExpirationDate(DateTime date)
        {
            if (date.Date < DateTime.Now.Date)
            {
                return DateTime.Now.Date.AddMonths(1);
            }
            return DateTime.Now.AddDays(1).Date;
        }

        #endregion

        #endregion
    }
}
