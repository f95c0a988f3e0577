/*
 * Immutable record of which count changed (total, selected or found), with its current and
 * previous values.
 */
namespace JalveTec.Presentation.ViewModel {
    public class PrinterGroupItemDelta {
        public enum PrinterGroupItemDeltaProperty {
            Total,
            Selected,
            Found
        }

        public PrinterGroupItemDelta(PrinterGroupItemDeltaProperty property, uint cur, uint prv) {
            this.Property = property;
            this.Cur = cur;
            this.Prv = prv;
        }

        public PrinterGroupItemDeltaProperty Property { get; }

        public uint Cur { get; }

        public uint Prv { get; }
    }
}
