using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using BusinessCardReaderHelper;
using Properties = BusinessCardReaderPro.Properties;
using BusinessCardReaderCommandLibrary;

namespace BusinessCardReaderPro
{
    /// <summary>
    /// Main form for the Business Card Reader application.
    /// </summary>
    public partial class frmBcrPro : Form
    {
        /// <summary>
        /// Encoding to use to create a V card file.
        /// </summary>
        public enum EncodingType
        {
            /// <summary>
            /// Utf8 encoding.
            /// </summary>
            Utf8,

            /// <summary>
            /// Latin (Western Europe) encoding.
            /// </summary>
            Win1252
        }

        /// <summary>
        /// Instance of BusinessCardReaderCommunication class to facilitate BCR communication.
        /// </summary>
        private readonly BusinessCardReaderCommunication _bcc = new BusinessCardReaderCommunication(9112, 2);

        /// <summary>
        /// Directory the scanned cards are copied to.
        /// </summary>
        private string _autoDestinationDirectory;

        /// <summary>
        /// CSV file the scanned cards are exported to.
        /// </summary>
        private string _autoDestinationCsvFile;

        /// <summary>
        /// Creates a new instance of the <see cref="frmBcrPro"/> class. Does not connect to any BCR.
        /// </summary>
        public frmBcrPro()
        {
            InitializeComponent();
            _bcc.BcrHidDeviceConnected += bcc_BcrHidDeviceConnected;
            _bcc.BcrHidDeviceDisconnected += bcc_BcrHidDeviceDisconnected;
        }

        #region override functions (WndProc)

        /// <summary>
        /// Overrides the <c>WndProc</c> method to react on Windows messages to detect BCR hot-plugging.
        /// </summary>
        /// <param name="m">The Windows message.</param>
        protected override void WndProc(ref Message m)
        {
            // The reader library sees every message first so it can raise the connect and
            // disconnect events. All messages still reach the base handler.
            _bcc.ParseMessages(ref m);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Overrides the <c>OnHandleCreated</c> method to register the application with a HID device.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The reader can only register for device notifications once the window handle exists,
            // so this runs after the base call.
            _bcc.RegisterHandle(Handle);
        }

        #endregion

        #region communication events

        /// <summary>
        /// Called when a BCR device gets disconnected.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void bcc_BcrHidDeviceDisconnected(object sender, EventArgs e)
        {
            ShowDisconnectedNotification();
            // Polling stops while no reader is attached. The connected handler turns it back on.
            timer.Enabled = false;
        }

        /// <summary>
        /// Called when a BCR device gets connected.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void bcc_BcrHidDeviceConnected(object sender, EventArgs e)
        {
            // The connected event can fire when the device is not yet usable, so the tip and
            // polling only start once IsConnected confirms it.
            if (!_bcc.IsConnected) return;
            ShowConnectedNotification();
            timer.Enabled = true;
        }

        #endregion

        #region settings

        /// <summary>
        /// Loads the saved Outlook option. The CSV and directory options always start unchecked,
        /// because their destination paths are only held in memory for this run.
        /// </summary>
        private void LoadSettings()
        {
            Properties.Settings.Default.Reload();
            autoOpenInOutlookToolStripMenuItem.Checked = Properties.Settings.Default.AutoOpenInOutlook;

            autoCopyToDocumentsDirectoryToolStripMenuItem.Checked = false;
            autoExportToCSVFileToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Saves only the Outlook option. The CSV and directory flags are always saved as false,
        /// matching LoadSettings.
        /// </summary>
        private void SaveSettings()
        {
            Properties.Settings.Default.AutoOpenInOutlook = autoOpenInOutlookToolStripMenuItem.Checked;

            Properties.Settings.Default.AutoExportToCsv = false;
            Properties.Settings.Default.AutoExportToDirectory = false;

            Properties.Settings.Default.Save();
        }

        #endregion

        #region UI actions

        /// <summary>
        /// Clicking the "Exit" context menu item should just close the application.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Late initialization for user settings...
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void frmBcrPro_Load(object sender, EventArgs e)
        {
            LoadSettings();
        }

        /// <summary>
        /// Shows the About box.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox dlg = new AboutBox();
            // Polling pauses while the modal About box is open, so no scan result appears behind
            // it.
            timer.Enabled = false;
            dlg.ShowDialog();
            timer.Enabled = true;
        }

