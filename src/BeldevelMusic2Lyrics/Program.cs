/*
 * Reads the command-line arguments into an output path, a station ID, a time range and a delay,
 * then runs in one of two modes. Options are scanned left to right, so a later option overwrites
 * an earlier one that sets the same value. When only one end of the range is given, the length
 * option fills in the other. Console mode checks the values, may wait, then calls
 * MainForm.SaveLyrics and prints its result. GUI mode opens MainForm filled with the parsed
 * values, and an outer catch prints and logs any exception that escapes.
 */
using System;
using System.Windows.Forms;

namespace BeldevelMusic2Lyrics
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			try{
				Console.WriteLine(Application.ProductName + Application.ProductVersion);
				//ヘルプの文字列
				const string help = @"
歌詞ファイルを出力するためには最低限、取得範囲(開始時間と終了時間 or 開始時間と範囲)と取得局(局ID or 周波数)を設定する必要があります。
なお、Mufiにオンエア曲が反映されるのには約10分かそれ以上の遅延があるので、録音終了直後に実行してもオンエア曲を取得できない場合があります。
そのため、-delayオプションを設定するなどして調整してください。
-----------------------------------------------------
引数が無い場合はGUI、引数がある場合はCUIで動作します。
-----------------------------------------------------
-input          入力ファイル。作成時刻を開始時間に、｢入力ファイル名.txt｣を出力ファイル名に設定する。
-output         出力ファイル名。
-freq           取得する局の周波数
-station        取得する局に割り振られたID。
-begin          取得範囲の開始時刻。yyyy/MM/dd HH:mm:ss、yyyy/MM/dd HH:mm、yyyy/MM/dd HH、yyyy/MM/dd。
-end            取得範囲の終了時刻。yyyy/MM/dd HH:mm:ss、yyyy/MM/dd HH:mm、yyyy/MM/dd HH、yyyy/MM/dd。
-length         取得範囲。hh:mm:ss
-beginnow       現在の時間を取得開始時間に設定する
-endnow         現在の時間を取得終了時間に設定する
-delay          データの取得を指定された時間だけ遅らせます。GUIを表示しない時のみ有効です。hh:mm:ss
-delayminute    データの取得を指定された分数だけ遅らせます。GUIを表示しない時のみ有効です。
-gui            GUIを表示します。
-----------------------------------------------------
-freq      -station
558000      RADIO-KANSAI    ラジオ関西
954000      TBS-RADIO       TBSラジオ
1008000     ABC-RADIO       ABCラジオ
1134000     BUNCAHOUSOU     文化放送
1143000     KBSKYOTO        KBS京都
1179000     MBS-RADIO       MBSラジオ
1242000     NIPPONHOUSOU    ニッポン放送
1314000     RADIO-OSAKA     ラジオ大阪
1422000     RADIO-NIPPON    ラジオ日本

76100000    INTERFM         Inter-FM
76500000    COCOLO          FM-COCOLO
78000000    BAY-FM          BayFM
79500000    NACK5           NACK5
80000000    TFM             TOKYO FM
80200000    FM802           FM802
81300000    JWAVE           J-WAVE
84700000    FMYOKOHAMA      FMヨコハマ
85100000    OOSAKA          FM-OOSAKA
89400000    ALPHA           α-STATION
89900000    Kiss-fm         Kiss-FM KOBE
";
				string outputPath = "";//出力先
				string stationID = "";//取得局ID
				DateTime begin = DateTime.MinValue;//開始時間
				DateTime end = DateTime.MinValue;//終了時間
				TimeSpan length = TimeSpan.Zero;//取得範囲の長さ
				TimeSpan delay = TimeSpan.Zero;//取得を遅らせる時間
				// With no arguments the program starts the GUI; any argument switches to console
				// mode unless -gui also appears. -h and -help return before either mode runs.
				bool showGui = args.Length == 0;//引数が空か、-guiが付いていたらtrue
				//引数の解析
				for(int i = 0; i < args.Length; i += 1){
					// ToLower makes option names case-insensitive, and unknown tokens match no
					// case and are skipped. Options that take a value read it with args[++i], so
					// the loop moves past the value and does not treat it as another option.
					switch(args[i].ToLower()){
						case "-h":
						case "-help":
							Console.WriteLine(help);
							return;
						case "-gui":
							showGui = true;
							break;
						case "-beginnow":
							begin = DateTime.Now;
							break;
						case "-endnow":
							end = DateTime.Now;
							break;
						case "-delay":
							try{
								// TimeSpan.Parse reads the hh:mm:ss form shown in the help, for
								// example "00:30:00" for thirty minutes. Any caught parse error
								// prints a message and ends the program without running either
								// mode.
								delay = TimeSpan.Parse(args[++i]);
							}catch(FormatException e){
								Console.WriteLine("delayオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(OverflowException e){
								Console.WriteLine("delayオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("delayオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-delayminute":
							try{
								// The value is a whole number of minutes: "15" gives a TimeSpan of
								// 0 hours, 15 minutes and 0 seconds. A negative number gives a
								// negative delay, which the console mode skips because it only
								// waits when the delay is positive.
								int minute = int.Parse(args[++i]);
								try{
									delay = new TimeSpan(0, minute, 0);
								}catch(FormatException e){
									Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
									return;
								}catch(OverflowException e){
									Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
									return;
								}catch(ArgumentOutOfRangeException e){
									Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
									return;
								}
							}catch(OverflowException e){
								Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(FormatException e){
								Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("delayminuteオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-input":
							try{
								i += 1;
								// -input sets the start time and output name only when no earlier
								// option set them, so -begin or -output placed before -input wins,
								// while -begin after -input overwrites the creation time. A missing
								// file is refused, as it has no creation time to give.
								if(begin == DateTime.MinValue && !System.IO.File.Exists(args[i]))
									throw new System.IO.FileNotFoundException("入力ファイルが見つかりません。", args[i]);
								if(begin == DateTime.MinValue)
									begin = System.IO.File.GetCreationTime(args[i]);
								if(string.IsNullOrEmpty(outputPath))
									outputPath = System.IO.Path.ChangeExtension(args[i], ".txt");
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(UnauthorizedAccessException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(System.IO.PathTooLongException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(NotSupportedException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(System.IO.FileNotFoundException e){
								Console.WriteLine("inputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-output":
							try{
								outputPath = args[++i];
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("outputオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-freq":
							try{
								// The frequency is written in hertz, as in the help table, and the
								// getter turns it into a station ID. -freq and -station both write
								// stationID, so whichever comes last on the command line is used.
								int freq = int.Parse(args[++i]);
								DorteRa.Core.Radio.BeldevelMusicProgramGeter geter = new DorteRa.Core.Radio.BeldevelMusicProgramGeter();
								stationID = geter.FreqToArg(freq);
							}catch(OverflowException e){
								Console.WriteLine("freqオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(FormatException e){
								Console.WriteLine("freqオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("freqオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-station":
							try{
								stationID = args[++i];
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("stationオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-begin":
							try{
								// DateTime.Parse uses the current culture; a date with no time,
								// such as yyyy/MM/dd, gives midnight of that day. -begin and
								// -beginnow both write begin, so the later one wins.
								begin = DateTime.Parse(args[++i]);
							}catch(FormatException e){
								Console.WriteLine("beginオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("beginオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-end":
							try{
								end = DateTime.Parse(args[++i]);
							}catch(FormatException e){
								Console.WriteLine("endオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("endオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
						case "-length":
							try{
								length = TimeSpan.Parse(args[++i]);
							}catch(FormatException e){
								Console.WriteLine("lengthオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(OverflowException e){
								Console.WriteLine("lengthオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}catch(ArgumentOutOfRangeException e){
								Console.WriteLine("lengthオプションの表記が不正です。\r\n{0}", e.Message);
								return;
							}
							break;
					}
				}
				//足りない情報を補完する
				if(begin != DateTime.MinValue && end == DateTime.MinValue && length != TimeSpan.Zero){
					// The gap is filled only when exactly one end is set. For example, a begin of
					// 10:00 with a length of 01:30:00 gives an end of 11:30. When both ends are
					// set the length is ignored, and when neither is set nothing is derived.
					end = begin + length;
				}else if(begin == DateTime.MinValue && end != DateTime.MinValue && length != TimeSpan.Zero){
					begin = end - length;
				}
				//CUI
				if(!showGui){
					// The checks run in this order and stop at the first failure, so only one
					// problem is reported per run. A range passes only if it is positive and
					// shorter than 24 hours: 23:59:59 is accepted, while 24:00:00 is refused.
					if(string.IsNullOrEmpty(outputPath)){
						Console.WriteLine("出力先が指定されていません。");
						return;
					}else if(string.IsNullOrEmpty(stationID)){
						Console.WriteLine("取得局が指定されていません。");
						return;
					}else if(begin == DateTime.MinValue){
						Console.WriteLine("取得開始位置が指定されていません。");
						return;
					}else if(end == DateTime.MinValue){
						Console.WriteLine("取得終了位置が指定されていません。");
						return;
					}else if(begin >= end){
						Console.WriteLine("取得範囲が0かそれ以下に指定されています。");
						return;
					}else if((end - begin).TotalHours >= 24){
						Console.WriteLine("取得範囲が24時間以上で広すぎます。");
						return;
					}

					Console.WriteLine("取得範囲 : {0} - {1}", begin, end);
					Console.WriteLine("取得局 : {0}", stationID);
					// Thread.Sleep blocks the single main thread for the whole delay before any
					// data is fetched. The printed time tells the user when fetching will start.
					if(delay.TotalMilliseconds>0){
						Console.WriteLine("{0}まで取得待機中…", DateTime.Now + delay);
						System.Threading.Thread.Sleep(delay);
					}
					try{
						Console.WriteLine("-------------------------------------------------");
						// The text returned by SaveLyrics is printed between the separator lines.
						// An ApplicationException is reported here as 出力失敗, while any other
						// exception goes to the outer catch.
						Console.WriteLine(
							MainForm.SaveLyrics(
								outputPath,
								begin,
								end,
								stationID
							)
						);
						Console.WriteLine("-------------------------------------------------");
					}catch(ApplicationException e){
						Console.WriteLine("出力失敗\r\n{0}", e.Message);
					}
				}
				//GUI
				if(showGui){
					// The delay is never passed to the form, so it has no effect in GUI mode.
					Console.WriteLine(help);
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
					MainForm mainform = new MainForm();
					//開始時間
					try{
						// When only begin was given, EndTime is first set to the same time. Each
						// block has its own guard, so an ArgumentOutOfRangeException from a setter
						// stops only that block and leaves values set by the other block in place.
						mainform.BeginTime = begin;
						if(end == DateTime.MinValue)
							mainform.EndTime = begin;
					}catch(ArgumentOutOfRangeException){
					}
					//終了時間
					try{
						mainform.EndTime = end;
						if(begin == DateTime.MinValue)
							mainform.BeginTime = end;
					}catch(ArgumentOutOfRangeException){
					}
					// The station ID and output path are handed over even when empty, so the form
					// starts with whatever the command line gave.
					mainform.StationId = stationID;
					mainform.OutputPath = outputPath;
					Application.Run(mainform);
				}
			}catch(Exception e){
				// This catch also receives errors that the inner handlers do not list. One example
				// is reading a missing option value past the end of args, which is printed and
				// written to the log.
				Console.WriteLine(e);
				DorteRa.Core.MyApplication.WriteLog(e);
			}
		}
	}
}
