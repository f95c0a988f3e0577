namespace JalveTec.Model
{
    public enum EntryMode : ushort
    {
        /// <summary>
        /// The numeric values may be stored or compared, so keep them fixed when adding members.
        /// </summary>
        DpmCur = 0, // from DPM
        MapCur = 1, // from mapping
        LocCur = 2, // from configuration
        DpmNew = 3, // automatic detection
        MapNew = 4, //    ditto
        DpmOld = 5, // no longer in DPM
        MapOld = 6, //    ditto
        OnlySel = 7 // only in the selection
    }
}
