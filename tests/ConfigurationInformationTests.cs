/*
 * Tests that ConfigurationInformation reads its settings from the current user's registry key as
 * it is constructed and writes them back through storeData or its finalizer. Each test starts with
 * the key deleted. Read sees what a fresh instance loads; Store writes directly, with finalization
 * suppressed. Together they check the first-run defaults, that a password is not kept as plain
 * UTF-16 bytes, and that login data is kept only while saving is on.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using FillMyMug;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FillMyMug's settings in the current user's registry (Mono keeps one under ~/.mono).
    /// </summary>
    public class ConfigurationInformationTests
    {
        private const string Key = @"Software\Veldavo\FillMyMug";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts as a first run with no
        /// key.
        /// </summary>
        public ConfigurationInformationTests()
        {
            if (Registry.CurrentUser.OpenSubKey(Key) != null)
                Registry.CurrentUser.DeleteSubKeyTree(Key);
        }

        /// <summary>
        /// runs the work on a thread of its own, then has the instances it made finalized, which
        /// stores them
        /// </summary>
        private static void Finalized(ThreadStart work)
        {
            // Once the thread has ended, nothing on the test's own stack still refers to the
            // instances it made, so the collection below can queue their finalizers.
            Thread thread = new Thread(work);
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// what OK does; the process may end before the instance is finalized
        /// </summary>
        private static void Store(bool save, string name, string password, string album)
        {
            ConfigurationInformation config = new ConfigurationInformation();
            // With finalization suppressed, only the storeData call below writes; a finalizer
            // running later could otherwise overwrite what a following Read or Store put in the
            // key.
            GC.SuppressFinalize(config);
            config.saveUserLoginInfo = save;
            config.userName = name;
            config.userPassword = password;
            config.defaultAlbum = album;
            config.storeData();
        }

        /// <summary>
        /// what a new instance reads: name|password|album|save
        /// </summary>
        private static string Read()
        {
            string seen = null;
            Finalized(delegate
            {
                ConfigurationInformation config = new ConfigurationInformation();
                seen = config.userName + "|" + config.userPassword + "|" + config.defaultAlbum + "|" + config.saveUserLoginInfo;
            });
            return seen;
        }

        [Fact]
        public void FirstRunMakesTheKeyWithTheDefaults()
        {
            // No key exists yet, so the instance gets the defaults; when it is finalized it
            // creates the key, including a binary password value.
            Assert.Equal("||Default Fill My Mug Album|False", Read());

            RegistryKey key = Registry.CurrentUser.OpenSubKey(Key);
            Assert.Equal("Default Fill My Mug Album", key.GetValue("userDefaultAlbum"));
            Assert.IsType<byte[]>(key.GetValue("userPassword"));
        }

        [Fact]
        public void StoredValuesAreReadBackAndLoginOnlyWhileSaving()
        {
            Store(true, "me@example.com", "secret", "Holidays");

            Assert.Equal("me@example.com|secret|Holidays|True", Read());
            // The password is stored, but not as the plain Unicode bytes of the text.
            Assert.NotEqual(Encoding.Unicode.GetBytes("secret"), (byte[])Registry.CurrentUser.OpenSubKey(Key).GetValue("userPassword"));

            Store(false, "other@example.com", "", "Birthdays");

            // Name and password were given but saving was off, so they read back empty while the
            // album is kept.
            Assert.Equal("||Birthdays|False", Read());
        }

        [Fact]
        public void FinalizingDoesNotThrowWhenTheKeyIsGone()
        {
            ConfigurationInformation config = new ConfigurationInformation();
            GC.SuppressFinalize(config);
            Registry.CurrentUser.DeleteSubKeyTree(Key);

            // Finalize is protected and C# cannot call it, so reflection does; an exception inside
            // it would reach the test wrapped in TargetInvocationException and fail it.
            typeof(ConfigurationInformation).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(config, null);
        }
    }
}
