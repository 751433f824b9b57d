namespace DorteRa.Core {
    using System;

    /// <summary>
    /// プラグインとして読み込むクラスに設定する属性
    /// </summary>
    /// <seealso cref="PluginLoader{TPlugin}"/>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluginAttribute : Attribute {
        /// <summary>
        /// プラグインの表示名
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// プラグインの説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 表示名を使用してPluginAttributeクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="title">プラグインの表示名</param>
        public PluginAttribute(string title) {
            this.Title = title;
        }

        /// <summary>
        /// 型に設定されたプラグインの表示名を取得します。
        /// </summary>
        /// <param name="type">プラグインの型</param>
        /// <returns>属性の表示名。属性が無い型は型名</returns>
        public static string GetPluginTitle(Type type) {
            var attributes = (PluginAttribute[])type.GetCustomAttributes(typeof(PluginAttribute), false);
            return attributes.Length > 0 ? attributes[0].Title : type.Name;
        }
    }
}
