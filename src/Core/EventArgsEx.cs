namespace DorteRa.Core {
    using System;
    using System.ComponentModel;

    /// <summary>
    /// アイテムに関連するイベントのデータを子クラスに提供します。
    /// </summary>
    public class ItemEventArgs<T> : EventArgs {
        /// <summary>
        /// アイテム
        /// </summary>
        public T Item { get; protected set; }

        #region constructors
        /// <summary>
        /// The parameterless constructor leaves Item at default(T), for subclasses that set it
        /// themselves.
        /// </summary>
        public ItemEventArgs() {
        }

        /// <summary>
        /// アイテムを使用してItemEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="item">イベントの原因となるアイテム。</param>
        public ItemEventArgs(T item) {
            this.Item = item;
        }
        #endregion
    }

    /// <summary>
    /// リストに含めるアイテムの追加を拒否するイベントのデータを子クラスに提供します。
    /// </summary>
    public class ItemAddingEventArgs<T> : CancelEventArgs {
        /// <summary>
        /// アイテム
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// アイテムを使用してItemEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="item">イベントの原因となるアイテム。</param>
        public ItemAddingEventArgs(T item) {
            // Handlers set Cancel to true to reject the item; BindingListEx then skips the insert
            // or replacement without an error.
            this.Item = item;
        }
    }

    /// <summary>
    /// BindingList&gt;Tの情報変更
    /// </summary>
    /// <seealso cref="System.ComponentModel.ListChangedEventArgs"/>
    public class ListChangedExEventArgs<T> : ItemEventArgs<T> {
        /// <summary>
        /// 変更前の値
        /// </summary>
        public T OldItem { get; protected set; }

        /// <summary>
        /// アイテムの変更されたインデックスまたはコレクションをリセットする必要がある場合は-1
        /// </summary>
        public int NewIndex { get; protected set; }

        /// <summary>
        /// リストの変更の種類
        /// </summary>
        public System.ComponentModel.ListChangedType ListChangedType { get; protected set; }

        /// <summary>
        /// ListChangedTypeがPropertyDescriptorAdded、PropertyDescriptorDeleted、またはPropertyDescriptorChangedの時、変更されたスキーマ情報の説明
        /// </summary>
        public PropertyDescriptor PropertyDescriptor { get; protected set; }

        /// <summary>
        /// ListChangedExEventArgsクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <remarks>ListChangedType.Reset/SortSuccessを使用</remarks>
        /// <param name="type">ListChangedType.Reset/SortSuccessを使用</param>
        public ListChangedExEventArgs(ListChangedType type) {
            // Item : null
            // OldItem : null
            this.NewIndex = -1;
            // NewIndex is -1 here, which marks the event as whole-list, such as a Reset. The other
            // constructors chain through this one and then overwrite the index.
            this.ListChangedType = type;
        }

        /// <summary>
        /// リストの1つのアイテムに対する変更を表すクラス
        /// </summary>
        /// <param name="item">変更されたアイテム。</param>
        /// <param name="index">変更されたアイテムのインデックス。</param>
        /// <param name="type">変更の種類を表す ListChangedType 値のいずれか</param>
        public ListChangedExEventArgs(T item, int index, ListChangedType type) : this(type) {
            this.Item = item;
            this.NewIndex = index;
            // This assignment repeats the one done by the chained constructor; the values are the
            // same.
            this.ListChangedType = type;
        }

        /// <summary>
        /// リストの1つのアイテムに対する変更を表すクラス
        /// </summary>
        /// <param name="item">変更されたアイテム。</param>
        /// <param name="index">変更されたアイテムのインデックス。</param>
        /// <param name="type">変更の種類を表す ListChangedType 値のいずれか</param>
        /// <remarks>Typeが変更された時専用コンストラクタ</remarks>
        public ListChangedExEventArgs(T item, int index, ListChangedType type, PropertyDescriptor propertyDescriptor) : this(item, index, type) {
            // Only ItemChanged events caused by a property change carry a descriptor; replacements
            // use the old-item constructor instead.
            this.PropertyDescriptor = propertyDescriptor;
        }

        /// <summary>
        /// リストの1つのアイテムに対する変更を表すクラス
        /// </summary>
        /// <param name="item">変更されたアイテム。</param>
        /// <param name="index">変更されたアイテムのインデックス。</param>
        /// <param name="oldItem">変更前のアイテム。</param>
        /// <param name="type">変更の種類を表す ListChangedType 値のいずれか</param>
        public ListChangedExEventArgs(T item, int index, T oldItem, ListChangedType type) : this(item, index, type) {
            // For deletions BindingListEx passes the removed element as Item, not as OldItem;
            // OldItem is set only on a replacement.
            this.OldItem = oldItem;
        }
    }
}
