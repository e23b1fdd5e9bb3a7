/*
 * Runs MameXmlLoader.LoadGames into a new GameyDataSet and checks the rows it yields from three
 * sources. A first load, with MamePath at TestFolders.MameStandIn, writes mamedata.xml and
 * mammydata.dat. A later load works from the data file alone. When the data file can't be read,
 * the load falls back to the saved XML listing. Each test starts from the constructor's state
 * because Env is shared.
 */
using System.IO;
using System.Linq;
using Gamey.Internal;
using Xunit;

namespace Gamey.Tests
{
    public class MameXmlLoaderTests
    {
        /// <summary>
        /// The constructor deletes both files in Env.GameyDirectoryPath, so every test starts
        /// without them.
        /// </summary>
        static readonly string GameListFilePath = Path.Combine(Env.GameyDirectoryPath, "mamedata.xml");
        static readonly string DataFilePath = Path.Combine(Env.GameyDirectoryPath, "mammydata.dat");

        /// <summary>
        /// Starts from no saved files, with MAME at the stand-in and a ROM folder that holds
        /// pacman.zip and galaga.zip.
        /// </summary>
        public MameXmlLoaderTests()
        {
            File.Delete(GameListFilePath);
            File.Delete(DataFilePath);
            Env.Settings.MamePath = TestFolders.MameStandIn;
            // Each test gets a new temp folder, so archives written by other tests never mark
            // games Present.
            Env.Settings.RomsPath = Directory.CreateTempSubdirectory("roms").FullName;
            File.WriteAllText(Path.Combine(Env.Settings.RomsPath, "pacman.zip"), "");
            File.WriteAllText(Path.Combine(Env.Settings.RomsPath, "galaga.zip"), "");
        }

        /// <summary>
        /// A fresh dataset per call keeps rows from an earlier load out of the result.
        /// </summary>
        static GameyDataSet.GamesRow[] Load()
        {
            var dataSet = new GameyDataSet();
            new MameXmlLoader().LoadGames(dataSet.Games);
            return dataSet.Games.Rows.Cast<GameyDataSet.GamesRow>().ToArray();
        }

        [Fact]
        public void FirstLoadRunsMameAndMarksGamesWithRomArchives()
        {
            var games = Load();

            Assert.Equal(new[] { "puckman", "pacman", "galaga", "luckpokr", "1942" }, games.Select(g => g.Name));
            var pacman = games.Single(g => g.Name == "pacman");
            Assert.Equal("Pac-Man (US, set 1)", pacman.Description);
            Assert.Equal(1980, pacman.Year);
            Assert.Equal("USA", pacman.Locale);
            Assert.Equal("Midway", pacman.Manufacturer);
            Assert.Equal(2, pacman.Players);
            Assert.Equal("Japan", games.Single(g => g.Name == "puckman").Locale);
            Assert.Equal(new[] { "pacman", "galaga" }, games.Where(g => g.Present).Select(g => g.Name));
            Assert.True(File.Exists(GameListFilePath));
            Assert.True(File.Exists(DataFilePath));
        }

        [Fact]
        public void SecondLoadReadsTheDataFileWithoutMame()
        {
            var first = Load();
            File.Delete(GameListFilePath);
            // With the listing gone and MamePath pointing nowhere, only the data file can produce
            // the second result.
            Env.Settings.MamePath = "no-mame";

            var second = Load();

            Assert.Equal(first.Select(g => g.ItemArray), second.Select(g => g.ItemArray));
        }

        [Fact]
        public void UnreadableDataFileFallsBackToTheSavedListing()
        {
            Load();
            // A garbled data file plus no MAME leaves the mamedata.xml from the first load as the
            // source, which still gives five games.
            File.WriteAllText(DataFilePath, "not a data file");
            Env.Settings.MamePath = "no-mame";

            Assert.Equal(5, Load().Length);
        }

        [Fact]
        public void ListingRulesSkipIncompleteGamesAndLeaveUnreadableFieldsUnset()
        {
            File.WriteAllText(GameListFilePath,
                "<mame>" +
                "<game><description>No Name (World)</description></game>" +
                "<game name=\"nodesc\"><year>1980</year></game>" +
                "<game name=\"upper\"><description>Upper (JAPAN)</description><year>198?</year></game>" +
                "<game name=\"odd\"><description>Odd (Mars)</description><input players=\"4\"/></game>" +
                "</mame>");

            var games = Load();

            // The game with no name and the one with no description are both dropped.
            Assert.Equal(new[] { "upper", "odd" }, games.Select(g => g.Name));
            var upper = games[0];
            Assert.Equal("Japan", upper.Locale);
            // "198?" is not a number and there is no input element, so Year and Players stay
            // DBNull, while "JAPAN" still maps to Japan regardless of case.
            Assert.True(upper.IsNull("Year"));
            Assert.True(upper.IsNull("Players"));
            var odd = games[1];
            // Mars maps to no locale, so Locale stays unset.
            Assert.True(odd.IsNull("Locale"));
            Assert.Equal(4, odd.Players);
        }
    }
}