        #endregion

        #region notifications

        /// <summary>
        /// Shows a notification that an invalid business card was scanned.
        /// </summary>
        private void ShowInvalidCardScanned()
        {
            niBcr.BalloonTipTitle = Properties.Resources.BcrPro_CdlInvalidCardScanned;
            niBcr.BalloonTipText = Properties.Resources.BcrPro_CardInUnrecognizedFormat;
            niBcr.BalloonTipIcon = ToolTipIcon.Warning;
            niBcr.ShowBalloonTip(1000);
        }

        /// <summary>
        /// Shows a notification that an error occured while trying to scan a business card.
        /// </summary>
        /// <param name="message">Detailed error message to show.</param>
        private void ShowErrorTooltip(string message)
        {
            niBcr.BalloonTipTitle = Properties.Resources.BcrPro_ErrorWhileScanningCard;
            niBcr.BalloonTipText = message;
            niBcr.BalloonTipIcon = ToolTipIcon.Error;
            niBcr.ShowBalloonTip(1000);
        }

        /// <summary>
        /// Shows a notification that a BCR device was connected.
        /// </summary>
        private void ShowConnectedNotification()
        {
            niBcr.BalloonTipTitle = Properties.Resources.BcrPro_CdlBcrConnected;
            niBcr.BalloonTipText = Properties.Resources.BcrPro_ReadyToScan;
            niBcr.BalloonTipIcon = ToolTipIcon.Info;
            niBcr.ShowBalloonTip(1000);
        }

        /// <summary>
        /// Shows a notification that a BCR device was disconnected.
        /// </summary>
        private void ShowDisconnectedNotification()
        {
            niBcr.BalloonTipTitle = Properties.Resources.BcrPro_CdlBcrDisconnected;
            niBcr.BalloonTipText = Properties.Resources.BcrPro_NoCdlBcrDevice;
            niBcr.BalloonTipIcon = ToolTipIcon.Info;
            niBcr.ShowBalloonTip(1000);
        }

        #endregion

        #region operations

        // Timer operation cycle
        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer stays off for the whole cycle so a slow read or a blocking dialog cannot
            // start a second tick on top of this one. The finally block always turns it back on,
            // even after a return.
            timer.Enabled = false;
            if (!_bcc.IsConnected) return;

            try
            {
                BcrOperations.ResponseGetStatus statusData = _bcc.ExecGetStatus();
                if (statusData.CardReady != BcrOperations.CardReadyInfo.Ready)
                    return;

                BcrOperations.ResponseReadCardGetCardInfo cardInfo = _bcc.ExecReadCardGetCardInfo();

                if (cardInfo.CardFormat == BcrOperations.CardFormatInfo.UnrecognizedFormat)
                {
                    ShowInvalidCardScanned();
                    return;
                }

                List<byte> responseData = new List<byte>();
                // Cards are read in 512-byte segments, rounded up, so a 1300-byte card takes 3
                // segments (1300/512 = 2.54). A length of 0 reads no segments and passes an empty
                // payload on.
                int numResponses = (int)Math.Ceiling(cardInfo.Length / 512.0d);
                for (int i = 0; i < numResponses; i++)
                {
                    BcrOperations.ResponseReadCardGetSegment cardData = _bcc.ExecReadCardGetSegment((ushort)i);
                    responseData.AddRange(cardData.SegmentData);
                }

                // Each scan uses two temporary files: the raw segment bytes go to one and the
                // decompressed data is written to the other. Both are deleted once read.
                string targetFileName = Path.GetTempFileName();
                string temporaryFileName = Path.GetTempFileName();

                File.WriteAllBytes(temporaryFileName, responseData.ToArray());
                Compressor.Decompress(temporaryFileName, targetFileName);
                File.Delete(temporaryFileName);

                VCardRdfData data = new VCardRdfData();
                data.LoadDataFromFile(targetFileName);
                File.Delete(targetFileName);

                PerformActions(data);
            }
            catch (Exception ex)
            {
                // Errors are only shown while the reader is still connected, so unplugging it in
                // the middle of a read does not raise an error tip on top of the disconnect
                // notice.
                if (_bcc.IsConnected)
                    ShowErrorTooltip(ex.Message);
            }
            finally
            {
                timer.Enabled = true;
            }
        }

