/*
 * Immutable pair of a source page and a destination page, both set in the constructor.
 */
namespace JalveTec.Presentation.ViewModel {
    public class Navigation {
        public Navigation(Pages src, Pages dst) {
            this.Src = src;
            this.Dst = dst;
        }

        public Pages Src { get; }
        public Pages Dst { get; }
    }
}
