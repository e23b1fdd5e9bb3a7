using System.Data;

namespace Gamey.Internal
{
    /// <summary>
    /// Typed dataset that holds the game list in its one table, Games.
    /// </summary>
    public partial class GameyDataSet : DataSet
    {
        public GameyDataSet()
        {
            DataSetName = "GameyDataSet";
            Games = new GamesDataTable();
            Tables.Add(Games);
        }

        public GamesDataTable Games { get; private set; }
    }
}
