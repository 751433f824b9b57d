/*
 * Holds one program's descriptive text and its start and end times. The weekday and duration are
 * derived from those times, and ToString gives a one-line display form.
 */
using System;
using System.Text;

namespace DorteRa.Core.Radio
{
    public class RadioProgram
    {
        public string Title
        {
            get;
            set;
        }

        public string Genre
        {
            get;
            set;
        }

        public string Personality
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public string URL
        {
            get;
            set;
        }

        public DateTime Begin
        {
            get;
            set;
        }

        public DateTime End
        {
            get;
            set;
        }

        public DayOfWeek DayOfWeek
        {
            // Derived from Begin, so it follows any later change to Begin.
            get { return Begin.DayOfWeek; }
        }

        public TimeSpan Time
        {
            // Negative when End is before Begin, and zero for a new program whose times were never
            // set.
            get { return End - Begin; }
        }

        #region ETC

        public RadioProgram()
        {
        }

        public RadioProgram(string title, string genre, string personality, string comment, string url)
            : this()
        {
            Title = title;
            Genre = genre;
            Personality = personality;
            Comment = comment;
            URL = url;
        }

        public RadioProgram(string title, string genre, string personality, string comment, string url, DateTime begin, TimeSpan time) :
            this(title, genre, personality, comment, url)
        {
            Begin = begin;
            // End is stored instead of the duration, so Time later recomputes it as End minus
            // Begin.
            End = begin + time;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A program from 23:00 to 01:00 titled News, with no personality or genre, gives
            // ":23:00～01:00:News". A missing title gets a fixed placeholder, while empty
            // personality and genre are left out.
            sb.AppendFormat(":{0}～{1}", Begin.ToString("HH:mm"), End.ToString("HH:mm"));
            if (!string.IsNullOrEmpty(Title))
            {
                sb.AppendFormat(":{0}", Title);
            }
            else
            {
                sb.Append(":タイトル無し");
            }
            if (!string.IsNullOrEmpty(Personality))
            {
                sb.AppendFormat(":{0}", Personality);
            }
            if (!string.IsNullOrEmpty(Genre))
            {
                sb.AppendFormat(":{0}", Genre);
            }
            return sb.ToString();
        }

        #endregion 
    }
}
