/*
 * Fetches one station's programme list for one day as an XML document over HTTP and turns it into
 * RadioProgram objects. The reader streams the elements: each qe element opens a programme, and
 * the child elements fill its title, artist, location URL and start and end times. The times
 * arrive as epoch seconds. On the closing qe tag the programme is kept only if it begins on the
 * requested day. GetExpirationDate tells the caching layer that data for the last seven days and
 * later should not be stored, while older days stay valid for a month.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Net;

using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// Mufiサービスから番組情報を提供するクラスです。
    /// </summary>
    public class BeldevelMusicProgramGeter : BaseBeldevelGeter
    {
        /// <summary>
        /// Does the download and parsing for GetPrograms. id is the station ID produced by
        /// FreqToArg or chosen in the dialog.
        /// </summary>
        RadioProgram[] GetBeldevelMusicPrograms(string id, DateTime date)
        {
            // Without an ID no request address can be formed, so a missing setting surfaces as
            // RadioProgramGeterException rather than as a network error.
            if (string.IsNullOrEmpty(id))
            {

                throw new RadioProgramGeterException("Mufiについての設定が未設定です。");
            }
            try
            {
                // The file name combines the ID with the date as _yyyyMMdd, so one file covers one
                // station on one calendar day.
                string url="http://qs1.beldevel-club.com/0000/QST_" + id + date.ToString("_yyyyMMdd") + ".xml";
                //http://qs1.beldevel-club.com/0000/QST_ABCRADIO_20071110.xml
                using (XmlTextReader reader = new System.Xml.XmlTextReader(url))
                {
                    // Clearing the resolver stops the reader from fetching external DTDs or
                    // entities that the document refers to.
                    reader.XmlResolver = null;
                    List<RadioProgram> list = new List<RadioProgram>();
                    // p is the programme currently open. It stays null outside a qe element, so
                    // stray child elements are ignored.
                    RadioProgram p = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "qe":
                                    // A new qe replaces any programme still open, and that earlier
                                    // programme is dropped without being added.
                                    p = new RadioProgram();
                                    break;
                                case "title":
                                    // Each child handler repeats this null check, so a title that
                                    // appears before any qe is skipped.
                                    if (p == null)
                                    {
                                        break;
                                    }
                                    // The text is HTML-decoded, so entities such as &amp; become
                                    // plain characters in the title.
                                    p.Title = HttpUtility.HtmlDecode(reader.ReadString());
                                    break;
                                case "artist":
                                    if (p == null)
                                    {
                                        break;
                                    }
                                    p.Personality = HttpUtility.HtmlDecode(reader.ReadString());
                                    break;
                                case "ec_info":
                                    if (p == null)
                                    {
                                        break;
                                    }
                                    // Only an ec_info whose type attribute is location supplies
                                    // the URL; other ec_info types are ignored.
                                    if (reader.GetAttribute("type") == "location")
                                    {
                                        p.URL = reader.ReadString();
                                    }
                                    break;
                                case "t_begin":

                                    if (p == null)
                                    {
                                        break;
                                    }
                                    int r;
                                    // An attribute that is missing or not an integer is skipped,
                                    // leaving Begin at its default value.
                                    if (int.TryParse(reader.GetAttribute("t"), out r))
                                    {
                                        // Seconds are counted from the 1970 epoch. For example,
                                        // t=3600 gives 01:00 on 1970-01-01 before conversion.
                                        DateTime d = new DateTime(1970, 1, 1, 0, 0, 0);
                                        try
                                        {
                                            d = d.AddSeconds(int.Parse(reader.GetAttribute("t")));
                                        }
                                        catch (System.Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        // The unspecified-kind value is treated as UTC and shifted
                                        // into the machine's local time zone, so Begin and End
                                        // compare directly with local DateTime values.
                                        d = TimeZone.CurrentTimeZone.ToLocalTime(d);
                                        p.Begin = d;
                                    }
                                    break;
                                case "t_end":

                                    if (p == null)
                                    {
                                        break;
                                    }
                                    int ts;
                                    // Same conversion as t_begin, applied to the end time.
                                    if (int.TryParse(reader.GetAttribute("t"), out ts))
                                    {
                                        DateTime d1 = new DateTime(1970, 1, 1, 0, 0, 0);
                                        try
                                        {
                                            d1 = d1.AddSeconds(int.Parse(reader.GetAttribute("t")));
                                        }
                                        catch (System.Exception ex)
                                        {
                                            throw new RadioProgramGeterException(ex);
                                        }
                                        d1 = TimeZone.CurrentTimeZone.ToLocalTime(d1);
                                        p.End = d1;
                                    }
                                    break;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            if (reader.Name == "qe" && p != null)
                            {
                                // Only programmes starting on the requested calendar day are kept.
                                // A programme with no parsed start keeps the default Begin and
                                // fails this test.
                                if (p.Begin.Date == date.Date)
                                {
                                    list.Add(p);
                                }
                                p = null;
                            }
                        }
                    }
                    // An empty array is possible when the document has no programme for that day.
                    // The caching layer turns that case into a placeholder.
                    return list.ToArray();
                }
            }
            catch (System.Xml.XmlException ex)
            {

                // XML and network failures are both wrapped, so callers handle a single exception
                // type.
                throw new RadioProgramGeterException(ex);
            }
            catch (System.Net.WebException ex)
            {
                throw new RadioProgramGeterException(ex);
            }
        }










        #region IRadioProgramGeter メンバ

        /// <summary>
        /// 放送局のIDとDateTimeによって、番組情報の配列を返します。
        /// </summary>
        /// <param name="arg">放送局のIDです。</param>
        /// <param name="date">番組放送日時です。</param>
        /// <returns>放送局のIDとDateTimeによって、番組情報の配列を返します。</returns>
        public override RadioProgram[] GetPrograms(string id, DateTime date)
        {
            // The result is copied into a fresh array. Errors from the fetch pass through
            // unchanged.
            List<RadioProgram> list = new List<RadioProgram>();

            list.AddRange(GetBeldevelMusicPrograms(id, date));

            return list.ToArray();

        }



        #endregion

        /// <summary>
        /// IRadioProgramGeter2においての期限を返します。
        /// </summary>
        /// <param name="date">番組放送日時です。</param>
        /// <returns>番組情報の期限を返します。</returns>
        public override DateTime GetExpirationDate(DateTime date)
        {
            // Compares calendar days only. If the requested date is within the last seven days or
            // in the future, the result is DateTime.MinValue, which is already past, so the
            // caching layer never stores it. If the date is older, for example ten days ago, the
            // result is today's midnight plus one month.
            return date.Date >= DateTime.Now.AddDays(-7).Date ?
                 DateTime.MinValue : DateTime.Now.Date.AddMonths(1);
        }
    }




}
