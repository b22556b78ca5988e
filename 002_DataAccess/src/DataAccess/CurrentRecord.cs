using System.Data;

namespace DataAccess
{
    /// <summary>
    /// The record handed to a RecordCallback: the reader's current row.
    /// </summary>
    public class CurrentRecord
    {
        public CurrentRecord(IDataRecord record)
        {
            Record = record;
        }

        public IDataRecord Record { get; }
    }
}
