// Stand-in for Oracle.ManagedDataAccess.Client.OracleException: a PostgreSQL error or a lost
// session, with the ORA number that matches it.
using System;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleException : DbException
    {
        internal OracleException(int number, string message, Exception inner = null)
            : base($"ORA-{number:D5}: {message}", inner)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
