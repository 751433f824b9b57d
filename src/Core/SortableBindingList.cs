/*
 * Adds IBindingList sorting by one property to BindingListEx. ApplySortCore records the property
 * and direction, sorts the inner list in place with PropertyComparer, and raises a Reset. The
 * OnListChangedEx override sorts again after each addition and after each change that touches the
 * sort property, then forwards every change to ListChangedExSorted. Whether the list counts as
 * sorted depends only on whether a sort property is stored. When a subclass sets LockSort, sorting
 * support is reported as off, and the string ApplySort and RemoveSort throw.
 */
namespace DorteRa.Core {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// ソートに対応したBindingList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SortableBindingList<T> : BindingListEx<T> {

        /// <summary>
        /// Holds Ascending, the enum's zero value, until a sort is applied.
        /// </summary>
        ListSortDirection _sortDirectionCore;
        PropertyDescriptor _sortPropertyCore;

        public bool LockSort { get; protected set; }

        public ListSortDirection SortDirection { get { return this.SortDirectionCore; } }
        public PropertyDescriptor SortProperty { get { return this.SortPropertyCore; } }

        /// <summary>
        /// 関連イベント
        /// </summary>
        public event ListChangedExEventHandler<T> ListChangedExSorted;

        /// <summary>
        /// SortableBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        public SortableBindingList() {
        }

        /// <summary>
        /// 指定したリストからSortableBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        public SortableBindingList(IEnumerable<T> collection)
            : base(collection) {
        }

        /// <summary>
        /// 指定した重複許可設定でBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可</param>
        public SortableBindingList(bool allowDuplicate)
            : base(allowDuplicate) {
        }

        /// <summary>
        /// 指定した重複許可、null許可設定でBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可するかどうか</param>
        /// <param name="allowNullItem">アイテムにnullを実装できるかどうか</param>
        public SortableBindingList(bool allowDuplicate, bool allowNullItem)
            : base(allowDuplicate, allowNullItem) {
        }

        /// <summary>
        /// 指定した重複許可設定で、指定したリストからBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可</param>
        public SortableBindingList(bool allowDuplicate, IEnumerable<T> collection)
            : base(allowDuplicate, collection) {
        }

        /// <summary>
        /// 指定した重複許可、null許可設定で、指定したリストからBindingList&lt;T>の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="allowDuplicate">重複を許可するかどうか</param>
        /// <param name="allowNullItem">アイテムにnullを実装できるかどうか</param>
        public SortableBindingList(bool allowDuplicate, bool allowNullItem, IEnumerable<T> collection)
            : base(allowDuplicate, allowNullItem, collection) {
        }

        #region オーバーライド

        /// <summary>
        /// 並べ替ええるか
        /// </summary>
        protected override bool SupportsSortingCore {
            get { return !LockSort; }
        }

        /// <summary>
        /// 並び替え済みか
        /// </summary>
        protected override bool IsSortedCore {
            get {
                // After RemoveSortCore clears the property, the list reports itself as unsorted.
                return _sortPropertyCore != null;
            }
        }

        /// <summary>
        /// Sortの方向を取得します。
        /// </summary>
        protected override System.ComponentModel.ListSortDirection SortDirectionCore {
            get { return _sortDirectionCore; }
        }

        /// <summary>
        /// Sortプロパティを取得します。
        /// </summary>
        protected override System.ComponentModel.PropertyDescriptor SortPropertyCore {
            get { return _sortPropertyCore; }
        }

        /// <summary>
        /// プロパティをもとにして並べ替えを行います。
        /// </summary>
        /// <param name="property"></param>
        /// <param name="direction"></param>
        protected override void ApplySortCore(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction) {
            // The fields are set before sorting, so IsSortedCore is already true when the Reset
            // raised below re-enters OnListChangedEx.
            _sortDirectionCore = direction;
            _sortPropertyCore = property;

            // 続行？
            var listRef = this.Items as List<T>;
            // Sorting works on the inner list directly; if Items is not a List<T>, the recorded
            // sort is cleared instead, but the Reset below is still raised.
            if(listRef != null) {
                var comparer = new PropertyComparer(property, direction);
                // List<T>.Sort is not stable, so elements with equal keys may change their
                // relative order on each new sort.
                listRef.Sort(comparer);
            } else {
                // あかん
                RemoveSortCore();
            }

            // 通知
            UpdateListChange();
        }

        /// <summary>
        /// 並べ替えを中止します。
        /// </summary>
        protected override void RemoveSortCore() {
            // Only the recorded state is reset; elements keep their current order and no change
            // event is raised.
            _sortDirectionCore = ListSortDirection.Ascending;
            _sortPropertyCore = null;
        }

        /// <summary>
        /// 基底クラスの通知
        /// </summary>
        /// <param name="e"></param>
        protected override void OnListChangedEx(ListChangedExEventArgs<T> e) {
            base.OnListChangedEx(e);

            switch(e.ListChangedType) {
                case ListChangedType.ItemAdded:
                    if(IsSortedCore) {
                        // Sorting again raises a nested Reset through UpdateListChange, so
                        // ListChangedExSorted receives that Reset before these ItemAdded args,
                        // whose NewIndex is the position before sorting.
                        ApplySortCore(_sortPropertyCore, _sortDirectionCore);
                    }
                    break;
                case ListChangedType.ItemChanged:
                    if(IsSortedCore) {
                        // A null descriptor means the whole element was replaced, so the list is
                        // sorted again; a property change causes a new sort only when its name
                        // matches the sort property.
                        if(e.PropertyDescriptor == null || SortPropertyCore.Name == e.PropertyDescriptor.Name) {
                            ApplySortCore(_sortPropertyCore, _sortDirectionCore);
                        }
                    }
                    break;
            }

            // ソートイベント
            if(ListChangedExSorted != null) {
                ListChangedExSorted(this, e);
            }
        }

        /// <summary>
        /// Propertyのソート
        /// </summary>
        public class PropertyComparer : IComparer<T> {
            PropertyDescriptor property;
            ListSortDirection direction;

            public PropertyComparer(PropertyDescriptor prop, ListSortDirection dire) {
                property = prop;
                direction = dire;
            }

            /// <summary>
            /// IComparerの実装
            /// </summary>
            public int Compare(T x, T y) {
                // The property is looked up on T by the descriptor's name through reflection on
                // every comparison, rather than read through the descriptor.
                var prop = typeof(T).GetProperty(property.Name);
                var valx = prop.GetValue(x, null);
                var valy = prop.GetValue(y, null);

                // Swapping the values reverses the order, so nulls come first when ascending and
                // last when descending: values 3, null, 1 sort as null, 1, 3 or as 3, 1, null.
                if(direction == ListSortDirection.Descending) {
                    var swap = valx;
                    valx = valy;
                    valy = swap;
                }
                return ObjectCompareTo(valx, valy);
            }

            static int ObjectCompareTo(object x, object y) {
                if(x == null && y == null) { return 0; }
                if(x == null && y != null) { return -1; }
                if(x != null && y == null) { return 1; }

                int ret = 0;
                // Values that are not IComparable and not equal fall back to a culture-sensitive
                // comparison of their ToString text, where "10" sorts before "9".
                if(x is IComparable) {
                    ret = ((IComparable)x).CompareTo(y);
                } else if(x.Equals(y)) {
                    ret = 0;
                } else {
                    ret = x.ToString().CompareTo(y.ToString());
                }
                return ret;
            }
        }

        #endregion

        #region インタフェース

        /// <summary>
        /// Sortの実装
        /// </summary>
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) {
            // Unlike the string overload, this overload does not check LockSort.
            if(property == null) { throw new ArgumentNullException("property"); }
            ApplySortCore(property, direction);
        }

        /// <summary>
        /// Sortの実装
        /// </summary>
        /// <param name="propName">ソートするプロパティ名を指定する</param>
        /// <param name="direction">ソートの方向を指定する</param>
        public virtual void ApplySort(string propName, ListSortDirection direction) {
            if(LockSort) {
                throw new InvalidOperationException("Sortは変更できません。");
            }

            // プロパティを検索
            var props = TypeDescriptor.GetProperties(typeof(T));
            // The lookup is case-sensitive over the TypeDescriptor properties of T; a name that is
            // not found throws, with the name passed as the parameter name.
            var prop = props.Find(propName, false);
            if(prop == null) {
                throw new ArgumentException("プロパティが存在しません。", propName);
            }
            ApplySort(prop, direction);
        }

        /// <summary>
        /// Sort解除の実装
        /// </summary>
        public virtual void RemoveSort() {
            if(LockSort) {
                throw new InvalidOperationException("Sortは変更できません。");
            }

            // Once the sort is cleared, later additions and changes no longer cause the list to be
            // sorted again.
            RemoveSortCore();
        }

        /// <summary>
        /// Sortなどで大規模な変更を行い、すべてのアイテムの再取得する必要があることを通知します。
        /// </summary>
        protected void UpdateListChange() {
            // This goes through the sealed OnListChanged, so ListChanged, ListChangedEx and
            // ListChangedExSorted each receive a Reset with index -1.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        #endregion
    }
}
