// Stand-in for the database client SDK's typed query builder: tables and columns that write SQL.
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
        public readonly TCols Cols;
        public readonly TIxCols IxCols;

        public Table(string tableName, TCols cols, TIxCols ixCols)
        {
            this.tableName = tableName;
            Cols = cols;
            IxCols = ixCols;
        }

        public string ToSql() => $"SELECT * FROM {tableName}";
    }

    /// <summary>A column of a table.</summary>
    public sealed class Col<TRow, TValue>
    {
        public readonly string TableName;
        public readonly string ColumnName;

        public Col(string tableName, string columnName)
        {
            TableName = tableName;
            ColumnName = columnName;
        }
    }

    /// <summary>An indexed column of a table.</summary>
    public sealed class IxCol<TRow, TValue>
    {
        public readonly string TableName;
        public readonly string ColumnName;

        public IxCol(string tableName, string columnName)
        {
            TableName = tableName;
            ColumnName = columnName;
        }
    }
}
