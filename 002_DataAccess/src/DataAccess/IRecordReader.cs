/*
 * Declares record-reading contracts: three reader modes, a reader interface that combines
 * IDataReader with non-generic enumeration, and a callback delegate for each record.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace DataAccess
{
    public enum ReaderMode
    {
        Default, Sequential, Buffered
    }

    public interface IRecordReader : IDataReader, IEnumerable
    {
        [SpecialName]
        bool IsAvailable();
    }

    public delegate void RecordCallback(CurrentRecord record);
}
