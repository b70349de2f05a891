/*
 * Checks that ShortcutKeyLists keeps its keys in ShortcutKey.config in the current directory. The
 * constructor points the current directory at an empty test folder, so each test starts with no
 * config file and sees the defaults. Keys that are saved or written are then checked by building a
 * new instance that reads them back. The second test expects WriteConfigFile to refuse a clashing
 * key and to persist only the keys it accepts.
 */
using System;
using System.IO;
using System.Linq;
using VelroRen.Module.ShortcutKeyNotifications;
using Xunit;
using KeyType = VelroRen.Module.ShortcutKeyNotifications.ShortcutKeyNotificationManager.ShortcutKeyType;

namespace VelroRen.Tests
{
    /// <summary>
    /// The shortcut keys, kept in ShortcutKey.config in the working folder.
    /// </summary>
    public class ShortcutKeyListsTests : IDisposable
    {
        private readonly TestFolder folder = new TestFolder();
        /// <summary>
        /// Kept so Dispose can put the process-wide current directory back.
        /// </summary>
        private readonly string workingFolder = Environment.CurrentDirectory;

        public ShortcutKeyListsTests()
        {
            Environment.CurrentDirectory = folder.Root;
        }

        public void Dispose()
        {
            // Restored before the folder is deleted, so later tests don't run inside a removed
            // directory.
            Environment.CurrentDirectory = workingFolder;
            folder.Dispose();
        }

        private static string Key(ShortcutKeyLists keys, KeyType type)
        {
            // Single throws when a type has no entry or several entries, so every lookup also
            // checks that the type appears exactly once.
            return keys.GetShortcutKeyLists().Single(k => k.typeId == (int)type).shortcutKey;
        }

        [Fact]
        public void DefaultsAreSavedAndReloadedFromShortcutKeyConfig()
        {
            ShortcutKeyLists keys = new ShortcutKeyLists();
            Assert.Equal(9, keys.GetShortcutKeyLists().Count);
            Assert.Equal("Shift+Alt+S", Key(keys, KeyType.MIC));
            Assert.Equal("Alt+F11", Key(keys, KeyType.EnForceFullScreen));

            keys.GetShortcutKeyLists().Single(k => k.typeId == (int)KeyType.MIC).shortcutKey = "Ctrl+Alt+S";
            keys.SaveKey();

            Assert.True(File.Exists(Path.Combine(folder.Root, "ShortcutKey.config")));
            ShortcutKeyLists reloaded = new ShortcutKeyLists();
            Assert.Equal("Ctrl+Alt+S", Key(reloaded, KeyType.MIC));
            Assert.Equal("Alt+M", Key(reloaded, KeyType.KillMeetChat));
        }

        [Fact]
        public void AClashingKeyIsRejectedAndNotWritten()
        {
            ShortcutKeyLists keys = new ShortcutKeyLists();
            // A full combination counts as a clash, while a bare pair of modifiers does not.
            Assert.True(keys.isClashKey("Ctrl+Shift+N"));
            Assert.False(keys.isClashKey("Ctrl+Shift"));

            // The refused key must leave JoinMeet at its default, Alt+C, as the reload below
            // shows.
            Assert.False(keys.WriteConfigFile(((int)KeyType.JoinMeet).ToString(), "Alt+F4"));
            Assert.True(keys.WriteConfigFile(((int)KeyType.NewMeeting).ToString(), "Alt+F8"));

            ShortcutKeyLists reloaded = new ShortcutKeyLists();
            Assert.Equal("Alt+C", Key(reloaded, KeyType.JoinMeet));
            Assert.Equal("Alt+F8", Key(reloaded, KeyType.NewMeeting));
            // The file holds no entry for this one: it keeps its default.
            Assert.Equal("Alt+M", Key(reloaded, KeyType.KillMeetChat));
        }
    }
}
