using System;
using DataAccess;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Seldevel.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void LastRowIdFollowsInserts()
        {
            using (var db = new SqliteConnection("Data Source=:memory:"))
            {
                db.Open();
                Assert.Equal(0, db.GetLastRowIdInt32());
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE host (name TEXT); INSERT INTO host (name) VALUES ('a'); INSERT INTO host (name) VALUES ('b');";
                    cmd.ExecuteNonQuery();
                }
                Assert.Equal(2, db.GetLastRowIdInt32());
                Assert.Equal(2L, db.GetLastRowIdInt64());
            }
        }
    }
}
