namespace DorteRa.Core { 
    /// <summary>
    /// 変更種
    /// </summary>
    public enum DictionaryChangedType {
        /// <summary>
        /// 全消去された
        /// </summary>
        Clear = 0,
        /// <summary>
        /// 追加された
        /// </summary>
        ItemAdded = 1,
        /// <summary>
        /// 削除された
        /// </summary>
        ItemRemoved = 2,
        /// <summary>
        /// 変更された
        /// </summary>
        ItemChanged = 4,
    }
}
