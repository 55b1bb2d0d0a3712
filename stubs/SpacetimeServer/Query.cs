// Stand-in for the game database server's subscription SQL: "SELECT * FROM t", the one form the
// client sends.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FishOrDie.Server
{
    static class Query
    {
        static readonly Regex Select = new(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*;?\s*$", RegexOptions.IgnoreCase);

        /// <summary>The table one query selects over the given tables, or null and the reason.</summary>
        public static string TableOf(string sql, ICollection<string> tables, out string error)
        {
            var m = Select.Match(sql ?? "");
            error = !m.Success ? "unsupported query: " + sql
                : !tables.Contains(m.Groups[1].Value) ? "no such table: " + m.Groups[1].Value : null;
            return error == null ? m.Groups[1].Value : null;
        }
    }
}
