using System;

namespace JalveTec.Presentation.ViewModel {
    /// <summary>
    /// Raised when applying would select more printers than the configured maximum.
    /// </summary>
    public class PrnSelLimitExceededException : ApplicationException {
        private readonly uint curNew;
        private readonly uint curOld;
        private readonly uint max;

        /// <summary>
        /// curNew counts selected printers with a proposed change; curOld counts the rest of the
        /// selection.
        /// </summary>
        public  PrnSelLimitExceededException(uint curNew, uint curOld, uint max) {
            this.curNew = curNew;
            this.curOld = curOld;
            this.max = max;
        }

        /// <summary>Hole den Wert für max.</summary>
        public uint Max => max;

        /// <summary>Hole den Wert für curOld.</summary>
        public uint CurOld => curOld;

        /// <summary>Hole den Wert für curNew.</summary>
        public uint CurNew => curNew;
    }
}
