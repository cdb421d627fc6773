/*
 * These tests drive the program's start-up and its main window through scripted dialog handlers.
 * Each test queues handlers on a DialogDriver in the order the forms and message boxes are
 * expected to appear, then runs Program.Main or MainForm and checks the captured messages and
 * forms. The licence file is deleted before each run so every start begins unregistered.
 * Preferences, the tool-tip event and the trodal mode are static, so the tests that change them
 * put them back in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ClassLibraryShared;
using Xunit;

namespace MiteVex.Tests
{
    /// <summary>
    /// The start as Program.Main runs it: the licence gate, then the main window.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The path where the licence is stored, read by member name from a new XmlLicenseKey; it
        /// is the same file the registration code writes.
        /// </summary>
        static readonly string LicenceFile = DialogDriver.Get<string>(new XmlLicenseKey(), "settingsFileFullPath");

        static void RunProgram(DialogDriver driver)
        {
            // Deleting the stored licence first makes every run start unregistered, whatever an
            // earlier test saved.
            File.Delete(LicenceFile);
            // Disposing the driver ends its scripted handling once Main returns or throws.
            using (driver)
            {
                // Main is non-public and static, so it is found by reflection and invoked with an
                // empty argument array.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
                // Done must be true, so a run that skips or stops short of a scripted step fails
                // here.
                Assert.True(driver.Done);
            }
        }

        /// <summary>Raises the button's Click as a click does, whether or not the designer shows it.</summary>
        static void Click(Form form, string button)
        {
            // Button.PerformClick does nothing when the button cannot be selected, so the
            // protected OnClick is invoked instead.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DialogDriver.Get<Button>(form, button), new object[] { EventArgs.Empty });
        }

        static string LicenceFileOffering(int productId)
        {
            // One temp file per product ID; WriteAllText overwrites it on each call.
            string path = Path.Combine(Path.GetTempPath(), "mitevex-licence-" + productId + ".xml");
            File.WriteAllText(path, "<Settings><CustomerName>Test Lab</CustomerName><ProductId>" + productId +
                "</ProductId><LicenseKey>ABCDE-FGHIJ-KLMNO-PQRST-UVWXY</LicenseKey></Settings>");
            return path;
        }

        /// <summary>
        /// Fills in and confirms the open-file dialog that the registration button shows.
        /// </summary>
        static void ChooseFile(Form dialog, string path)
        {
            // The file dialog object is reached through the shown dialog form's "owner" member;
            // its combo box and Open button are then read from it by name.
            object fileDialog = DialogDriver.Get<object>(dialog, "owner");
            DialogDriver.Get<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
            DialogDriver.Get<Button>(fileDialog, "openSaveButton").PerformClick();
        }

        [Fact]
        public void WithoutLicence_FreeVersionOpensTheMainWindow()
        {
            // The status text is read inside the handler, while the licence form is still open.
            string status = null;
            var driver = new DialogDriver()
                .On<LicenseForm>(f => { status = DialogDriver.Get<TextBox>(f, "txtRegistrationStatus").Text; Click(f, "buttonFreeMode"); })
                .OnMessage()
                .On<MainForm>(f => f.Close());
            // Expected order: licence form, then a message box, then the main window.
            RunProgram(driver);

            Assert.StartsWith("NOT REGISTERED", status);
            Assert.StartsWith("You are running a FREE version", driver.Messages[0]);
            // Reaching MainForm proves free mode goes on past the licence gate.
            Assert.Contains(typeof(MainForm), driver.FormsSeen);
        }

        [Fact]
        public void ClosingTheRegistrationDialog_EndsTheProgram()
        {
            // Closing the licence form instead of choosing a button is treated as an invalid
            // licence.
            var driver = new DialogDriver()
                .On<LicenseForm>(f => f.Close())
                .OnMessage();
            RunProgram(driver);

            Assert.Equal("License invalid. Application will now exit.", driver.Messages[0]);
            // The program exits before building the main window.
            Assert.DoesNotContain(typeof(MainForm), driver.FormsSeen);
        }

        [Fact]
        public void Trial_EndsInTheRefusal()
        {
            // Starting a trial gives a message, then the licence form returns and is closed, which
            // gives a second message.
            var driver = new DialogDriver()
                .On<LicenseForm>(f => Click(f, "buttonStartTrial"))
                .OnMessage()
                .On<LicenseForm>(f => f.Close())
                .OnMessage();
            RunProgram(driver);

            Assert.StartsWith("License key is not valid", driver.Messages[0]);
            // Main stores its licence form in this static field, so the result is readable after
            // it returns.
            Assert.False(Program.mainLicenseForm.LicenseValid);
        }

        [Fact]
        public void RegisterFromXmlFile_ChecksTheProductRangeAndTheKey()
        {
            // Three registration attempts in turn offer product IDs 250, 12 and 450, each answered
            // by a message, before free mode opens the main window.
            var driver = new DialogDriver()
                .On<LicenseForm>(f => Click(f, "buttonRegisterProduct"))
                .On<Form>(d => ChooseFile(d, LicenceFileOffering(250)))
                .OnMessage()
                .On<LicenseForm>(f => Click(f, "buttonRegisterProduct"))
                .On<Form>(d => ChooseFile(d, LicenceFileOffering(12)))
                .OnMessage()
                .On<LicenseForm>(f => Click(f, "buttonRegisterProduct"))
                .On<Form>(d => ChooseFile(d, LicenceFileOffering(450)))
                .OnMessage()
                .On<LicenseForm>(f => Click(f, "buttonFreeMode"))
                .OnMessage()
                .On<MainForm>(f => f.Close());
            RunProgram(driver);

            // ID 250 is refused as another product's key, ID 12 as outside 400-499, and 450 is in
            // range but fails the key check.
            Assert.Equal("This key is for NeuroPhys, which is not the current product", driver.Messages[0]);
            Assert.Equal("This key is for product ID 12. You need a key for product IDs in the range 400-499.", driver.Messages[1]);
            Assert.StartsWith("License key is not valid", driver.Messages[2]);
            // None of the refused files was saved as the licence.
            Assert.False(File.Exists(LicenceFile));
        }

        [Fact]
        public void StoredActivationData_IsStillRefused()
        {
            // Load runs before the properties are set and saved.
            var key = new XmlLicenseKey();
            key.Load();
            key.SetProperty(LicenseForm.ValidationField1CustomerName, "Test Lab");
            key.SetProperty(LicenseForm.ValidationField2ProductID, "400");
            key.SetProperty(LicenseForm.PropertyNameLicenseKey, "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY");
            // The stored record carries activation fields as well as the key.
            key.SetProperty(LicenseForm.PropertyNameActivationKey, "ACTIVATED");
            key.SetProperty(LicenseForm.PropertyNameActivationHardwareId, "HARDWARE");
            key.Save();
            try
            {
                // A new form checks the stored file when ValidateLicense runs with product ID 400.
                var form = new LicenseForm("Demo", "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX", 400, 100, null, null);
                form.ValidateLicense(400);
                Assert.False(form.LicenseValid);
                // The stored activation makes it neither valid nor a trial.
                Assert.False(form.IsTrial);
            }
            finally
            {
                // Removing the file here keeps the stored activation out of later tests.
                File.Delete(LicenceFile);
            }
        }

        [Fact]
        public void MainWindow_MenusKeepTheirChoices_AndPreferencesPersist()
        {
            // MainForm is built directly here, so the licence form that Main would assign is set
            // first.
            Program.mainLicenseForm = new LicenseForm("Demo", "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX", 400, 100, null, null);
            bool? toolTipsEnabled = null;
            // The handler records the last tool-tip setting the menu publishes; the finally block
            // removes it again.
            EventAggregator.ChangedEnabledToolTipHandler handler = enabled => toolTipsEnabled = enabled;
            EventAggregator.ChangedEnabledToolTip += handler;
            bool fill = Preferences.Get(Preferences.PreferenceBoolean.FillHistograms);
            var driver = new DialogDriver()
                .On<MainForm>(f =>
                {
                    MenuStrip menu = f.MainMenuStrip;
                    // Items are reached by position: the third top-level menu, and within it the
                    // trodal mode submenu, whose fourth entry the test expects to set
                    // ForceTetrode.
                    var options = (ToolStripMenuItem)menu.Items[2];
                    var trodalMode = (ToolStripMenuItem)options.DropDownItems[0];
                    trodalMode.DropDownItems[3].PerformClick();
                    // The second options entry turns tool tips off, as the assertion after the run
                    // checks.
                    options.DropDownItems[1].PerformClick();
                    ((ToolStripMenuItem)menu.Items[3]).DropDownItems[0].PerformClick();
                })
                .On<LicenseForm>(f => f.Close())
                .On<MainForm>(f => f.Close());
            // The fourth menu's first entry opens a licence form over the main window; the driver
            // closes it, then closes the main window.
            try
            {
                using (driver)
                    Application.Run(new MainForm(null));
                Assert.True(driver.Done);
                Assert.Equal(EventAggregator.TrodalDetectModeEnum.ForceTetrode, EventAggregator.TrodalDetectMode);
                Assert.False(toolTipsEnabled);

                using (var preferences = new FormPreferences())
                {
                    // The checkbox is found by its description text within the preferences form's
                    // third control and flipped from the saved value.
                    foreach (Control c in preferences.Controls[2].Controls)
                        if (c is CheckBox box && box.Text == Preferences.PreferenceBooleanDictionary[Preferences.PreferenceBoolean.FillHistograms].Description)
                            box.Checked = !fill;
                    // SaveChanges must return false, yet the flipped value must still be stored,
                    // as the read after the restart checks.
                    Assert.False(preferences.SaveChanges());
                }
                // A restart reads the preferences from the registry again.
                typeof(Preferences).GetField("softwareKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // Re-initialising without the cached key rereads the stored values.
                Preferences.Init();
                Assert.Equal(!fill, Preferences.Get(Preferences.PreferenceBoolean.FillHistograms));
            }
            finally
            {
                EventAggregator.ChangedEnabledToolTip -= handler;
                // Auto is the mode written back here so later tests see it.
                EventAggregator.TrodalDetectMode = EventAggregator.TrodalDetectModeEnum.Auto;
                Preferences.Set(Preferences.PreferenceBoolean.FillHistograms, fill);
            }
        }

        [Fact]
        public void Preferences_ReadBackAChangeAtOnce_AndStoreChangesAfterAReset()
        {
            Preferences.Init();
            // The new period always differs from the current one: 5 becomes 6, any other value
            // becomes 5.
            double period = Preferences.TTL_TickPeriodMilliseconds, next = period == 5 ? 6 : 5;
            bool fill = Preferences.Get(Preferences.PreferenceBoolean.FillHistograms);
            try
            {
                Preferences.TTL_TickPeriodMilliseconds = next;
                Assert.Equal(next, Preferences.TTL_TickPeriodMilliseconds);

                // After the stored preferences are deleted, a Set must still write through so it
                // survives the restart.
                Preferences.DeleteRegistryPreferences();
                Preferences.Set(Preferences.PreferenceBoolean.FillHistograms, false);
                // A restart reads the preferences from the registry again.
                typeof(Preferences).GetField("softwareKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                Preferences.Init();
                Assert.False(Preferences.Get(Preferences.PreferenceBoolean.FillHistograms));
            }
            finally
            {
                // Restores both values so the tests leave the stored preferences as they found
                // them.
                Preferences.TTL_TickPeriodMilliseconds = period;
                Preferences.Set(Preferences.PreferenceBoolean.FillHistograms, fill);
            }
        }
    }
}
