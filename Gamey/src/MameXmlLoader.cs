/*
 * Fills a games table from MAME's game list, trying sources in order: a cached dataset file, then
 * a saved copy of the list XML, then running the configured MAME executable with -listxml and
 * saving its output. Games parsed from XML are written to the cache, so later runs skip XML
 * parsing. After either load path, ZIP files in the configured ROMs folder mark matching rows as
 * present. Both cache files live in the Gamey directory from Env.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using Gamey.Internal;
using Gamey.Settings;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;

namespace Gamey
{
    public class MameXmlLoader
    {
        private static readonly string GameListFilePath;
        private static readonly string MammyDataFilePath;

        private static readonly Regex LocaleMatcher;
        private static readonly Dictionary<string, MameLocale> LocaleLookup;

        static MameXmlLoader()
        {
            GameListFilePath = Path.Combine(Env.GameyDirectoryPath, "mamedata.xml");
            MammyDataFilePath = Path.Combine(Env.GameyDirectoryPath, "mammydata.dat");

            // Captures the letters right after the first opening parenthesis, so "Puzzle (Japan,
            // set 2)" yields "Japan". Only the first parenthesis counts, so "X (bootleg) (Japan)"
            // yields "bootleg", which has no lookup entry and so gets no locale.
            LocaleMatcher = new Regex("\\(([a-z]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // Keys are matched case-insensitively and are single words, because the regex stops at
            // the first non-letter; "(Hong Kong)" captures only "Hong".
            LocaleLookup = new Dictionary<string, MameLocale>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "world", MameLocale.World },
                { "asia", MameLocale.Asia },
                { "usa", MameLocale.USA },
                { "us", MameLocale.USA },
                { "euro", MameLocale.Europe },
                { "eur", MameLocale.Europe },
                { "japan", MameLocale.Japan },
                { "jpn", MameLocale.Japan },
                { "korea", MameLocale.Korea },
                { "taiwan", MameLocale.Taiwan },
                { "hong", MameLocale.HongKong },
                { "russia", MameLocale.Russia },
                { "germany", MameLocale.Germany },
                { "france", MameLocale.France },
                { "brazil", MameLocale.Brazil },
            };
        }

        /// <summary>
        /// Presence marking runs after either load, and after any cache write, so the Present flags
        /// come from the ROM folder as it is at this call.
        /// </summary>
        public void LoadGames(GameyDataSet.GamesDataTable table)
        {
            if (!TryLoadCachedDataSet(table))
            {
                LoadXmlDataSet(table);
            }
            MarkPresentGames(table);
        }

        private bool TryLoadCachedDataSet(GameyDataSet.GamesDataTable table)
        {
            if (!File.Exists(MammyDataFilePath))
            {
                return false;
            }

            // Any failure reading or loading the cache, such as a corrupt file, counts as a miss
            // and falls back to the XML path.
            try
            {
                GameyDataSet dataSet = new GameyDataSet();
                using (var file = File.OpenRead(MammyDataFilePath))
                {
                    // IgnoreSchema reads data into GameyDataSet's existing schema, matching how
                    // the cache is written.
                    dataSet.ReadXml(file, XmlReadMode.IgnoreSchema);
                }

                PopulateTableFromDataSet(dataSet, table);

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void PopulateTableFromDataSet(GameyDataSet dataSet, GameyDataSet.GamesDataTable table)
        {
            IDataReader dataReader = dataSet.Games.CreateDataReader();
            // Copies the cached Games rows into the caller's table through a data reader.
            table.Load(dataReader);
        }

        private void LoadXmlDataSet(GameyDataSet.GamesDataTable table)
        {
            XDocument document = LoadGameListXml();
            PopulateTableFromDocument(document, table);
        }

        private XDocument LoadGameListXml()
        {
            if (File.Exists(GameListFilePath))
            {
                using (StreamReader reader = File.OpenText(GameListFilePath))
                {
                    return LoadDocument(reader);
                }
            }
            else
            {
                return CreateGameListXmlFromMameExecutable();
            }
        }

        private XDocument CreateGameListXmlFromMameExecutable()
        {
            var startInfo = new ProcessStartInfo()
            {
                FileName = Env.Settings.MamePath,
                Arguments = "-listxml",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            XDocument document;

            // Standard output is parsed as it streams, inside the using block, before the process
            // object is disposed.
            using (var mameProcess = Process.Start(startInfo))
            {
                document = LoadDocument(mameProcess.StandardOutput);
            }

            // Saving to mamedata.xml lets the next XML load read that file instead of running MAME
            // again.
            document.Save(GameListFilePath);
            
            return document;
        }

        private XDocument LoadDocument(TextReader textReader)
        {
            // DTD parsing is enabled so that a document with a DOCTYPE loads instead of throwing.
            // The null resolver means no external resources are fetched.
            var settings = new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
            };

            using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
            {
                return XDocument.Load(xmlReader);
            }
        }

        private void PopulateTableFromDocument(XDocument document, GameyDataSet.GamesDataTable table)
        {
            string name;
            string description;

            foreach (var el in document.Root.Elements("game"))
            {
                // Games lacking a name attribute or a description element are skipped. The other
                // fields are optional and stay unset when missing or unparsable.
                if (TryReadAttribute(el, "name", out name) && 
                    TryReadElement(el, "description", out description))
                {
                    GameyDataSet.GamesRow row = table.NewGamesRow();
                    row.Name = name;
                    row.Description = description;

                    string strYear;
                    int year;
                    if (TryReadElement(el, "year", out strYear) && int.TryParse(strYear, out year))
                    {
                        row.Year = year;
                    }

                    var localeMatch = LocaleMatcher.Match(description);
                    MameLocale locale;
                    if (localeMatch.Success && LocaleLookup.TryGetValue(localeMatch.Groups[1].Value, out locale))
                    {
                        row.Locale = locale.ToString();
                    }

                    string manufacturer;
                    if (TryReadElement(el, "manufacturer", out manufacturer))
                    {
                        row.Manufacturer = manufacturer;
                    }

                    string strPlayerCount;
                    int playerCount;
                    // el.Element("input") may be null; TryReadAttribute returns false for a null
                    // element, so such games get no player count.
                    if (TryReadAttribute(el.Element("input"), "players", out strPlayerCount) && 
                        int.TryParse(strPlayerCount, out playerCount))
                    {
                        row.Players = playerCount;
                    }

                    table.AddGamesRow(row);
                }
            }

            // The whole dataset becomes the cache that TryLoadCachedDataSet reads next time;
            // File.Create overwrites any older cache.
            using (var file = File.Create(MammyDataFilePath))
            {
                table.DataSet.WriteXml(file, XmlWriteMode.IgnoreSchema);
            }
        }

        private void MarkPresentGames(GameyDataSet.GamesDataTable table)
        {
            DirectoryInfo rootInfo = new DirectoryInfo(Env.Settings.RomsPath);
            // Only top-level .zip files are checked. The file name without its extension is looked
            // up by Name, so sf2.zip marks row sf2.
            foreach (var file in rootInfo.GetFiles("*.zip"))
            {
                string name = Path.GetFileNameWithoutExtension(file.Name);
                var row = table.FindByName(name);
                if (row != null)
                {
                    row.Present = true;
                    // AcceptChanges keeps the Present flag from leaving the row in a modified
                    // state.
                    row.AcceptChanges();
                }
            }
        }

        private bool TryReadAttribute(XElement element, string attributeName, out string value)
        {
            value = null;
            if (element == null)
            {
                return false;
            }
            XAttribute attribute = element.Attribute(attributeName);
            if (attribute == null)
            {
                return false;
            }
            value = attribute.Value;
            return true;
        }

        private bool TryReadElement(XElement element, string elementName, out string value)
        {
            value = null;

            XElement childElement = element.Element(elementName);
            if (childElement == null)
            {
                return false;
            }

            value = childElement.Value;
            return true;
        }
    }
}