        #region export to csv

        /// <summary>
        /// Exports a parsed data file to a CSV file.
        /// </summary>
        /// <param name="data">RDF structure retrieved from the card.</param>
        private void ExportToCsv(VCardRdfData data)
        {
            string exportHeader = CreateExportHeader();
            bool writeHeader = false;

            // corresponds to newly created file
            if (!File.Exists(_autoDestinationCsvFile))
            {
                // Creates an empty file so the header check below can read it the same way as an
                // existing file.
                FileStream stream = File.Open(_autoDestinationCsvFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                stream.Close();
            }

            #region check header

            string[] allLines = File.ReadAllLines(_autoDestinationCsvFile, Encoding.UTF8);
            // A header line is written when the file is empty or none of its lines starts with
            // the current header. A file that holds other data gets the header appended once,
            // below that data.
            if (!Array.Exists(allLines, line => line.StartsWith(exportHeader)))
                writeHeader = true;

            #endregion

            StreamWriter sw = File.AppendText(_autoDestinationCsvFile);
            if (writeHeader) sw.WriteLine(exportHeader);
            sw.WriteLine(CreateExportLine(data));
            sw.Close();
        }

        #endregion

        #region open in outlook

        private void OpenCardInOutlook(VCardRdfData data)
        {
            // UTF-8 is the default. Windows-1252 is used only when an Office version below 12 is
            // detected, and any failure while detecting keeps UTF-8.
            EncodingType type = EncodingType.Utf8;

            #region determine encoding

            try
            {
                if (OutlookHelper.IsOutlookInstalled())
                    if (OutlookHelper.GetOfficeVersion() < 12)
                        type = EncodingType.Win1252;
            }
            catch (Exception)
            {
            }

            #endregion

            string vCard = CreateVCard(data, type);

            // The .vcf extension is added to a fresh temp name so the shell opens the file with
            // the program registered for contact files. The extensionless temp file is deleted;
            // the .vcf stays for the program that opens it.
            string tmpFile = Path.GetTempFileName() + ".vcf";
            File.WriteAllText(tmpFile, vCard);
            File.Delete(Path.ChangeExtension(tmpFile, null));

            Process.Start(tmpFile);
        }

        private void PerformActions(VCardRdfData data)
        {
            // Each enabled action runs on its own, so one failure does not stop the others. Any
            // failure turns the tip into a warning that lists both the actions that worked and the
            // ones that failed.
            bool complete = true;

            niBcr.BalloonTipTitle = Properties.Resources.BcrPro_CardScanned;

            StringBuilder actionsPerformed = new StringBuilder();
            actionsPerformed.AppendLine(Properties.Resources.BcrPro_TheFollowingActionsWerePerformedSuccessfully);

            StringBuilder failedActions = new StringBuilder();
            failedActions.AppendLine(Properties.Resources.BcrPro_TheFollowingActionsFailed);

            if (autoCopyToDocumentsDirectoryToolStripMenuItem.Checked)
            {
                try
                {
                    CopyToDirectory(data);
                    actionsPerformed.AppendLine(Properties.Resources.BcrPro_TheCardWasCopiedToTheSpecifiedDirectory);
                }
                catch (Exception)
                {
                    failedActions.AppendLine(Properties.Resources.BcrPro_TheCardCouldNotBeCopiedToTheSpecifiedDirectory);
                    complete = false;
                }
            }

            if (autoExportToCSVFileToolStripMenuItem.Checked)
            {
                try
                {
                    ExportToCsv(data);
                    actionsPerformed.AppendLine(Properties.Resources.BcrPro_TheCardWasExportedToTheSpecifiedCSVFile);
                }
                catch (Exception)
                {
                    failedActions.AppendLine(Properties.Resources.BcrPro_TheCardCouldntBeExportedToTheSpecifiedCSVFile);
                    complete = false;
                }
            }

            if (autoOpenInOutlookToolStripMenuItem.Checked)
            {
                try
                {
                    OpenCardInOutlook(data);
                    actionsPerformed.AppendLine(Properties.Resources.BcrPro_TheCardWasOpenedInOutlook);
                }
                catch (Exception)
                {
                    failedActions.AppendLine(Properties.Resources.BcrPro_TheCardCouldntBeOpenedInOutlook);
                    complete = false;
                }
            }

            // print notification
            if (complete)
            {
                niBcr.BalloonTipText = actionsPerformed.ToString();
                niBcr.BalloonTipIcon = ToolTipIcon.Info;
            }
            else
            {
                // The blank line separates the success list from the failure list in the warning
                // tip.
                actionsPerformed.AppendLine();
                niBcr.BalloonTipText = actionsPerformed + failedActions.ToString();
                niBcr.BalloonTipIcon = ToolTipIcon.Warning;
            }

            niBcr.ShowBalloonTip(1000);
        }

        #endregion

        #region copy to directory

        private void CopyToDirectory(VCardRdfData data)
        {
            // The name is built as "Family Given - Organisation", with characters that are not
            // allowed in file names turned into underscores. Two cards that give the same name
            // overwrite each other's files.
            string fileName = ToFileName(data.NameFamilyName + " " + data.NameGivenName + " - " + data.OrganisationOrganisationName);
            string vCard = CreateVCard(data, EncodingType.Utf8);
            File.WriteAllText(Path.Combine(_autoDestinationDirectory, fileName + ".vcf"), vCard);
            data.SaveDataToFile(Path.Combine(_autoDestinationDirectory, fileName + ".vcard-rdf"));
        }

        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars lists with '_'. Every other
        /// character is kept, so the length never changes.
        /// </summary>
        private static string ToFileName(string name)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                sb.Append(Array.IndexOf(invalidChars, c) >= 0 ? '_' : c);
            return sb.ToString();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Characters that Windows-1252 cannot represent are replaced by the encoder's fallback
        /// character during the conversion.
        /// </summary>
        public string ConvertUTF8ToWin1252(string source)
        {
            Encoding utf8 = new UTF8Encoding();
            Encoding win1252 = Encoding.GetEncoding(1252);

            byte[] utf8Bytes = utf8.GetBytes(source);
            byte[] win1252Bytes = Encoding.Convert(utf8, win1252, utf8Bytes);

            return win1252.GetString(win1252Bytes);
        }

        /// <summary>
        /// Returns the text unchanged for UTF-8 and converts it only for Windows-1252.
        /// </summary>
        private string ConvertToEncoding(string s, EncodingType type)
        {
            if (type == EncodingType.Win1252)
                return ConvertUTF8ToWin1252(s);

            return s;
        }

        #endregion

        #region Export

        // format of export: all semicolon-separated
        private static string CreateExportHeader()
        {
            return
                "FormattedName;FamilyName;GivenName;AdditionalName;HonorifixPrefix;HonorificSuffix;Role;Url;Email;OrganisationName;OrganisationUnit;Address1StreetAddress;Address1Locality;Address1PostalCode;Address1Country;Address2StreetAddress;Address2Locality;Address2PostalCode;Address2Country;Address3StreetAddress;Address3Locality;Address3PostalCode;Address3Country;Tel1Nr;Tel1Type;Tel1Area;Tel2Nr;Tel2Type;Tel2Area;Tel3Nr;Tel3Type;Tel3Area";
        }

        /// <summary>
        /// The output must keep the same column order as CreateExportHeader. Each line holds 11
        /// name fields, then three address blocks of 4 fields and three phone blocks of 3 fields.
        /// Missing entries are left as empty fields, and entries past the third are dropped. Values
        /// are written as-is, so a semicolon inside a value shifts the columns.
        /// </summary>
        private static string CreateExportLine(VCardRdfData data)
        {
            StringBuilder sb = new StringBuilder();

            // name
            sb.Append(data.FormattedName + ";" + data.NameFamilyName + ";" + data.NameGivenName + ";" +
                                     data.NameAdditionalName + ";" + data.NameHonorificPrefix + ";" +
                                     data.NameHonorificSuffix + ";" + data.Role + ";" + data.Url + ";" + data.Email +
                                     ";" + data.OrganisationOrganisationName + ";" + data.OrganisationOrganisationUnit +
                                     ";");

            // addresses
            for (int i = 0; i < 3; i++)
            {
                if (i < data.Addresses.Count)
                    sb.Append(data.Addresses[i].StreetAddress + ";" + data.Addresses[i].Locality + ";" +
                              data.Addresses[i].PostalCode + ";" + data.Addresses[i].CountryName + ";");
                else
                    sb.Append(";;;;");
            }

            // phone numbers
            for (int i = 0; i < 3; i++)
            {
                if (i < data.PhoneNumbers.Count)
                {
                    string type, area;

                    // For the CSV, Cell is checked before Fax. CreateVCard checks Fax first, so a
                    // number flagged as both is typed differently in the two outputs.
                    if (data.PhoneNumbers[i].IsCell) type = "Cell";
                    else if (data.PhoneNumbers[i].IsFax) type = "Fax";
                    else type = "Voice";

                    if (data.PhoneNumbers[i].IsHome) area = "Home";
                    else area = "Work";

                    sb.Append(data.PhoneNumbers[i].PhoneNr + ";" + type + ";" + area + ";");
                }
                else
                {
                    sb.Append(";;;");
                }
            }

            return sb.ToString();
        }

        #endregion

        #region create vcard

        /// <summary>
        /// Builds a vCard 2.1 and adds the charset parameter to the text fields. EMAIL and TEL
        /// lines carry no charset and are never converted.
        /// </summary>
        private string CreateVCard(VCardRdfData data, EncodingType type)
        {
            string charset = type == EncodingType.Win1252 ? "CHARSET=Windows-1252" : "CHARSET=utf-8";

            StringBuilder sb = new StringBuilder(2000);

            // vcard start
            sb.AppendLine("BEGIN:VCARD");

            // vcard version
            sb.AppendLine("VERSION:2.1");

            // formatted name
            sb.AppendLine(string.Format("FN;{0}:{1}", charset, ConvertToEncoding(data.FormattedName, type)));

            // name
            sb.AppendLine(string.Format("N;{0}:{1};{2};{3};{4};{5}", charset, ConvertToEncoding(data.NameFamilyName, type),
                                        ConvertToEncoding(data.NameGivenName, type), "", ConvertToEncoding(data.NameHonorificPrefix, type),
                                        ConvertToEncoding(data.NameHonorificSuffix, type)));

            // email
            sb.AppendLine(string.Format("EMAIL:{0}", data.Email));

            // role
            sb.AppendLine(string.Format("TITLE;{0}:{1}", charset, ConvertToEncoding(data.Role, type)));

            // organization
            sb.AppendLine(string.Format("ORG;{0}:{1};{2}", charset, ConvertToEncoding(data.OrganisationOrganisationName, type),
                                        ConvertToEncoding(data.OrganisationOrganisationUnit, type)));

            // url
            sb.AppendLine(string.Format("URL;WORK;{0}:{1}", charset, ConvertToEncoding(data.Url, type)));

            // addresses
            foreach (Address address in data.Addresses)
            {
                sb.AppendLine(string.Format("ADR;{0}:;;{1};{2};;{3};{4}", charset, ConvertToEncoding(address.StreetAddress, type),
                                            ConvertToEncoding(address.Locality, type), ConvertToEncoding(address.PostalCode, type),
                                            ConvertToEncoding(address.CountryName, type)));
            }

            // phone numbers
            foreach (PhoneNumber number in data.PhoneNumbers)
            {
                string linetype, subtype;

                // parse 3 different types (work, cell, fax)
                if (number.IsFax)
                    linetype = "FAX";
                else if (number.IsCell)
                    linetype = "CELL";
                else
                    linetype = "TEL";

                // parse 2 different subtypes
                if (number.IsHome)
                    subtype = "HOME";
                else
                    subtype = "WORK";

                sb.AppendLine(string.Format("TEL;{0};{1}:{2}", subtype, linetype, number.PhoneNr));
            }

            // vcard end
            sb.AppendLine("END:VCARD");

            return sb.ToString();
        }

        #endregion

        #region settings

        /// <summary>
        /// Toggling the "Automatically open in Outlook" option.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void autoOpenInOutlookToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Toggling the "Automatically export to CSV file" option.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void autoExportToCSVFileToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (!autoExportToCSVFileToolStripMenuItem.Checked)
            {
                SaveSettings();
                return;
            }

            // Canceling the dialog leaves the item checked with no file chosen, so later exports
            // fail and are reported as failed actions.
            OpenFileDialog openDlg = new OpenFileDialog
                                         {
                                             CheckFileExists = false,
                                             Multiselect = false,
                                             Filter = Properties.Resources.BcrPro_CommaSeparatedValuesFileAllFiles,
                                             AddExtension = true,
                                             InitialDirectory =
                                                 Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                         };

            if (openDlg.ShowDialog() == DialogResult.OK)
            {
                _autoDestinationCsvFile = openDlg.FileName;
                autoExportToCSVFileToolStripMenuItem.Checked = true;
            }

            SaveSettings();
        }

