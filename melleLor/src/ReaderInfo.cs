/*
 * Holds the list of attached readers with the selected reader's name and index, set only through
 * the constructor. ReaderList reads an index of -1 as readers present but no card selected.
 */
using System.Collections.Generic;

namespace melleLor
{    
    public class ReaderInfo : IReaderInfo
    {
        #region Instantiators

        public string SelectedReaderName { get; private set; }
        public int SelectedReaderIndex { get; private set; }
        public IReadOnlyList<string> ReaderList { get; private set; }

        public ReaderInfo(IReadOnlyList<string> readerList, string selectedReaderName, int selectedReaderIndex)
        {
            ReaderList = readerList;
            SelectedReaderName = selectedReaderName;
            SelectedReaderIndex = selectedReaderIndex;
        }

        #endregion

    }
}
