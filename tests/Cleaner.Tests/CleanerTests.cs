/*
 * xUnit tests for hiding, encryption, renaming, file state, stored records, users, the licence
 * call and the timer. Each test object makes its own folder under \tmp\cleaner-tests with a random
 * GUID and fills a 2500-byte buffer from a fixed seed. NewFile writes that buffer as photo.jpg.
 * Parallel runs are turned off because users and records share the program's folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cleaner.Framework;
using Xunit;

//the users and file records are shared files in the program's folder
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cleaner.Tests
{
    public class CleanerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new object for each test, so each test gets a fresh folder, which Dispose
        /// deletes with its contents.
        /// </summary>
        private readonly string _folder = @"\tmp\cleaner-tests\" + Guid.NewGuid().ToString("N");
        private readonly byte[] _plain = new byte[2500];

        public CleanerTests()
        {
            Directory.CreateDirectory(_folder);
            // Seed 7 gives the same bytes on every run.
            new Random(7).NextBytes(_plain);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private CleanerFile NewFile(string ownerUserName)
        {
            // The file is rewritten on each call. Only the name and owner are set, with no
            // encryption flags.
            File.WriteAllBytes(_folder + @"\photo.jpg", _plain);
            CleanerFile file = new CleanerFile();
            file.FileName = _folder + @"\photo.jpg";
            file.OwnerUserName = ownerUserName;
            return file;
        }

        //the names in the folder, whatever separator the host puts before them
        private string[] FileNames()
        {
            // Stripping the folder lets the asserts compare bare names such as "photo.jpg".
            return Array.ConvertAll(Directory.GetFiles(_folder), Path.GetFileName);
        }

        [Fact]
        public void HideFileManglesAndEncryptsAndUnHideFileRestores()
        {
            Entity user = new Entity();
            user.UserName = "hide-test";
            user.Password = "secret";
            user.Save();
            CleanerFile file = NewFile("hide-test");
            file.EncryptFileName = true;
            file.EncryptFile = true;

            file.HideFile("hide-test", "secret");

            string hiddenName = file.ID + "." + ConfigService.Instance.HiddenFileNameEnding;
            Assert.Equal(new[] { hiddenName }, FileNames());
            Assert.NotEqual(_plain, File.ReadAllBytes(_folder + @"\" + hiddenName));
            Assert.Equal(FileStatus.Hidden, file.Status);
            Assert.Equal(FileAttributes.Hidden, file.AttributesCurrent);
            // The key is the password followed by the user name: "secret" + "hide-test".
            Assert.Equal("secrethide-test", file.GetCurrentEncryptionKey);
            //the record keeps no key, yet a record read back from it unhides the file
            string recordPath = Application.StartupPath + @"\" + file.ID + ".xml";
            // The record must not contain the password, yet unhiding a record read back from disk
            // works, so the key comes from the arguments.
            Assert.DoesNotContain("secret", File.ReadAllText(recordPath));
            CleanerFile stored = ReadRecord(recordPath);

            stored.UnHideFile("hide-test", "secret");

            // Only photo.jpg remains, so no temporary file is left behind.
            Assert.Equal(new[] { "photo.jpg" }, FileNames());
            Assert.Equal(_plain, File.ReadAllBytes(_folder + @"\photo.jpg"));
            Assert.Equal(FileStatus.Visible, stored.Status);
            Assert.False(stored.GetFileEncryptionStatus);
            Assert.False(stored.GetFileNameEncryptionStatus);
        }

        [Fact]
        public void EncryptAndDecryptChangeTheFileInPlace()
        {
            CleanerFile file = NewFile("");
            file.EncryptionKey = "key";

            file.Encrypt();
            //the encrypted file loses its association with the program that opens photos
            string encryptedName = "photo." + ConfigService.Instance.HiddenFileNameEnding;
            Assert.True(file.GetFileEncryptionStatus);
            Assert.Equal(new[] { encryptedName }, FileNames());
            Assert.NotEqual(_plain, File.ReadAllBytes(_folder + @"\" + encryptedName));

            file.Decrypt();
            Assert.False(file.GetFileEncryptionStatus);
            // Decrypt restores the contents but keeps the changed name.
            Assert.Equal(new[] { encryptedName }, FileNames());
            Assert.Equal(_plain, File.ReadAllBytes(_folder + @"\" + encryptedName));
        }

        [Fact]
        public void DecryptWithAnotherKeyIsRefusedAndLeavesTheFile()
        {
            CleanerFile file = NewFile("");
            file.EncryptionKey = "key";
            file.Encrypt();
            // The path is taken after Encrypt, so it points at the renamed file.
            string encryptedPath = file.CurrentPathAndFileName;
            byte[] encrypted = File.ReadAllBytes(encryptedPath);

            file.EncryptionKey = "another key";
            // The check values differ, so Decrypt throws. The asserts below confirm the name, the
            // bytes and the encryption flag are unchanged.
            Assert.Throws<CryptographicException>(() => file.Decrypt());

            Assert.Equal(new[] { Path.GetFileName(encryptedPath) }, FileNames());
            Assert.Equal(encrypted, File.ReadAllBytes(encryptedPath));
            Assert.True(file.GetFileEncryptionStatus);
        }

        [Fact]
        public void ManglePhysicalNameRenamesTheFileToItsId()
        {
            CleanerFile file = NewFile("");
            file.EncryptFileName = true;

            file.ManglePhysicalName();

            string mangledName = file.ID + "." + ConfigService.Instance.HiddenFileNameEnding;
            Assert.Equal(mangledName, file.GetCurrentFileName);
            Assert.Equal(new[] { mangledName }, FileNames());
            // Renaming without encryption leaves the contents equal to the plain bytes.
            Assert.Equal(_plain, File.ReadAllBytes(_folder + @"\" + mangledName));
        }

        [Fact]
        public void StateOfAPresentASmallAndAMissingFile()
        {
            CleanerFile file = NewFile("");
            // FilePath keeps the trailing separator.
            Assert.Equal(_folder + @"\", file.FilePath);
            Assert.Equal("photo.jpg", file.FileNameWithoutPath);
            Assert.Equal(CleanerFileWarning.NoErrors, file.PhysicalFileMissing);
            // 2500 bytes are expected as 2 and 10 bytes as 1. A deleted file and a path in a
            // missing folder also give 1, with no exception.
            Assert.Equal(2, file.FileSize);

            File.WriteAllBytes(file.FileName, new byte[10]);
            Assert.Equal(1, file.FileSize);

            File.Delete(file.FileName);
            Assert.Equal(CleanerFileWarning.FileMissing, file.PhysicalFileMissing);
            Assert.Equal(1, file.FileSize);

            file.FileName = _folder + @"\gone\photo.jpg";
            Assert.Equal(1, file.FileSize);
        }

        [Fact]
        public void SaveStoresTheRecordWhereANewInstanceReplacesIt()
        {
            CleanerFile file = NewFile("");
            // The path is built before Save, so the ID must already be fixed on a new file.
            string recordPath = Application.StartupPath + @"\" + file.ID + ".xml";

            file.Save();
            Assert.Equal(FileStatus.Visible, ReadRecord(recordPath).Status);

            file.Status = FileStatus.Public;
            // Instance writes records with File.Create under the same ID name, so this Save
            // replaces the first record.
            file.Save();
            CleanerFile stored = ReadRecord(recordPath);
            Assert.Equal(FileStatus.Public, stored.Status);
            Assert.Equal(file.FileName, stored.FileName);
        }

        private static CleanerFile ReadRecord(string recordPath)
        {
            using (FileStream stream = File.OpenRead(recordPath))
            {
                // Reads the record with the same XmlSerializer type that Instance uses to write
                // it.
                return (CleanerFile)new XmlSerializer(typeof(CleanerFile)).Deserialize(stream);
            }
        }

        [Fact]
        public void EntitySaveReplacesTheUserAndReadEntityReadsItBack()
        {
            Entity user = new Entity();
            user.UserName = "settings-test";
            user.Password = "first";
            user.Save();
            user.Password = "second";
            // Two saves with the same name must leave one entry that holds the second password and
            // the same ID.
            user.Save();

            Assert.Equal("second", ConfigService.Instance.ReadEntity("settings-test").Password);
            Assert.Equal(user.ID, ConfigService.Instance.ReadEntity("settings-test").ID);

            // The GUID makes the name unique, so no stored entry can match it.
            Entity unknown = ConfigService.Instance.ReadEntity("nobody-" + Guid.NewGuid());
            Assert.StartsWith("nobody-", unknown.UserName);
            Assert.Equal("", unknown.Password);
        }

        [Fact]
        public void AuthenticateApplicationSendsTheKeyAndReturnsTheRefusal()
        {
            // The port comes from the configured service URL, so LicenceService.exe listens where
            // WebServiceAccessor sends its call. It runs through mono.
            string port = new Uri(ConfigurationManager.AppSettings["AuthorizationServiceUrl"]).Port.ToString();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Application.StartupPath, "LicenceService.exe") + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process licenceService = Process.Start(start))
            {
                try
                {
                    // The first line is the listening banner. Reading it waits until the listener
                    // is up before the call is made.
                    licenceService.StandardOutput.ReadLine();
                    Guid key = Guid.NewGuid();

                    Assert.Equal("", WebServiceAccessor.AuthenticateApplication(key));
                    // The service prints one line per request ending with the serial key, so this
                    // checks that the GUID text was sent.
                    Assert.EndsWith("for key " + key.ToString(), licenceService.StandardOutput.ReadLine());
                }
                finally
                {
                    // The service loops forever, so it is killed even when an assert fails.
                    licenceService.Kill();
                }
            }
        }

        [Fact]
        public void HiPerfTimerTimesASleepAndWritesTheNote()
        {
            string log = Application.StartupPath + @"\timer-test.txt";
            // Deleting first means the asserts see only this run's text. File.Delete does not
            // throw when the file is absent.
            File.Delete(log);
            HiPerfTimer timer = new HiPerfTimer();

            timer.Start();
            Thread.Sleep(50);
            timer.Stop("timer-test", "a short sleep");

            // Duration is in seconds, so a 50 ms sleep must give at least 0.05.
            Assert.True(timer.Duration >= 0.05, "Duration " + timer.Duration);
            string written = File.ReadAllText(log);
            Assert.Contains("Event: a short sleep", written);
            // The text must hold Duration as its default ToString form.
            Assert.Contains("Total Time: " + timer.Duration, written);
        }
    }
}
