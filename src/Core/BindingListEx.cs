/*
 * A BindingList that can reject duplicate and null elements on insert and replace, and lets
 * ItemAdding handlers silently cancel either one. After each ListChanged it raises ListChangedEx,
 * whose args also carry the affected element. SetItem and RemoveItem save the outgoing element in
 * _oldItem before calling the base method. The base method raises ListChanged synchronously, and
 * OnListChanged reads and clears that field, so replaced and removed elements reach the
 * ItemChanged and ItemDeleted args. OnListChanged is sealed, so subclasses hook OnListChangedEx
 * instead.
 */
namespace DorteRa.Core {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// リストの追加を拒否する実装を追加したBindingList
    /// </summary>
    public class BindingListEx<T> : BindingList<T> {
        /// <summary>
        /// 重複を許可するかどうか
        /// </summary>
        public bool AllowDuplicate { get; private set; }

        /// <summary>
        /// null実装をしていいかどうか
        /// </summary>
        public bool AllowNullItem { get; private set; }

        #region アイテム追加拒否イベント定義

        /// <summary>
        /// アイテム追加拒否イベント定義
        /// </summary>
        public event ItemAddingEventHandler<T> ItemAdding;

        /// <summary>
        /// 変更前のアイテムを変更通知用にとっておく
        /// </summary>
        T _oldItem;


        #endregion

        #region 変更情報用イベント定義

        /// <summary>
        /// Thisの変更を伝えるイベント定義
        /// </summary>
        public event ListChangedExEventHandler<T> ListChangedEx;

        #endregion

        /// <summary>
        /// BindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        public BindingListEx() {
            // With both flags true, inserts and replacements are checked only by the ItemAdding
            // handlers.
            this.AllowDuplicate = true;
            this.AllowNullItem = true;
        }

        /// <summary>
        /// 指定した重複許可設定でBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可</param>
        public BindingListEx(bool allowDuplicate) {
            this.AllowDuplicate = allowDuplicate;
            this.AllowNullItem = true;
        }

        /// <summary>
        /// 指定した重複許可、null許可設定でBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可するかどうか</param>
        /// <param name="allowNullItem">アイテムにnullを実装できるかどうか</param>
        public BindingListEx(bool allowDuplicate, bool allowNullItem) {
            this.AllowDuplicate = allowDuplicate;
            this.AllowNullItem = allowNullItem;
        }

        /// <summary>
        /// 指定したリストから BindingList&lt;T> の新しいインスタンスを初期化します。
        /// </summary>
        public BindingListEx(IEnumerable<T> collection) {
            this.AllowDuplicate = true;
            this.AllowNullItem = true;
            // No handler can be attached yet, so ItemAdding never cancels here, but an element
            // that fails the duplicate or null check throws out of the constructor.
            AddRange(collection);
        }

        /// <summary>
        /// 指定した重複許可か、指定したリストから初期化します
        /// </summary>
        /// <param name="allowDuplicate">重複を許可するかどうか</param>
        public BindingListEx(bool allowDuplicate, IEnumerable<T> collection) {
            this.AllowDuplicate = allowDuplicate;
            this.AllowNullItem = true;
            AddRange(collection);
        }

        /// <summary>
        /// 指定した重複許可、null許可設定で、指定したリストから初期化します
        /// </summary>
        /// <param name="allowDuplicate">重複を許可するかどうか</param>
        /// <param name="allowNullItem">アイテムにnullを実装できるかどうか</param>
        public BindingListEx(bool allowDuplicate, bool allowNullItem, IEnumerable<T> collection) {
            this.AllowDuplicate = allowDuplicate;
            this.AllowNullItem = allowNullItem;
            AddRange(collection);
        }

        /// <summary>
        /// アイテムのコレクションを実装します。
        /// </summary>
        public void AddRange(IEnumerable<T> collection) {
            if(collection == null) { throw new ArgumentNullException("collection"); }
            // Each element goes through Add and InsertItem, so each one is checked and raises its
            // own ItemAdded; an exception partway leaves the earlier elements in the list.
            foreach(var item in collection) {
                this.Add(item);
            }
        }

        /// <summary>
        /// 現在のコレクションをListに変換
        /// </summary>
        public List<T> ToList() {
            var list = new List<T>();
            list.AddRange(this);
            return list;
        }

        /// <summary>
        /// 現在のコレクションを配列に変換
        /// </summary>
        public T[] ToArray() {
            return ToList().ToArray();
        }

        #region オーバーライド

        /// <summary>
        /// 指定されたインデックスの位置に要素を挿入します。
        /// </summary>
        protected override void InsertItem(int index, T item) {
            // 重複を許可しない設定IndexOfが返ってきたらエラー
            if(!this.AllowDuplicate && this.IndexOf(item) >= 0) {
                // IndexOf uses the default equality comparer of T, so for a reference type that
                // does not override Equals, only the same instance counts as a duplicate.
                throw new ArgumentException("item");
            }

            // ヌルを許可しない設定でヌルな：
            if(!this.AllowNullItem && item == null) {
                throw new ArgumentNullException("item");
            }

            // 追加拒否イベント
            if(!OnItemAdding(item)) { return; }

            // A cancelled insert returns before this line, so the element is dropped without any
            // exception and no ListChanged or ListChangedEx is raised.
            base.InsertItem(index, item);

            return;
        }

