// Stand-in for the game database server's subscription SQL: "SELECT * FROM t", optionally with
// "WHERE col = value [AND col = value …]"; a value is a number, 'text', true/false, 0x-hex or :sender.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using SpacetimeDB;

namespace FishOrDie.Server
{
    sealed class Query
    {
        static readonly Regex Select = new(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Equal = new(@"^\s*(?:\w+\.)?(\w+)\s*=\s*(.+?)\s*$", RegexOptions.Singleline);

        public readonly string Table;
        readonly List<(FieldInfo Field, string Value)> where = new();

        Query(string table) => Table = table;

        /// <summary>Parses one query over the given tables; the error says why not.</summary>
        public static Query Parse(string sql, IReadOnlyDictionary<string, Type> tables, Identity sender, out string error)
        {
            error = null;
            var m = Select.Match(sql ?? "");
            if (!m.Success) { error = "unsupported query: " + sql; return null; }
            if (!tables.TryGetValue(m.Groups[1].Value, out var rowType)) { error = "no such table: " + m.Groups[1].Value; return null; }
            var q = new Query(m.Groups[1].Value);
            if (!m.Groups[2].Success) return q;
            foreach (var term in Regex.Split(m.Groups[2].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                var t = Equal.Match(term);
                var field = t.Success ? rowType.GetFields().FirstOrDefault(f => f.GetCustomAttribute<DataMemberAttribute>()?.Name == t.Groups[1].Value) : null;
                if (field == null) { error = "unsupported condition: " + term; return null; }
                var value = t.Groups[2].Value;
                if (value == ":sender") value = sender.ToString();
                else if (value.Length >= 2 && value[0] == '\'' && value[^1] == '\'') value = value[1..^1].Replace("''", "'");
                else if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) value = value[2..];
                q.where.Add((field, value));
            }
            return q;
        }

        public bool Matches(object row) =>
            row != null && where.All(w => string.Equals(Text(w.Field.GetValue(row)), w.Value,
            w.Field.FieldType == typeof(string) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

        static string Text(object value) => value switch
        {
            float f => f.ToString("R", CultureInfo.InvariantCulture),
            bool b => b ? "true" : "false",
            IFormattable n => n.ToString(null, CultureInfo.InvariantCulture),
            _ => value?.ToString() ?? "",
        };
    }
}
