/*
 * Downloads the program listing script for a station id and keeps the programs that begin on the
 * requested day. The regex finds each "key": value pair in order, and a switch over the key runs a
 * small state machine. programId opens a new program; title, url and comment fill it; dow or ymd
 * set the day that later beginHHMM and endHHMM times are placed on; and isRecorded adds the
 * program if its start falls on the date. Parse and network failures are rethrown as
 * RadioProgramGeterException.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace DorteRa.Core.Radio
{
    public class BeldevelProgramGeter : BaseBeldevelGeter
    {
        public override RadioProgram[] GetPrograms(string id, DateTime date)
        {
            // A null or empty id fails with a fixed message before any download.
            if (string.IsNullOrEmpty(id))
            {
                throw new RadioProgramGeterException("Mufiについての設定が未設定です。");
            }

            // Day that begin and end times are placed on. It carries over from one program to the
            // next until another dow or ymd arrives, and stays today if neither comes before a
            // time.
            DateTime dow = DateTime.Now;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string url = @"http://music.e-onkyo.com/0001/PROGRAM_" + id + ".js";
                    using (Stream stream = wc.OpenRead(url))
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            List<RadioProgram> programs = new List<RadioProgram>();
                            RadioProgram currentProgram = null;

                            #region ’²›
                            // Group 1 is the key. Group 2 is null, true, false, a number, or a
                            // quoted string in which backslash-escaped quotes do not end the
                            // match, which is why string values are later stripped of their outer
                            // quotes.
                            string reg = @"""([^""]*)""\s*:\s*(null|(?:(?:""[^""\\]*\\)*""[^""]*"")|true|false|[+-]?[\d\.]+)";
                            Regex r = new Regex(reg);
                            foreach (Match m in r.Matches(reader.ReadToEnd()))
                            {
                                string key = m.Groups[1].Value;
                                switch (key)
                                {
                                    case "programId":
                                        // Every field case below ignores pairs seen before the
                                        // first programId, because currentProgram is still null
                                        // then.
                                        currentProgram = new RadioProgram();
                                        break;
                                    case "isRecorded":
                                        if (currentProgram == null) continue;
                                        // A program is collected only if its Begin date equals the
                                        // requested date. Because the check reads Begin, a
                                        // program's beginHHMM must come before its isRecorded.
                                        if (currentProgram.Begin.Date != date.Date) continue;
                                        programs.Add(currentProgram);
                                        break;
                                    case "title":
                                        if (currentProgram == null) continue;
                                        currentProgram.Title = m.Groups[2].Value.Trim('"');
                                        break;
                                    case "url":
                                        if (currentProgram == null) continue;
                                        currentProgram.URL = m.Groups[2].Value.Trim('"');
                                        // Undoes JSON slash escaping, so "a\/b" becomes "a/b".
                                        currentProgram.URL = currentProgram.URL.Replace("\\/", "/");
                                        break;
                                    case "comment":
                                        if (currentProgram == null) continue;
                                        currentProgram.Comment = m.Groups[2].Value.Trim('"');
                                        break;
                                    case "dow":
                                        if (currentProgram == null) continue;
                                        int wday;
                                        try
                                        {
                                            wday = int.Parse(m.Groups[2].Value.Trim('"'));
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        // Sunday of the requested date's week plus wday days. For
                                        // a Wednesday date, DayOfWeek 3 steps back to Sunday, and
                                        // wday 5 then gives the Friday of that week.
                                        dow = date.Date.AddDays(
                                            -(int)date.DayOfWeek).AddDays(wday);
                                        break;
                                    case "beginHHMM":
                                        if (currentProgram == null) continue;
                                        string beginHHMM = m.Groups[2].Value.Trim('"');
                                        try
                                        {
                                            // Fixed HHMM layout: "2330" gives hour 23 and minute
                                            // 30 on the dow day. A string shorter than four
                                            // characters throws and is wrapped, and an hour of 24
                                            // or more rolls into the following day.
                                            int begin_h = int.Parse(beginHHMM.Substring(0, 2));
                                            int begin_m = int.Parse(beginHHMM.Substring(2, 2));
                                            currentProgram.Begin = dow.Date;
                                            currentProgram.Begin += new TimeSpan(begin_h, begin_m, 0);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        break;
                                    case "endHHMM":
                                        if (currentProgram == null) continue;
                                        string endHHMM = m.Groups[2].Value.Trim('"');
                                        try
                                        {
                                            int end_h = int.Parse(endHHMM.Substring(0, 2));
                                            int end_m = int.Parse(endHHMM.Substring(2, 2));
                                            currentProgram.End = dow.Date;
                                            currentProgram.End += new TimeSpan(end_h, end_m, 0);
                                            // An end past midnight given as early morning hours,
                                            // e.g. "0100" after a begin of "2300", is on the next day.
                                            if (currentProgram.End < currentProgram.Begin)
                                                currentProgram.End = currentProgram.End.AddDays(1);
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        break;
                                    case "ymd":
                                        if (currentProgram == null) continue;
                                        string ymd = m.Groups[2].Value.Trim('"');
                                        try
                                        {
                                            DateTime dt;
                                            // ymd replaces the weekday calculation with an exact
                                            // date. A value that does not parse as yyyyMMdd leaves
                                            // dow as it was.
                                            if (DateTime.TryParseExact(ymd, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
                                            {
                                                dow = dt;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        break;
                                }
                            }
                            #endregion

                            return programs.ToArray();
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                // Network failures, including a failed OpenRead, surface as
                // RadioProgramGeterException.
                throw new RadioProgramGeterException(ex);
            }
        }

        /// <summary>
        /// A date already past gets an expiry one month after today's midnight; today or a later
        /// date expires at the next midnight.
        /// </summary>
        public override DateTime GetExpirationDate(DateTime date)
        {
            if (date.Date < DateTime.Now.Date)
            {
                return DateTime.Now.Date.AddMonths(1);
            }
            return DateTime.Now.AddDays(1).Date;
        }
    }
}
