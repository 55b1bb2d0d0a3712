// Stand-in for the game database server's subscription SQL: "SELECT * FROM t", optionally with
// "WHERE col = value"; a value is a number, 'text' or true/false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace FishOrDie.Server
{
    sealed class Query
    {
        static readonly Regex Select = new(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*(.+?))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public readonly string Table;
        FieldInfo field;
        string value;

        Query(string table) => Table = table;

        /// <summary>Parses one query over the given tables; the error says why not.</summary>
        public static Query Parse(string sql, IReadOnlyDictionary<string, Type> tables, out string error)
        {
            error = null;
            var m = Select.Match(sql ?? "");
            if (!m.Success) { error = "unsupported query: " + sql; return null; }
            if (!tables.TryGetValue(m.Groups[1].Value, out var rowType)) { error = "no such table: " + m.Groups[1].Value; return null; }
            var q = new Query(m.Groups[1].Value);
            if (!m.Groups[2].Success) return q;
            q.field = rowType.GetFields().FirstOrDefault(f => f.GetCustomAttribute<DataMemberAttribute>()?.Name == m.Groups[2].Value);
            if (q.field == null) { error = "no such column: " + m.Groups[2].Value; return null; }
            q.value = m.Groups[3].Value;
            if (q.value.Length >= 2 && q.value[0] == '\'' && q.value[^1] == '\'') q.value = q.value[1..^1].Replace("''", "'");
            return q;
        }

        public bool Matches(object row) =>
            row != null && (field == null || string.Equals(Text(field.GetValue(row)), value,
                field.FieldType == typeof(string) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

        static string Text(object value) => value switch
        {
            float f => f.ToString("R", CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            IFormattable n => n.ToString(null, CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? "",
        };
    }
}
