/*
 * Extends ObservableCollection so that single-item adds, removals, replacements and clears also
 * raise RangeChanged with the affected items. RangeChanged is raised after the base collection has
 * changed and raised its own events; moves do not raise it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalveTec.Presentation.ViewModel {
	/// <summary>
	/// A range modifiable extension of <see cref="ObservableCollection{T}"/>
	/// </summary>
	public class RangedObservableCollection<T> : ObservableCollection<T> {
		public EventHandler<RangeChange<T>> RangeChanged { get; set; }
		public void OnRangeChange(RangeChange<T> change) {
			RangeChanged?.Invoke(this, change);
		}

		protected override void InsertItem(int index, T item) {
			var change = RangeChange<T>.ForAdd(item);
			base.InsertItem(index, item);
			OnRangeChange(change);
		}
		protected override void MoveItem(int oldIndex, int newIndex) {
			base.MoveItem(oldIndex, newIndex);
		}
		protected override void RemoveItem(int index) {
			// The removed item is read before base.RemoveItem, because afterwards the index no
			// longer refers to it.
			var change = RangeChange<T>.ForDel(Items[index]);
			base.RemoveItem(index);
			OnRangeChange(change);
		}
		protected override void SetItem(int index, T item) {
			var change = new RangeChange<T>(Enumerable.Repeat(item, 1), Enumerable.Repeat(this.Items[index], 1));
			base.SetItem(index, item);
			OnRangeChange(change);
		}
		protected override void ClearItems() {
			// ToArray copies the items, so the change still lists them after the clear empties
			// Items.
			var change = RangeChange<T>.ForDel(Items.ToArray());
			base.ClearItems();
			OnRangeChange(change);
		}
	}
}