        /// <summary>
        /// 指定されたインデックスに記憶された要素の値を要素を置換します。
        /// </summary>
        protected override void SetItem(int index, T item) {
            // 重複を許可しない設定IndexOfが返ってきたらエラー
            if(!this.AllowDuplicate && this.IndexOf(item) >= 0 && this.IndexOf(item) != index) {
                // The item already stored at this index is not a duplicate of itself.
                throw new ArgumentException("item");
            }

            // ヌルを許可しない設定でヌルなら；
            if(!this.AllowNullItem && item == null) {
                // The duplicate check above skips the element's own slot: in [a, b], setting index
                // 1 to b passes because IndexOf(b) is 1, while setting it to a throws because
                // IndexOf(a) is 0.
                throw new ArgumentNullException("item");
            }

            // 追加拒否イベント
            if(!OnItemAdding(item)) { return; }

            // 変更用に今の位置のを保存しておく
            _oldItem = this[index];

            // 入れ替え
            base.SetItem(index, item);
        }

        /// <summary>
        /// 指定されたインデックスを持つ要素を List&lt;T&gt; から削除します。
        /// </summary>
        protected override void RemoveItem(int index) {
            // 変更用に今の位置のを保存しておく
            _oldItem = this[index];

            // As in SetItem, _oldItem must be set before this call, because the base method raises
            // ItemDeleted at once and OnListChanged reports the saved element as the removed one.
            base.RemoveItem(index);
        }

        /// <summary>
        /// List から全ての要素を削除します。
        /// </summary>
        protected override void ClearItems() {
            // The base method raises a single Reset, so ListChangedEx reports no removed elements.
            base.ClearItems();
        }

        /// <summary>
        /// 配下の要素に変更が加えられたときに発生します。
        /// </summary>
        protected sealed override void OnListChanged(ListChangedEventArgs e) {
            // Plain ListChanged subscribers run first, and ListChangedEx follows only after they
            // return.
            base.OnListChanged(e);

            var oldItem = _oldItem;
            // Clearing the field here keeps a stale element out of later events, such as an
            // ItemChanged raised by an element's own property change.
            _oldItem = default(T);

            ListChangedExEventArgs<T> args = null;

            switch(e.ListChangedType) {
                // リストが全取得されたとき
                case ListChangedType.Reset:
                    args = new ListChangedExEventArgs<T>(ListChangedType.Reset);
                    break;
                // アイテムが追加されたとき
                case ListChangedType.ItemAdded:
                    // NewIndex is the insertion position, so the new element is read back from the
                    // list.
                    args = new ListChangedExEventArgs<T>(this[e.NewIndex], e.NewIndex, ListChangedType.ItemAdded);
                    break;
                // アイテムが変更されたとき
                case ListChangedType.ItemChanged:
                    // A descriptor is present when an element reports one of its own property
                    // changes; a replacement made through SetItem arrives without one and carries
                    // the old element instead.
                    if(e.PropertyDescriptor != null) {
                        args = new ListChangedExEventArgs<T>(this[e.NewIndex], e.NewIndex, ListChangedType.ItemChanged, e.PropertyDescriptor);
                    } else {
                        args = new ListChangedExEventArgs<T>(this[e.NewIndex], e.NewIndex, oldItem, ListChangedType.ItemChanged);
                    }
                    break;
                // アイテムが取り除かれたとき
                case ListChangedType.ItemDeleted:
                    // The element is already gone from the list, so the one saved by RemoveItem is
                    // reported, with NewIndex set to the position it had.
                    args = new ListChangedExEventArgs<T>(oldItem, e.NewIndex, ListChangedType.ItemDeleted);
                    break;
            }

            if(args == null) {
                // Only Reset, ItemAdded, ItemChanged and ItemDeleted build args; any other change
                // type, such as ItemMoved, reaches this throw.
                throw new Exception("argsが作成されませんでした。ありえない");
            }

            // イベント
            OnListChangedEx(args);
        }

        #endregion


        #region イベント

        /// <summary>
        /// ListChangedEx関連イベント呼び出し
        /// </summary>
        /// <seealso cref="ListChangedEx"/>
        protected virtual void OnListChangedEx(ListChangedExEventArgs<T> e) {
            if(ListChangedEx != null) {
                ListChangedEx(this, e);
            }
        }


        /// <summary>
        /// ItemAdding関連イベント呼び出し
        /// </summary>
        /// <seealso cref="ItemAdding"/>
        /// <returns>falseで拒否されました</returns>
        protected virtual bool OnItemAdding(T item) {
            // All handlers share one args object, so the last handler to write Cancel decides the
            // outcome; with no handlers, every element is accepted.
            if(this.ItemAdding != null) {
                var args = new ItemAddingEventArgs<T>(item);
                this.ItemAdding(this, args);
                if(args.Cancel) {
                    // 拒否
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
