/*
 * Sets up, once per process, a per-user Gamey folder under the application-data directory. It
 * loads settings from settings.xml in that folder, or uses defaults when the file is absent.
 * SaveSettings writes the same object back to that file.
 */
using Gamey.Settings;
using System;
using System.IO;

namespace Gamey
{
    public class Env
    {
        public static readonly string GameyDirectoryPath;
        public static readonly string GameySettingsPath;

        public static readonly GameySettings GameySettings;

        /// <summary>
        /// Runs before Env is first used and creates the folder if it is missing, so later writes
        /// into it have a directory.
        /// </summary>
        static Env()
        {
            GameyDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Gamey");

            var dirInfo = new DirectoryInfo(GameyDirectoryPath);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }

            GameySettingsPath = Path.Combine(GameyDirectoryPath, "settings.xml");

            if (File.Exists(GameySettingsPath))
            {
                GameySettings = GameySettings.Load(GameySettingsPath);
            }
            else
            {
                GameySettings = new GameySettings();
            }
        }

        public static GameySettings Settings
        {
            get
            {
                return GameySettings;
            }
        }

        public static void SaveSettings()
        {
            Settings.Save(GameySettingsPath);
        }
    }
}
