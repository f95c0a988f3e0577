/*
 * Immutable pair of items to add and items to delete; ForAdd and ForDel fill one side and leave
 * the other empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalveTec.Presentation.ViewModel {
    public class RangeChange<T> {
        public RangeChange(IEnumerable<T> add, IEnumerable<T> del) {
            this.Add = add;
            this.Del = del;
        }

        public IEnumerable<T> Add { get; }
        public IEnumerable<T> Del { get; }

        public static RangeChange<T> ForAdd(params T[] add) { return new RangeChange<T>(add, Enumerable.Empty<T>()); }
        public static RangeChange<T> ForDel(params T[] del) { return new RangeChange<T>(Enumerable.Empty<T>(), del); }
    }
}
