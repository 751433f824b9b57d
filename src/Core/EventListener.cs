namespace DorteRa.Core {
    using System.ComponentModel;

    /// <summary>
    /// リストに含めるアイテムの追加を拒否するイベントを処理します。
    /// </summary>
    public delegate void ItemAddingEventHandler<T>(object sender, ItemAddingEventArgs<T> e);

    /// <summary>
    /// アイテムに関連するイベントを処理します。
    /// </summary>
    public delegate void ItemEventHandler<T>(object sender, ItemEventArgs<T> e);

    /// <summary>
    /// BindingList&lt;T>で変更されたイベントを公開します。
    /// </summary>
    public delegate void ListChangedExEventHandler<T>(object sender, ListChangedExEventArgs<T> e);
}
