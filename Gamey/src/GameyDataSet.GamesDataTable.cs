using System;
using System.Data;

namespace Gamey.Internal
{
    public partial class GameyDataSet
    {
        /// <summary>
        /// The Games table, keyed by Name. Every row it makes, also through Load and ReadXml, is a
        /// GamesRow; Year, Locale, Manufacturer and Players stay DBNull until set.
        /// </summary>
        public class GamesDataTable : DataTable
        {
            public GamesDataTable() : base("Games")
            {
                var name = Columns.Add("Name", typeof(string));
                Columns.Add("Description", typeof(string));
                Columns.Add("Year", typeof(int));
                Columns.Add("Locale", typeof(string));
                Columns.Add("Manufacturer", typeof(string));
                Columns.Add("Players", typeof(int));
                Columns.Add("Present", typeof(bool)).DefaultValue = false;
                PrimaryKey = new[] { name };
            }

            public GamesRow NewGamesRow()
            {
                return (GamesRow)NewRow();
            }

            public void AddGamesRow(GamesRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null when no row has that name.
            /// </summary>
            public GamesRow FindByName(string name)
            {
                return (GamesRow)Rows.Find(name);
            }

            protected override Type GetRowType()
            {
                return typeof(GamesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new GamesRow(builder);
            }
        }
    }
}
