// Stand-in for the database client SDK's typed query builder: tables and columns that write SQL.
// No query here filters by a column, so columns are only carried.
namespace SpacetimeDB
{
    public interface IQuery<TRow>
    {
        string ToSql();
    }

    /// <summary>A whole table; its SQL selects every row.</summary>
    public sealed class Table<TRow, TCols, TIxCols> : IQuery<TRow>
    {
        readonly string tableName;

        public Table(string tableName, TCols cols, TIxCols ixCols)
        {
            this.tableName = tableName;
        }

        public string ToSql() => $"SELECT * FROM {tableName}";
    }

    /// <summary>A column of a table.</summary>
    public sealed class Col<TRow, TValue>
    {
        public Col(string tableName, string columnName)
        {
        }
    }

    /// <summary>An indexed column of a table.</summary>
    public sealed class IxCol<TRow, TValue>
    {
        public IxCol(string tableName, string columnName)
        {
        }
    }
}
