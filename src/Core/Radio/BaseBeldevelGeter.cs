/*
 * Supplies the station table and settings behaviour shared by the program sources built on this
 * base class. A fixed list pairs each broadcast frequency in Hz with a display name and the ID
 * string that later serves as the request argument. FreqToArg turns a tuned frequency into that ID
 * by exact match. EditRadioStation lets the user choose an ID in a modal dialog and hands it back
 * through the ref argument. Fetching and expiry stay abstract, inherited from
 * BaseRadioProgramGeter2, so concrete subclasses only add those.
 */
using System;
using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// mufi関連の取得の基底となるクラスです。
    /// </summary>
    /// <remarks>あるクラスのプロパティのプロパティをpropertyGridなどで表示するには具象クラスでなければなりません。
    /// このクラスにより、プラグインインストール画面などで一括で表示できるようになります。</remarks>
    public abstract class BaseBeldevelGeter:BaseRadioProgramGeter2
    {
        /// <summary>
        /// One row of the station table: the frequency used for lookup, a display name, and the ID
        /// that becomes the request argument.
        /// </summary>
        public class BeldevelStation
        {

            /// <summary>
            /// Frequency in Hz, compared for exact equality in FreqToArg, so a value that differs
            /// by even 1 Hz finds no station.
            /// </summary>
            public int Freq
            {
                get;
                set;

            }
            public string Name
            {
                get;
                set;

            }
            public string ID
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Shared by every instance, since it is static. AM entries are written in Hz (954000 is
        /// 954 kHz) and FM entries likewise (80000000 is 80.0 MHz), matching the Hz unit that
        /// FreqToArg expects.
        /// </summary>
        internal static BeldevelStation[] _stations = new[] { 
            new BeldevelStation(){
             Freq=558000,
              Name="ラジオ関西",
          ID="RADIO-KANSAI"
          },
            new BeldevelStation(){
             Freq=954000,
              Name="TBSラジオ",
          ID="TBS-RADIO"
          
          },
            new BeldevelStation(){
             Freq=1008000,
              Name="ABCラジオ",
          ID="ABC-RADIO"
          
          },
            new BeldevelStation(){
             Freq=1134000,
              Name="文化放送",
          ID="BUNCAHOUSOU"
          
          },
            new BeldevelStation(){
             Freq=1143000,
              Name="KBS京都",
          ID="KBSKYOTO"
          },
            new BeldevelStation(){
             Freq=1179000,
              Name="MBSラジオ",
          ID="MBS-RADIO"
          },
            new BeldevelStation(){
             Freq=1242000,
              Name="ニッポン放送",
          ID="NIPPONHOUSOU"
          },
            new BeldevelStation(){
             Freq=1314000,
              Name="ラジオ大阪",
          ID="RADIO-OSAKA"
          },
            new BeldevelStation(){
             Freq=1422000,
              Name="ラジオ日本",
          ID="RADIO-NIPPON"
          },
            new BeldevelStation(){
            Freq=76100000,
            Name="Inter-FM",
            ID="INTERFM"
          },
            new BeldevelStation(){
            Freq=76500000,
            Name="FM-COCOLO",
            ID="COCOLO"
          },
            new BeldevelStation(){
            Freq=78000000,
            Name="BayFM",
            ID="BAY-FM"
          },
            new BeldevelStation(){
            Freq=79500000,
            Name="NACK5",
            ID="NACK5"
          },
            new BeldevelStation(){
            Freq=80000000,
            Name="TOKYO FM",
            ID="TFM"
          },
            new BeldevelStation(){
            Freq=80200000,
            Name="FM802",
            ID="FM802"
          },
            new BeldevelStation(){
            Freq=81300000,
            Name="J-WAVE",
            ID="JWAVE"
          },
            new BeldevelStation(){
            Freq=84700000,
            Name="FMヨコハマ",
            ID="FMYOKOHAMA"
          },
            new BeldevelStation(){
            Freq=85100000,
            Name="FM-OOSAKA",
            ID="OOSAKA"
          },
            new BeldevelStation(){
            Freq=89400000,
            Name="α-STATION",
            ID="ALPHA"
          },
            new BeldevelStation(){
            Freq=89900000,
            Name="Kiss-FM KOBE",
            ID="Kiss-fm"
          }
          };

        /// <summary>
        /// APIで定められた編集を行います。
        /// </summary>
        /// <param name="dialogOwner">設定MODALDIALOGのオーナーを指定するインターフェイスです。</param>
        /// <param name="arg">変更後の設定です。</param>
        /// <returns>設定した場合はOKを、設定せずに終了した場合はCancelを返します。</returns>
        public override DialogResult EditRadioStation(IWin32Window dialogOwner, ref string arg)
        {


            // The dialog is created with this instance and disposed when the using block ends,
            // whichever way it closes.
            using (BeldevelDialog p = new BeldevelDialog(this))
            {
                // Seeds the dialog with the current setting so the user starts from the existing
                // choice.
                p.SelectID = arg;

                if (DialogResult.OK == p.ShowDialog(dialogOwner))
                {
                    // The ref argument is overwritten only on OK, so cancelling leaves the
                    // caller's value untouched.
                    arg = p.SelectID;
                    return DialogResult.OK;
                }
                else
                {
                    // Any result other than OK, including closing the window, is reported as
                    // Cancel.
                    return DialogResult.Cancel;
                }
            }

        }


        /// <summary>
        /// 周波数からの引数への変換を行います。
        /// </summary>
        /// <param name="freq">周波数をHz単位で指定します。</param>
        /// <returns>番組情報の検索に使う情報です。nullを返すことがあります。</returns>
        /// <remarks>受信周波数の冠替え周波数を指定することを前提としています。</remarks>
        public override string FreqToArg(int freq)
        {
            // Array.Find returns the first station whose Freq equals freq, or null. For example,
            // 80000000 yields the entry whose ID is "TFM", while an unlisted frequency such as
            // 80100000 finds nothing and null is returned.
            BeldevelStation s = Array.Find<BeldevelStation>(_stations, x => x.Freq == freq);
            if (s == null)
            {
                return null;
            }
            else
            {
                return s.ID;
            }
        }
    }
}
