/*
 * Gives each Games column a typed property that reads and writes the row's indexer by column name.
 * The getters cast the stored object directly, so reading a column that holds DBNull throws
 * InvalidCastException. Callers check IsNull first, as the loader tests do.
 */
using System.Data;

namespace Gamey.Internal
{
    public partial class GameyDataSet
    {
        /// <summary>
        /// A row of the Games table, with a typed property for each column.
        /// </summary>
        public class GamesRow : DataRow
        {
            /// <summary>
            /// The constructor is internal, so rows are built through
            /// GamesDataTable.NewRowFromBuilder, and NewRow, Load and ReadXml all yield GamesRow.
            /// </summary>
            internal GamesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public string Description
            {
                get { return (string)this["Description"]; }
                set { this["Description"] = value; }
            }

            public int Year
            {
                get { return (int)this["Year"]; }
                set { this["Year"] = value; }
            }

            public string Locale
            {
                get { return (string)this["Locale"]; }
                set { this["Locale"] = value; }
            }

            public string Manufacturer
            {
                get { return (string)this["Manufacturer"]; }
                set { this["Manufacturer"] = value; }
            }

            public int Players
            {
                get { return (int)this["Players"]; }
                set { this["Players"] = value; }
            }

            /// <summary>
            /// New rows take false from the column default, so this getter works before Present is
            /// assigned.
            /// </summary>
            public bool Present
            {
                get { return (bool)this["Present"]; }
                set { this["Present"] = value; }
            }
        }
    }
}
