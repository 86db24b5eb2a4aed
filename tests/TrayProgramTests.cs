/*
 * Checks the tray form end to end: card files dropped into a temporary reader folder must be
 * copied as vCard and RDF files and appended to a CSV file, while unreadable files only raise
 * balloon tips. Each test builds a fresh reader and output folder and points the environment
 * variable at the reader folder. It then switches the auto actions on through reflection, skipping
 * their dialogs. The form runs on a separate STA thread, and the tests wait on a condition before
 * asserting on the files and the tray icon's balloon.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BusinessCardReaderHelper;
using BusinessCardReaderPro;
using Xunit;

namespace BusinessCardReader.Tests
{
    public class TrayProgramTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly string _reader = Path.Combine(Path.GetTempPath(), "bcr-test-" + Guid.NewGuid().ToString("N"));
        private readonly string _output = Path.Combine(Path.GetTempPath(), "bcr-out-" + Guid.NewGuid().ToString("N"));

        public TrayProgramTests()
        {
            Directory.CreateDirectory(_reader);
            Directory.CreateDirectory(_output);
            // Set in the constructor, so it happens before any form in the test is created.
            Environment.SetEnvironmentVariable("BCR_READER_DIR", _reader);
        }

        /// <summary>
        /// Runs the form on a thread of its own, as Program does, so that its timers end with it.
        /// </summary>
        private static void OnUiThread(Action body)
        {
            ExceptionDispatchInfo failure = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
            });
            // WinForms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Rethrows on the calling thread with the original stack trace kept, so failed asserts
            // inside the body still fail the test.
            if (failure != null) failure.Throw();
        }

        /// <summary>
        /// Turns an action on as its menu item does, with the destination that its dialog would set.
        /// </summary>
        private static void TurnOn(frmBcrPro form, string item, string destinationField, string destination)
        {
            typeof(frmBcrPro).GetField(destinationField, Private).SetValue(form, destination);
            var menuItem = (ToolStripMenuItem) typeof(frmBcrPro).GetField(item, Private).GetValue(form);
            // Removing a delegate built from the same method and target detaches the form's own
            // handler. Setting Checked then turns the action on without running that handler and
            // its dialog.
            menuItem.CheckedChanged -= (EventHandler) Delegate.CreateDelegate(typeof(EventHandler), form,
                typeof(frmBcrPro).GetMethod(item + "_CheckedChanged", Private));
            menuItem.Checked = true;
        }

        private static NotifyIcon TrayIcon(frmBcrPro form)
        {
            return (NotifyIcon) typeof(frmBcrPro).GetField("niBcr", Private).GetValue(form);
        }

        private void InsertCard(string name, string family, string given)
        {
            var card = new VCardRdfData
            {
                FormattedName = given + " " + family, NameHonorificPrefix = "Dr.", NameGivenName = given,
                NameAdditionalName = "", NameFamilyName = family, NameHonorificSuffix = "Jr.",
                OrganisationOrganisationName = "Acme", OrganisationOrganisationUnit = "", Role = "", Url = "",
                Email = "", UniqueId = name
            };
            card.Addresses.Add(new Address { StreetAddress = "1 Main St", Locality = "Springfield", PostalCode = "12345", CountryName = "Utopia" });
            card.PhoneNumbers.Add(new PhoneNumber("555-1", true, false, false, true));
            // The card is saved to a temporary file first, then compressed into the reader folder
            // under the given name.
            var rdf = Path.GetTempFileName();
            card.SaveDataToFile(rdf);
            Compressor.Compress(rdf, Path.Combine(_reader, name));
        }

        [Fact]
        public void ScannedCardsAreCopiedToTheFolderAndExportedToTheCsvFile()
        {
            var csv = Path.Combine(_output, "cards.csv");
            InsertCard("1.card", "Doe", "Jane");
            InsertCard("2.card", "Roe", "Rita");
            // Gives 2.card a write time one second after 1.card, so the two cards are ordered: the
            // asserts below expect Jane's row before Rita's.
            File.SetLastWriteTimeUtc(Path.Combine(_reader, "2.card"), DateTime.UtcNow.AddSeconds(1));

            OnUiThread(() =>
            {
                var form = new frmBcrPro();
                TurnOn(form, "autoCopyToDocumentsDirectoryToolStripMenuItem", "_autoDestinationDirectory", _output);
                TurnOn(form, "autoExportToCSVFileToolStripMenuItem", "_autoDestinationCsvFile", csv);
                // Reading Handle creates the window without showing it.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                // Three lines means the header plus one row for each of the two cards.
                CommandLibraryTests.PumpUntil(() => File.Exists(csv) && File.ReadAllLines(csv).Length == 3);
                Assert.Equal(ToolTipIcon.Info, TrayIcon(form).BalloonTipIcon);
                form.Dispose();
            });

            var lines = File.ReadAllLines(csv);
            Assert.StartsWith("FormattedName;FamilyName;GivenName;", lines[0]);
            var columns = lines[1].Split(';');
            // Every row has 33 columns. Columns 0 to 5 hold the name parts, 11 to 14 the address
            // and 23 to 25 the phone.
            Assert.Equal(33, columns.Length);
            Assert.Equal(new[] { "Jane Doe", "Doe", "Jane", "", "Dr.", "Jr." }, columns.Take(6));
            Assert.Equal(new[] { "1 Main St", "Springfield", "12345", "Utopia" }, columns.Skip(11).Take(4));
            Assert.Equal(new[] { "555-1", "Cell", "Work" }, columns.Skip(23).Take(3));
            Assert.StartsWith("Rita Roe;Roe;", lines[2]);

            // The file name is built from family name, given name and organisation: "Doe", "Jane"
            // and "Acme" give "Doe Jane - Acme".
            var vcf = File.ReadAllLines(Path.Combine(_output, "Doe Jane - Acme.vcf"));
            Assert.Contains("N;CHARSET=utf-8:Doe;Jane;;Dr.;Jr.", vcf);
            Assert.Contains("ADR;CHARSET=utf-8:;;1 Main St;Springfield;;12345;Utopia", vcf);
            Assert.Contains("TEL;WORK;CELL:555-1", vcf);
            var rdf = new VCardRdfData();
            rdf.LoadDataFromFile(Path.Combine(_output, "Doe Jane - Acme.vcard-rdf"));
            // The copied RDF keeps the source file name as its UniqueId.
            Assert.Equal("1.card", rdf.UniqueId);
            Assert.Equal("555-1 (Work/Cell)", rdf.PhoneNumbers.Single().ToString());
        }

        [Fact]
        public void CardsThatCannotBeReadGiveTheirBalloons()
        {
            // Plain text placed in the reader folder must raise a Warning balloon.
            File.WriteAllText(Path.Combine(_reader, "1.card"), "not a card");

            OnUiThread(() =>
            {
                var form = new frmBcrPro();
                TurnOn(form, "autoCopyToDocumentsDirectoryToolStripMenuItem", "_autoDestinationDirectory", _output);
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                CommandLibraryTests.PumpUntil(() => TrayIcon(form).BalloonTipIcon == ToolTipIcon.Warning);
                Assert.Equal("Invalid card scanned", TrayIcon(form).BalloonTipTitle);

                // A short byte sequence that is not a readable card must raise an Error balloon
                // instead.
                File.WriteAllBytes(Path.Combine(_reader, "2.card"), new byte[] { 0x1F, 0x8B, 0x00, 0x01, 0x02 });
                CommandLibraryTests.PumpUntil(() => TrayIcon(form).BalloonTipIcon == ToolTipIcon.Error);
                Assert.Equal("Error while scanning the card", TrayIcon(form).BalloonTipTitle);
                form.Dispose();
            });

            // Neither bad file may leave anything in the output folder.
            Assert.Empty(Directory.GetFiles(_output));
        }
    }
}
