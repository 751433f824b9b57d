namespace DorteRa.Core {
    using System;

    /// <summary>
    /// 呼び出し元が処理することを想定した例外の基底クラスです。
    /// </summary>
    public class CheckedException : ApplicationException {
        /// <summary>
        /// CheckedExceptionクラスの新しいインスタンスを初期化します。
        /// </summary>
        public CheckedException() {
        }

        /// <summary>
        /// 原因となった例外を使用して新しいインスタンスを初期化します。メッセージは原因の例外のものです。
        /// </summary>
        /// <param name="err">原因となった例外</param>
        public CheckedException(Exception err)
            : base(err.Message, err) {
        }

        /// <summary>
        /// メッセージを使用して新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="mess">メッセージ</param>
        public CheckedException(string mess)
            : base(mess) {
        }

        /// <summary>
        /// メッセージと原因となった例外を使用して新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="mess">メッセージ</param>
        /// <param name="err">原因となった例外</param>
        public CheckedException(string mess, Exception err)
            : base(mess, err) {
        }
    }
}