        /// <summary>
        /// Toggling the "Automatically copy to Documents directory" option.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void autoCopyToDocumentsDirectoryToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (!autoCopyToDocumentsDirectoryToolStripMenuItem.Checked)
            {
                SaveSettings();
                return;
            }

            // The folder is only asked for once per run. After that, turning the option back on
            // reuses the folder chosen earlier.
            if (string.IsNullOrEmpty(_autoDestinationDirectory))
            {
                FolderBrowserDialog folderDlg = new FolderBrowserDialog
                                                    {
                                                        ShowNewFolderButton = true,
                                                        SelectedPath =
                                                            Environment.GetFolderPath(
                                                                Environment.SpecialFolder.Personal)
                                                    };

                if (folderDlg.ShowDialog() == DialogResult.OK)
                {
                    // A folder that does not exist is still stored after the warning, so copies
                    // into it fail later and are reported as failed actions.
                    if (!Directory.Exists(folderDlg.SelectedPath))
                    {
                        niBcr.BalloonTipTitle = Properties.Resources.BcrPro_CdlBcr;
                        niBcr.BalloonTipText = Properties.Resources.BcrPro_TheSelectedDirectoryWasInvalid;
                        niBcr.BalloonTipIcon = ToolTipIcon.Warning;
                        niBcr.ShowBalloonTip(1000);
                    }

                    _autoDestinationDirectory = folderDlg.SelectedPath;
                    autoCopyToDocumentsDirectoryToolStripMenuItem.Checked = true;
                }
            }

            SaveSettings();
        }

        #endregion

        #endregion
    }
}
