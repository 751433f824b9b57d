/*
 * Wraps a Dictionary so that each write through the indexer, each Clear and each removal through
 * OnRemove raises DictionaryChanged after the change is made. The event carries the key and
 * whether the change was an add, a change, a removal or a clear. Reads go straight to the inner
 * dictionary and raise nothing. Removal is protected, so only subclasses can delete keys.
 */
namespace DorteRa.Core {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 変更を通知するDictionary
    /// </summary>
    public class HookDictionary<TKey, TValue> {
        /// <summary>
        /// Dictionaryの変更を処理します。
        /// </summary>
        public delegate void DictionaryChangedEventHandler(object sender, DictionaryChangedEventArgs e);

        /// <summary>
        /// Dictionaryの変更のデータ
        /// </summary>
        public class DictionaryChangedEventArgs : EventArgs {
            /// <summary>
            /// 変更されたキー。全消去の時はdefault(TKey)
            /// </summary>
            public TKey Key { get; private set; }

            /// <summary>
            /// 変更種
            /// </summary>
            public DictionaryChangedType Type { get; private set; }

            /// <summary>
            /// キーと変更種を使用して新しいインスタンスを初期化します。
            /// </summary>
            public DictionaryChangedEventArgs(TKey key, DictionaryChangedType type) {
                this.Key = key;
                this.Type = type;
            }
        }

        /// <summary>
        /// 追加、変更、削除、全消去の後に発生します。
        /// </summary>
        public event DictionaryChangedEventHandler DictionaryChanged;

        Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// 指定したキーに関連付けられた値。設定すると追加か変更を通知します。
        /// </summary>
        public virtual TValue this[TKey key] {
            get { return _dictionary[key]; }
            set {
                // The kind is decided before storing, because after the assignment the key always
                // exists; setting an existing key, even to the same value, reports ItemChanged.
                var type = _dictionary.ContainsKey(key) ? DictionaryChangedType.ItemChanged : DictionaryChangedType.ItemAdded;
                _dictionary[key] = value;
                OnDictionaryChanged(new DictionaryChangedEventArgs(key, type));
            }
        }

        /// <summary>
        /// 指定したキーが含まれているかどうか
        /// </summary>
        public bool ContainsKey(TKey key) {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// すべてのキーと値を削除し、default(TKey)をキーとして全消去を通知します。
        /// </summary>
        public void Clear() {
            _dictionary.Clear();
            // Unlike OnRemove, Clear reports even when the dictionary was already empty.
            OnDictionaryChanged(new DictionaryChangedEventArgs(default(TKey), DictionaryChangedType.Clear));
        }

        /// <summary>
        /// 指定したキーの値を削除し、削除を通知します。
        /// </summary>
        /// <returns>削除した場合はtrue</returns>
        protected bool OnRemove(TKey key) {
            // A missing key returns false and raises no event.
            if(!_dictionary.Remove(key)) { return false; }
            OnDictionaryChanged(new DictionaryChangedEventArgs(key, DictionaryChangedType.ItemRemoved));
            return true;
        }

        /// <summary>
        /// DictionaryChangedイベント呼び出し
        /// </summary>
        protected virtual void OnDictionaryChanged(DictionaryChangedEventArgs e) {
            // Handlers run synchronously on the caller's thread, after the change, so they see the
            // new state.
            if(DictionaryChanged != null) {
                DictionaryChanged(this, e);
            }
        }
    }
}
