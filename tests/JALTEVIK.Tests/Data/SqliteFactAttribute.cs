using System.Runtime.InteropServices;
using Xunit;

namespace JALTEVIK.Tests.Data
{
    // A test that opens the SQLite database: System.Data.SQLite.Core 1.0.111 ships SQLite.Interop
    // for x86-64 only, so elsewhere (Arm) the test is reported skipped.
    public sealed class SqliteFactAttribute : FactAttribute
    {
        public SqliteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "SQLite.Interop of System.Data.SQLite.Core 1.0.111 has no build for " + RuntimeInformation.ProcessArchitecture;
        }
    }
}
