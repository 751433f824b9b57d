namespace DorteRa.Core.Radio {
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// DorteRa.Radioから呼び出されるプログラム取得用クラスのインターフェイス
    /// </summary>
    public interface IRadioProgramGeter {
        /// <summary>
        /// プログラムを取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="date">プログラム取得基準日時</param>
        RadioProgram[] GetPrograms(string arg, DateTime date);

        /// <summary>
        /// プログラムを取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="date">プログラム取得基準日時</param>
        RadioProgram GetProgram(string arg, DateTime date);

        /// <summary>
        /// 局編集ダイアログを表示します
        /// </summary>
        /// <param name="dialogOwner">親ウインドウ</param>
        /// <param name="arg">引数</param>
        /// <returns>OKが押されたかどうか</returns>
        DialogResult EditRadioStation(IWin32Window dialogOwner, ref string arg);

        /// <summary>
        /// FM放送の周波数をこのクラスの局取得用文字列に変換します
        /// </summary>
        /// <param name="freq">周波数（kHz）</param>
        /// <returns>周波数の割当のない場合はnullを返します。</returns>
        string FreqToArg(int freq);
    }

    /// <summary>
    /// An extended contract whose overloads also report how long the returned schedule stays valid,
    /// so callers can tell when to fetch it again. Implementers must also provide every member of
    /// the base interface.
    /// </summary>
    public interface IRadioProgramGeter2 : IRadioProgramGeter {
        /// <summary>
        /// プログラムを取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="date">プログラム取得基準日時</param>
        /// <param name="expirationDate">このプログラムの有効期限</param>
        RadioProgram[] GetPrograms(string arg, DateTime date, out DateTime expirationDate);

        /// <summary>
        /// プログラムを取得
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="date">プログラム取得基準日時</param>
        /// <param name="expirationDate">このプログラムの有効期限</param>
        RadioProgram GetProgram(string arg, DateTime date, out DateTime expirationDate);
    }
}
