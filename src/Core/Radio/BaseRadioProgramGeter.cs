/*
 * Holds the shared logic for program sources. GetProgram builds on the abstract GetPrograms and
 * returns the programme that is on air at a given moment. BaseRadioProgramGeter2 adds overloads
 * that also report how long the fetched data stays valid. It computes that expiry through the
 * abstract GetExpirationDate and then delegates to the one-argument versions, so a subclass
 * supplies only GetPrograms, GetExpirationDate, EditRadioStation and FreqToArg.
 */
using System;
using System.Windows.Forms;

namespace DorteRa.Core.Radio
{
    /// <summary>
    /// IRadioProgramGeterのBaseとなる抽象クラスです。
    /// IRadioProgramGeterの実装に必要な共通機能を提供します。
    /// </summary>
    public abstract class BaseRadioProgramGeter : IRadioProgramGeter
    {

        /// <summary>
        /// 放送局のIDとDateTimeによって、番組情報の配列を返します。
        /// </summary>
        /// <param name="arg">放送局のIDです。</param>
        /// <param name="date">DateTimeです</param>
        /// <returns>放送局のIDとAPIによってはDateTimeから特定できる配列です。</returns>
        public abstract RadioProgram[] GetPrograms(string arg, DateTime date);

        /// <summary>
        /// 放送局のIDとDateTimeによって、有効な番組情報を返します。
        /// </summary>
        /// <param name="arg">放送局のIDです。</param>
        /// <param name="date">番組を捜索する時刻です。</param>
        /// <returns>放送局のIDとDateTimeで特定できる番組情報</returns>
        public RadioProgram GetProgram(string arg, DateTime date)
        {
            // Looks first in the list for the day of date. A programme matches when date falls in
            // its half-open range, with Begin included and End excluded.
            RadioProgram[] ps = GetPrograms(arg, date);
            foreach (RadioProgram p in ps)
            {
                // A programme ending exactly at date does not match, so at a boundary the
                // programme that starts then is chosen.
                if (date >= p.Begin && date < p.End)
                {
                    return p;
                }
            }
            // Falls back to the previous day's list, so a programme that began before midnight and
            // is still running at date can be found.
            ps = GetPrograms(arg, date.AddDays(-1));
            foreach (RadioProgram p in ps)
            {
                if (date >= p.Begin && date < p.End)
                {
                    return p;
                }
            }
            // Null means neither day's list covers date.
            return null;
        }


        /// <summary>
        /// APIで定められた編集を行います。
        /// </summary>
        /// <param name="dialogOwner">設定MODALDIALOGのオーナーを指定するインターフェイスです。</param>
        /// <param name="arg">変更後の設定です。</param>
        /// <returns>設定した場合はOKを、設定せずに終了した場合はCancelを返します。</returns>
        public abstract DialogResult EditRadioStation(IWin32Window dialogOwner, ref string arg);



        /// <summary>
        /// 周波数からの引数への変換を行います。
        /// </summary>
        /// <param name="freq">周波数をHz単位で指定します。</param>
        /// <returns>番組情報の検索に使う情報です。nullを返すことがあります。</returns>
        /// <remarks>受信周波数の冠替え周波数を指定することを前提としています。</remarks>
        public abstract string FreqToArg(int freq);
    }

    /// <summary>
    /// IRadioProgramGeter2のBaseとなる抽象クラスです。
    /// IRadioProgramGeter2の実装に必要な共通機能を提供します。
    /// </summary>
    public abstract class BaseRadioProgramGeter2 : BaseRadioProgramGeter,IRadioProgramGeter2
    { 
        /// <summary>
        /// 引数で指定された情報を放送局のIDとDateTimeによって、番組情報の配列を返します。
        /// </summary>
        /// <param name="arg">放送局のIDです。</param>
        /// <param name="date">番組放送日時です。</param>
        /// <param name="expirationDate">その番組情報の期限です。</param>
        /// <returns>放送局のIDとDateTimeによって、番組情報の配列を返します。</returns>
        public RadioProgram[] GetPrograms(string arg, DateTime date,out DateTime expirationDate)
        {
            // The expiry is computed from date alone, before fetching, so it does not depend on
            // what GetPrograms returns.
            expirationDate = GetExpirationDate(date);
            return GetPrograms(arg, date);
        }

        /// <summary>
        /// IRadioProgramGeter2においての期限を返します。
        /// </summary>
        /// <param name="date">番組放送日時です。</param>
        /// <returns>番組情報の期限を返します。</returns>
        public abstract DateTime GetExpirationDate(DateTime date);




        /// <summary>
        /// 放送局のIDとDateTimeによって、有効な番組情報を返します。
        /// </summary>
        /// <param name="arg">放送局のIDです。</param>
        /// <param name="date">番組を捜索する時間です。</param>
        ///  <param name="expirationDate">その番組情報の期限です。</param>
        /// <returns>放送局のIDとDateTimeで特定できる番組情報</returns>
        public RadioProgram GetProgram(string arg, DateTime date, out DateTime expirationDate)
        {
            // Same pattern as the array overload: the expiry depends only on date, and the lookup
            // reuses the two-day search in the base GetProgram.
            expirationDate =  GetExpirationDate(date);
            return GetProgram(arg, date);
        }
    }
}
