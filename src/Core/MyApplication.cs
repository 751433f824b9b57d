/*
 * Holds shared helpers; WriteLog appends a timestamped exception record to a log file.
 */
namespace DorteRa.Core {
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// アプリケーション共通の処理
    /// </summary>
    public static class MyApplication {
        /// <summary>
        /// 時刻と例外の内容を実行ファイルのフォルダのerror.logに追記します。
        /// </summary>
        /// <param name="e">記録する例外</param>
        public static void WriteLog(Exception e) {
            // Each call opens, appends to and closes the file, creating it when absent; the
            // exception's ToString includes its type, message and stack trace.
            File.AppendAllText(Path.Combine(Application.StartupPath, "error.log"),
                DateTime.Now + Environment.NewLine + e + Environment.NewLine, Encoding.UTF8);
        }
    }
}
