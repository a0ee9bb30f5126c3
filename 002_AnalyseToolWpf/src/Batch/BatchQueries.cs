/*
 * Loads unit data for a set of IDs from two databases. The Oracle method streams grid rows, and
 * the SQL Server method returns a lookup keyed by unit ID. Both drop blank IDs, then trim and
 * de-duplicate them. The Oracle path splits the IDs into chunks and turns each chunk into a
 * bind-variable SELECT that replaces {IDS_CTE} in the caller's template.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolWpf.Batch
{
    public static class BatchQueries
    {
        /// <summary>
        /// Yields rows lazily, one chunk at a time. Only one command and reader are open at a time,
        /// and each is disposed before the next chunk starts.
        /// </summary>
        public static async IAsyncEnumerable<GridRowVm> QueryMesListAsync(
            OracleConnection conn,
            IEnumerable<string> unitIds,
            string sqlTemplate,
            int chunkSize = 400,
            [EnumeratorCancellation] CancellationToken ct = default)
        {
            // Distinct runs after Trim and is case-sensitive, so " A1" and "A1" merge into one ID
            // but "a1" and "A1" stay separate.
            var ids = unitIds.Where(s => !string.IsNullOrWhiteSpace(s))
                             .Select(s => s.Trim())
                             .Distinct().ToArray();

            // With 1000 IDs and the default chunk size of 400, this runs three commands with 400,
            // 400 and 200 bound values.
            for (int from = 0; from < ids.Length; from += chunkSize)
            {
                var chunk = ids.Skip(from).Take(chunkSize).ToArray();
                var (cte, names) = BuildIdsCte(chunk);
                var sql = sqlTemplate.Replace("{IDS_CTE}", cte);

                using var cmd = conn.CreateCommand();
                // Without BindByName, Oracle would match the :pN placeholders by the order in
                // which parameters are added rather than by name.
                cmd.BindByName = true;
                cmd.CommandText = sql;
                // names[i] lines up with chunk[i] because BuildIdsCte numbers its placeholders in
                // chunk order.
                for (int i = 0; i < chunk.Length; i++)
                    cmd.Parameters.Add(new OracleParameter(names[i], chunk[i]));

                using var rd = await cmd.ExecuteReaderAsync(ct);
                while (await rd.ReadAsync(ct))
                {
                    // A database null read through the indexer gives DBNull, whose ToString is
                    // empty. Date columns are checked with IsDBNull and become null instead.
                    var row = new GridRowVm
                    {
                        UnitId = rd["UNIT_ID"]?.ToString() ?? string.Empty,
                        IdType = rd["ID_TYPE"]?.ToString() ?? string.Empty,
                        Material = rd["MATERIAL"]?.ToString() ?? string.Empty,
                        Order = rd["ORDER_INFO"]?.ToString() ?? string.Empty,
                        OrderTerminated = rd.IsDBNull(rd.GetOrdinal("ORDER_TERM"))
                                                       ? (DateTime?)null
                                                       : rd.GetDateTime(rd.GetOrdinal("ORDER_TERM")),
                        WipStation = rd["WIP_STATION"]?.ToString() ?? string.Empty,
                        WipResult = rd["WIP_RESULT"]?.ToString() ?? string.Empty,
                        WipDate = rd.IsDBNull(rd.GetOrdinal("WIP_DATE"))
                                                         ? (DateTime?)null
                                                         : rd.GetDateTime(rd.GetOrdinal("WIP_DATE")),
                        EvaStation = rd["EVA_STATION"]?.ToString() ?? string.Empty,
                        EvaResult = rd["EVA_RESULT"]?.ToString() ?? string.Empty,
                        EvaDate = rd.IsDBNull(rd.GetOrdinal("EVA_DATE"))
                                                        ? (DateTime?)null
                                                        : rd.GetDateTime(rd.GetOrdinal("EVA_DATE")),
                        Description = rd["DESC"]?.ToString() ?? string.Empty,
                        CarrierId = rd["CARRIER_ID"]?.ToString() ?? string.Empty,
                        FirstFailId = rd["FIRST_FAIL_ID"]?.ToString() ?? string.Empty,
                        FirstFailValue = rd["FIRST_FAIL_VALUE"]?.ToString() ?? string.Empty,
                        LastFailId = rd["LAST_FAIL_ID"]?.ToString() ?? string.Empty,
                        LastFailValue = rd["LAST_FAIL_VALUE"]?.ToString() ?? string.Empty
                    };

                    // A kliens oldali flag-ek számítása a lock mezőkből és a DESC‑ből:
                    bool isWipLocked = (rd["IS_WIP_LOCKED"]?.ToString() ?? "0") == "1";
                    // Unlike the WIP flag, which needs exactly "1", the MAMA flag is set by any
                    // value whose text is not "0".
                    bool isMamaLocked = (rd["IS_MAMA_LOCKED"]?.ToString() ?? "0") != "0";

                    // Example: a WipResult of "FAIL" with a non-blank Description gives "WIP +
                    // MAMA". A blank WipResult with a blank Description and no MAMA lock leaves
                    // "".
                    row.WipMama = string.IsNullOrWhiteSpace(row.WipResult) ? "" : "WIP";
                    if (isMamaLocked || !string.IsNullOrWhiteSpace(row.Description))
                        row.WipMama = string.IsNullOrEmpty(row.WipMama) ? "MAMA" : "WIP + MAMA";

                    // A MAMA lock takes precedence, so when both locks are set the result is "MAMA
                    // lock".
                    row.Locked = isMamaLocked ? "MAMA lock" : (isWipLocked ? "IGEN" : "NEM");
                    yield return row;
                }
            }
        }

        /// <summary>
        /// For three IDs this returns "SELECT :p0 AS unit_id FROM dual UNION ALL SELECT :p1 FROM
        /// dual UNION ALL SELECT :p2 FROM dual" with the names :p0, :p1 and :p2. Only the first
        /// branch names the column. ID values reach the SQL only as parameters, never as text.
        /// </summary>
        private static (string cte, string[] names) BuildIdsCte(string[] ids)
        {
            var sb = new StringBuilder();
            var names = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                names[i] = $":p{i}";
                if (i == 0) sb.Append($"SELECT :p0 AS unit_id FROM dual");
                else sb.Append($" UNION ALL SELECT :p{i} FROM dual");
            }
            return (sb.ToString(), names);
        }

        public static async Task<Dictionary<string, (string Description, string Customer, string Status1, string Status2)>>
            QueryPaBatchCsvAsync(SqlConnection conn, IEnumerable<string> unitIds, string sql, CancellationToken ct = default)
        {
            var csv = string.Join(",", unitIds
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim())
                .Distinct());

            using var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.Add(new SqlParameter("@csv", SqlDbType.NVarChar) { Value = csv });

            // Keys ignore case. When several rows share a UnitId, the last row read overwrites the
            // earlier ones.
            var map = new Dictionary<string, (string Description, string Customer, string Status1, string Status2)>(
                StringComparer.OrdinalIgnoreCase);

            using var rd = await cmd.ExecuteReaderAsync(ct);
            while (await rd.ReadAsync(ct))
            {
                var id = rd["UnitId"]?.ToString() ?? "";
                var des = rd["Description"]?.ToString() ?? "";
                var cus = rd["Customer"]?.ToString() ?? "";
                var s1 = rd["Status1"]?.ToString() ?? "";
                var s2 = rd["Status2"]?.ToString() ?? "";
                map[id] = (des, cus, s1, s2);
            }
            return map;
        }
    }
}
