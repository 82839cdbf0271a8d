/*
 * xUnit tests for the account store behind IUserAccount, each run in its own temporary working
 * directory so that the relative path info.ini points at a file no other test sees. Stores come
 * from UserAccountFactory, or from the UserAccount constructor where a test calls Load. SavedStore
 * fills a store and writes it to info.ini, so later steps start from a saved file. The tests check
 * list order, replacing and removing accounts, the encrypted file round trip, merging a file into
 * memory, and the defaults for missing fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aurelia.Interface;
using Xunit;

namespace UserAccount.Tests
{
    // Each test works on info.ini in a fresh working directory of its own. The tests of one class
    // run one after another, which keeps them from changing the directory under each other.
    public class UserAccountTests : IDisposable
    {
        private readonly string m_oldDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// Keeping the full path lets Dispose delete the directory after the working directory has
        /// moved away from it.
        /// </summary>
        private readonly string m_directory = Directory.CreateTempSubdirectory("useraccount").FullName;

        public UserAccountTests()
        {
            // From here on, every relative info.ini path in the store and in the tests resolves
            // inside this test's own directory.
            Directory.SetCurrentDirectory(m_directory);
        }

        public void Dispose()
        {
            // The old directory comes back before the delete, so the process no longer sits in the
            // directory being removed; the recursive delete also takes info.ini with it.
            Directory.SetCurrentDirectory(m_oldDirectory);
            Directory.Delete(m_directory, true);
        }

        private static IUserAccount NewStore()
        {
            return new UserAccountFactory().CreateUserAccountBehave();
        }

        /// <summary>
        /// Alice's password has non-ASCII characters to test the UTF-8 round trip, and bob's is
        /// empty; bob is added second and is listed first.
        /// </summary>
        private static IUserAccount SavedStore()
        {
            IUserAccount store = NewStore();
            store.update("alice", "pässwörd ✓", "a.ico", true, false, true, ConnectType.MC);
            store.update("bob", "", "b.ico", false, true, false, ConnectType.SURGE);
            store.DcSaveSettings();
            return store;
        }

        [Fact]
        public void MainPrintsEachAccountAndWritesTheFileBack()
        {
            SavedStore();
            // Dating the file back to 2000 lets the last assertion prove that Main wrote it again
            // rather than leaving it alone.
            File.SetLastWriteTimeUtc("info.ini", new DateTime(2000, 1, 1));
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            // The finally block restores the real console even if Main throws, so output from
            // later tests is not captured here.
            Console.SetOut(output);
            try
            {
                UserAccount.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(oldOut);
            }

            // The name line must be followed directly by the decrypted password, not the Base64
            // text kept in the file.
            Assert.Contains("name: alice" + Environment.NewLine + "password: pässwörd ✓", output.ToString());
            Assert.Contains("name: bob", output.ToString());
            Assert.True(File.GetLastWriteTimeUtc("info.ini") > new DateTime(2000, 1, 2));
        }

        [Fact]
        public void UpdateMovesTheAccountToTheFrontAndReplacesItsSettings()
        {
            IUserAccount store = NewStore();
            store.update("a", "1", "a.ico", false, false, false, ConnectType.MC);
            store.update("b", "2", "b.ico", false, false, false, ConnectType.MC);
            store.update("c", "3", "c.ico", false, false, false, ConnectType.MC);
            Assert.Equal(new[] { "c", "a", "b" }, store.DcLoadAllAccounts());

            store.update("b", "new", "n.ico", true, true, true, ConnectType.SURGE);

            Assert.Equal(new[] { "b", "a", "c" }, store.DcLoadAllAccounts());
            Assert.Equal("new", store.DcGetSetting("b").Password);
            Assert.Equal(ConnectType.SURGE, store.DcGetSetting("b").ConnectType);
        }

        [Fact]
        public void ListsTheAccountsAndReadsTheSettingsOfOne()
        {
            IUserAccount store = NewStore();
            store.update("alice", "secret", "a.ico", true, false, true, ConnectType.MC);
            store.update("bob", "hidden", "b.ico", false, true, false, ConnectType.SURGE);

            // The account added last comes first in the list.
            Assert.Equal(new[] { "bob", "alice" }, store.DcLoadAllAccounts());
            AssertSettings(store.DcGetSetting("alice"), "secret", "a.ico", true, false, true, ConnectType.MC);
        }

        [Fact]
        public void RemoveTakesTheAccountOutOfTheListAndTheSettings()
        {
            IUserAccount store = SavedStore();

            store.DcRemoveAccount("alice");

            Assert.Equal(new[] { "bob" }, store.DcLoadAllAccounts());
            // Reading a removed name throws rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => store.DcGetSetting("alice"));
        }

        [Fact]
        public void SavedAccountsLoadBackInOrderWithTheirPasswordsEncrypted()
        {
            SavedStore();
            // Only the Base64 of IV and cipher text is stored, so the plain characters do not
            // appear in the file.
            Assert.DoesNotContain("pässwörd", File.ReadAllText("info.ini"));

            IUserAccount store = NewStore();
            BooleanArgs<string> result = store.ClLoadAllSettings(null, null);

            Assert.True(result.Result);
            // Saving and loading again keeps bob ahead of alice.
            Assert.Equal(new[] { "bob", "alice" }, store.DcLoadAllAccounts());
            AssertSettings(store.DcGetSetting("alice"), "pässwörd ✓", "a.ico", true, false, true, ConnectType.MC);
            AssertSettings(store.DcGetSetting("bob"), "", "b.ico", false, true, false, ConnectType.SURGE);
        }

        [Fact]
        public void LoadAddsTheFileToWhatIsInMemoryAndDropsANameItHasAlready()
        {
            SavedStore();
            UserAccount store = new UserAccount();
            store.update("alice", "mine", "m.ico", false, false, false, ConnectType.AURELIA);

            // The file is read on top of memory: alice keeps "mine" and the file's alice is
            // dropped, while bob is added after her.
            store.Load();

            Assert.Equal(new[] { "alice", "bob" }, store.DcLoadAllAccounts());
            Assert.Equal("mine", store.DcGetSetting("alice").Password);
            Assert.Equal(ConnectType.SURGE, store.DcGetSetting("bob").ConnectType);
        }

        [Fact]
        public void WithoutTheFileClLoadAllSettingsFailsEmptyAndLoadChangesNothing()
        {
            UserAccount store = new UserAccount();
            store.update("carol", "c", "c.ico", false, false, false, ConnectType.MC);

            store.Load();
            Assert.Equal(new[] { "carol" }, store.DcLoadAllAccounts());

            // Without the file, Load leaves memory as it is, but ClLoadAllSettings returns false
            // and empties the list.
            Assert.False(store.ClLoadAllSettings(null, null).Result);
            Assert.Empty(store.DcLoadAllAccounts());
        }

        [Fact]
        public void MissingFieldsAndAnUnknownTypeLoadAsDefaultsAndSaveBack()
        {
            // A file with only the account name and an unrecognised type value: no password, icon
            // or flag lines.
            File.WriteAllLines("info.ini", new[] { "%Begin", "%Account", "dave", "%type", "BOGUS", "%End" });
            IUserAccount store = NewStore();

            Assert.True(store.ClLoadAllSettings(null, null).Result);
            // Missing strings come back as null, flags as false, and the unknown type as AURELIA.
            AssertSettings(store.DcGetSetting("dave"), null, null, false, false, false, ConnectType.AURELIA);

            store.DcSaveSettings();
            Assert.True(store.ClLoadAllSettings(null, null).Result);
            // The null password is saved as the empty one, so it loads back as "".
            Assert.Equal("", store.DcGetSetting("dave").Password);
        }

        /// <summary>
        /// Compares every field of one account; the property name IsRemeberPassword is used as it
        /// is declared.
        /// </summary>
        private static void AssertSettings(UserConnectConfig config, string password, string iconPath,
            bool isRememberPassword, bool isAutoLogon, bool isConnect, ConnectType type)
        {
            Assert.Equal(password, config.Password);
            Assert.Equal(iconPath, config.IconPath);
            Assert.Equal(isRememberPassword, config.IsRemeberPassword);
            Assert.Equal(isAutoLogon, config.IsAutoLogon);
            Assert.Equal(isConnect, config.IsConnect);
            Assert.Equal(type, config.ConnectType);
        }
    }
}
