/*
 * Lets the user choose a time range, a station id and an output file, then writes the songs aired
 * in that range as timed lyric lines. The public properties wrap the controls. The save click
 * checks that a path was given and passes the range to the static SaveLyrics. SaveLyrics fetches
 * each day's songs from the reader, keeps and sorts the ones that overlap the range, writes the
 * file and returns the same text for the read-only box. The two "..." buttons fill the id and path
 * boxes from the reader's station dialog and a save dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DorteRa.Core.Radio;

namespace BeldevelMusic2Lyrics
{
	public partial class MainForm : Form
	{
		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 取得範囲の開始時刻。表示できない時刻はArgumentOutOfRangeExceptionになります。
		/// </summary>
		public DateTime BeginTime
		{
			get { return dateTimePicker_Begin.Value; }
			set { dateTimePicker_Begin.Value = value; }
		}

		/// <summary>
		/// 取得範囲の終了時刻。表示できない時刻はArgumentOutOfRangeExceptionになります。
		/// </summary>
		public DateTime EndTime
		{
			get { return dateTimePicker_End.Value; }
			set { dateTimePicker_End.Value = value; }
		}

		public string StationId
		{
			get { return formTextBox_StationId.Text; }
			set { formTextBox_StationId.Text = value; }
		}

		public string OutputPath
		{
			get { return fileNameTextBox_OutputPath.Text; }
			set { fileNameTextBox_OutputPath.Text = value; }
		}

		/// <summary>
		/// 取得範囲に流れたオンエア曲を歌詞ファイルとして出力します。
		/// </summary>
		/// <param name="outputPath">出力先</param>
		/// <param name="begin">取得範囲の開始時刻</param>
		/// <param name="end">取得範囲の終了時刻</param>
		/// <param name="stationID">Mufiの局ID</param>
		/// <returns>出力した文字列</returns>
		/// <exception cref="RadioProgramGeterException">オンエア曲を取得できませんでした。</exception>
		public static string SaveLyrics(string outputPath, DateTime begin, DateTime end, string stationID)
		{
			IRadioProgramGeter geter = new BeldevelMusicProgramGeterPlugin();
			List<RadioProgram> songs = new List<RadioProgram>();
			// Walks whole days from the date of begin to the date of end inclusive, so a range
			// from 23:30 to 00:30 the next day fetches both days; the overlap test then drops
			// songs outside the range.
			for(DateTime date = begin.Date; date <= end.Date; date = date.AddDays(1)){
				foreach(RadioProgram p in geter.GetPrograms(stationID, date)){
					// Keeps a song that plays for some part of [begin, end).
					if((p.Begin > begin ? p.Begin : begin) < (p.End < end ? p.End : end))
						songs.Add(p);
				}
			}
			// Sorting by start puts the lines in time order whatever order the reader returns
			// songs in.
			songs.Sort((x, y) => x.Begin.CompareTo(y.Begin));

			// Each line is an LRC time tag [mm:ss.xx] counted from begin, then the song.
			StringBuilder sb = new StringBuilder();
			foreach(RadioProgram p in songs){
				// A song that started before begin gets tag zero instead of a negative offset.
				// Example: with begin at 10:00, a song at 11:05:30.250 gives 65 minutes, 30
				// seconds and 25 hundredths, written [65:30.25].
				TimeSpan offset = p.Begin > begin ? p.Begin - begin : TimeSpan.Zero;
				// Whole minutes are not capped at 59, and {3} is the song's own ToString.
				sb.AppendFormat("[{0:00}:{1:00}.{2:00}]{3}", (int)offset.TotalMinutes, offset.Seconds, offset.Milliseconds / 10, p);
				sb.AppendLine();
			}
			// Writes UTF-8 and replaces any file already at the path.
			File.WriteAllText(outputPath, sb.ToString(), Encoding.UTF8);
			return sb.ToString();
		}

		private void button_Station_Click(object sender, EventArgs e)
		{
			string id = this.StationId;
			// id goes in by ref so the dialog opens on the current id; the box changes only when
			// the dialog returns OK.
			if(DialogResult.OK == new BeldevelMusicProgramGeter().EditRadioStation(this, ref id))
				this.StationId = id;
		}

		private void button_OutputPath_Click(object sender, EventArgs e)
		{
			using(SaveFileDialog dlg = new SaveFileDialog()){
				dlg.Filter = "テキストファイル(*.txt)|*.txt";
				dlg.FileName = this.OutputPath;
				if(DialogResult.OK == dlg.ShowDialog(this))
					this.OutputPath = dlg.FileName;
			}
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			try{
				// Only ApplicationException and its subclasses, such as CheckedException, are
				// caught and shown; on failure the box keeps its previous text.
				if(string.IsNullOrEmpty(this.OutputPath))
					throw new ApplicationException("出力先が指定されていません。");
				textBox_Lyrics.Text = SaveLyrics(this.OutputPath, this.BeginTime, this.EndTime, this.StationId);
			}catch(ApplicationException ex){
				MessageBox.Show(ex.Message, "出力失敗", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
