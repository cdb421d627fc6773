/*
 * Builds one editor per preference when the form is constructed: a check box for each boolean, and
 * a label with a NumericUpDown for each integer. They are stacked top-down in the flow panel and
 * tracked in two dictionaries keyed by preference. Nothing is written until OK. buttonOK_Click
 * then calls SaveChanges, which writes back every editor's value, touched or not. Cancel closes
 * through the designer's DialogResult without saving. BrowseForNewFolder is a static helper that
 * does not depend on the form's state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MiteVex
{
    /// <summary>
    /// Lists each boolean and integer preference with its description and writes the changes with
    /// Preferences.Set.
    /// </summary>
    public partial class FormPreferences : Form
    {
        readonly Dictionary<Preferences.PreferenceBoolean, CheckBox> booleanEditors = new Dictionary<Preferences.PreferenceBoolean, CheckBox>();
        readonly Dictionary<Preferences.PreferenceInteger, NumericUpDown> integerEditors = new Dictionary<Preferences.PreferenceInteger, NumericUpDown>();

        public FormPreferences()
        {
            InitializeComponent();

            foreach (KeyValuePair<Preferences.PreferenceBoolean, Preferences.PrefInfo> kvp in Preferences.PreferenceBooleanDictionary)
            {
                // The width is capped at 520 and the height left unlimited (0), so long
                // descriptions stay inside the 560-pixel panel.
                CheckBox checkBox = new CheckBox { Text = kvp.Value.Description, Checked = Preferences.Get(kvp.Key), AutoSize = true, MaximumSize = new System.Drawing.Size(520, 0) };
                booleanEditors[kvp.Key] = checkBox;
                flowLayoutPanelPreferences.Controls.Add(checkBox);
            }
            foreach (KeyValuePair<Preferences.PreferenceInteger, Preferences.PrefInfo> kvp in Preferences.PreferenceIntegerDictionary)
            {
                // If AllowNegativeValues is set, it wins over RequirePositiveValues. With neither
                // flag set, the floor is 0.
                NumericUpDown numericUpDown = new NumericUpDown
                {
                    Minimum = kvp.Value.Flags.HasFlag(Preferences.PrefPropertyFlags.AllowNegativeValues) ? int.MinValue
                        : kvp.Value.Flags.HasFlag(Preferences.PrefPropertyFlags.RequirePositiveValues) ? 1 : 0,
                    Maximum = kvp.Value.MaxValue,
                };
                // The stored value is clamped because NumericUpDown throws when Value falls
                // outside Minimum..Maximum. For example, a pending 0 under RequirePositiveValues
                // is shown as 1.
                numericUpDown.Value = Math.Max(numericUpDown.Minimum, Math.Min(numericUpDown.Maximum, Preferences.GetPending(kvp.Key)));
                integerEditors[kvp.Key] = numericUpDown;
                flowLayoutPanelPreferences.Controls.Add(new Label { Text = kvp.Value.Description, AutoSize = true, Margin = new Padding(3, 8, 3, 0) });
                flowLayoutPanelPreferences.Controls.Add(numericUpDown);
            }
        }

        /// <summary>
        /// Writes every edited value; returns true when one of them takes effect only after a relaunch.
        /// </summary>
        public bool SaveChanges()
        {
            bool needRelaunch = false;
            foreach (KeyValuePair<Preferences.PreferenceBoolean, CheckBox> kvp in booleanEditors)
                needRelaunch |= Preferences.Set(kvp.Key, kvp.Value.Checked);
            foreach (KeyValuePair<Preferences.PreferenceInteger, NumericUpDown> kvp in integerEditors)
                needRelaunch |= Preferences.Set(kvp.Key, (int)kvp.Value.Value);
            return needRelaunch;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (SaveChanges())
                MessageBox.Show("Some of the changes take effect when the program is relaunched.");
            // Setting DialogResult tells a ShowDialog caller that OK was chosen, while Close ends
            // the form.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows a folder browser starting at start; returns the chosen folder, or null when cancelled.
        /// </summary>
        public static string BrowseForNewFolder(string start)
        {
            // The using block disposes the dialog once the chosen path has been read.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = start })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
