/*
 * Exposes the chosen reader both by name and by index, together with the list of readers it was
 * chosen from.
 */
namespace melleLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="IReaderInfo" />.
    /// </summary>
    public interface IReaderInfo
    {
        string SelectedReaderName { get; }

        int SelectedReaderIndex { get; }

        IReadOnlyList<string> ReaderList { get; }
    }
}
