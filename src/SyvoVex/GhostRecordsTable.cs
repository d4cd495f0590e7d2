using System;

namespace SyvoVex
{
    /// <summary>
    /// The recorded steps of one ghost. Keeps only the first Count records of the given array.
    /// </summary>
    [Serializable]
    public class GhostRecordsTable
    {
        public int Count;
        public GhostRecord[] Data;

        public GhostRecordsTable(int count, GhostRecord[] data)
        {
            Count = count;
            Data = new GhostRecord[count];
            Array.Copy(data, Data, count);
        }
    }
}
