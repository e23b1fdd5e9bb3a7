/*
 * Checks that settings saved through Env load back with both paths unchanged, and that IsEmpty
 * stays true until both paths are set.
 */
using Gamey.Settings;
using Xunit;

namespace Gamey.Tests
{
    public class GameySettingsTests
    {
        [Fact]
        public void SavedSettingsLoadAgainAndAreEmptyUntilBothPathsAreSet()
        {
            Env.Settings.MamePath = "mame/mame64.exe";
            Env.Settings.RomsPath = "mame/roms";
            Env.SaveSettings();

            var loaded = GameySettings.Load(Env.GameySettingsPath);
            Assert.Equal("mame/mame64.exe", loaded.MamePath);
            Assert.Equal("mame/roms", loaded.RomsPath);
            Assert.False(loaded.IsEmpty);

            Assert.True(new GameySettings().IsEmpty);
            // One path alone still counts as empty, because IsEmpty needs both MamePath and
            // RomsPath non-empty.
            Assert.True(new GameySettings { MamePath = "mame/mame64.exe" }.IsEmpty);
        }
    }
}
