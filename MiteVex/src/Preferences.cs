/*
 * Keeps program settings in the current user's registry and mirrors them in memory. Init opens or
 * creates the suite key and the program subkey under it, reads FirstRun, and then CachePreferences
 * copies every boolean, integer and string entry of the three dictionaries into its CachedValue.
 * The Get overloads read only those cached copies, while the Set overloads compare, write the
 * registry and usually refresh the cache under one lock. DeleteRegistryPreferences rebuilds the
 * program subkey and puts every cache back to its default. Alongside these, the class detects an
 * installed Med-PC version by folder, keeps a script folder in the suite key and lazily loads a
 * TTL tick period.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Collections.Generic;

namespace MiteVex
{
    /// <summary>
    /// Static settings store backed by HKCU\Software\BraravexLLC (suite-wide values) and its
    /// SpikeSorter subkey (program values); Init must run before any Get, Set or property that
    /// touches the registry keys, since they stay null until then.
    /// </summary>
    static class Preferences
    {

        // *** IMPORTANT *** CHANGE THIS STRING IF THE MAIN BraravexLLC SUITE SOFTWARE FOLDER CONTANTAINING REGISTRY ENTRIES
        public const string SuiteName = "BraravexLLC";
        /// <summary>
        /// Folder name joined to the Documents path to form the default EphysDataFolder.
        /// </summary>
        public const string DefaultDataFolder = "NeuroPhysData";

        /// <summary>
        /// Root of HKEY_CURRENT_USER, taken once in Init; the suite key is opened under it.
        /// </summary>
        static RegistryKey currentUser;
        /// <summary>
        /// Suite-wide key, opened writable; entries flagged SuiteWide, ScriptFolder and the program
        /// subkey live here.
        /// </summary>
        static RegistryKey suiteKey;
        /// <summary>
        /// Program subkey of suiteKey. Init uses it being non-null to tell that setup has already
        /// run, and DeleteRegistryPreferences swaps in a new key.
        /// </summary>
        static RegistryKey softwareKey;

        /// <summary>
        /// Copy of the registry FirstRun value, loaded by Init.
        /// </summary>
        static bool firstRun;
        public static bool FirstRun
        {
            get { return firstRun; }
            set
            {
                // The registry is written before the field, so this setter needs Init to have run;
                // true is stored as 1 and false as 0.
                softwareKey.SetValue("FirstRun", value == true ? 1 : 0);
                firstRun = value;
            }
        }

        /// <summary>
        /// Init does its work only once, because any later call returns early. It opens or creates
        /// both keys, reads FirstRun, runs the program hook and then fills the caches.
        /// </summary>
        public static void Init()
        {
            //if software reg key already exists, exit.
            if (softwareKey != null) { return; }

            // Taken only on the first Init, so later changes of the working directory do not move
            // it.
            GetStartFolder = Directory.GetCurrentDirectory();
            currentUser = Registry.CurrentUser;

            //is this the first time ANY BRARAVEX SOFTWARE HAS RUN?
            if (currentUser.OpenSubKey(@"Software\"+SuiteName, true) == null)//firstrun
            {
                // A missing suite key means no program of the suite has stored settings yet, so it
                // is created writable for the whole subtree.
                suiteKey = currentUser.CreateSubKey(@"Software\" + SuiteName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            else//not firstrun
            {
                suiteKey = currentUser.OpenSubKey(@"Software\" + SuiteName, true);
            }



            //is this the first time for this particular PROGRAM TO RUN?
            if (suiteKey.OpenSubKey(ProgramName, true) == null)//firstrun for program
            {
                // A missing program subkey is created the same way; its FirstRun value is then
                // absent as well.
                softwareKey = suiteKey.CreateSubKey(ProgramName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            else//not firstrun
            {
                softwareKey = suiteKey.OpenSubKey(ProgramName, true);
            }
            // An absent FirstRun falls back to 1, so a new subkey reads as a first run; any stored
            // positive int counts as true.
            firstRun = ((int)softwareKey.GetValue("FirstRun", 1)) > 0;

            InitProgramSpecific();

            CachePreferences();

        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an integer preference that has no
        /// entry.
        /// </summary>
        public static bool HasFlag(Preferences.PreferenceInteger prefInteger, PrefPropertyFlags flag)
        {
            return PreferenceIntegerDictionary[prefInteger].Flags.HasFlag(flag);
        }

        /// <summary>
        /// Holds the working directory recorded by the first Init; it stays null before that.
        /// </summary>
        public static string GetStartFolder { get; private set; }

        /// <summary>
        /// Stays None until DetermineMedPC_InstallationType stores a result; GetMedPCFolder() reads
        /// it.
        /// </summary>
        public static MedPC_Type MedInstallationType = MedPC_Type.None;
        /// <summary>
        /// Probes the enum values in order, starting at 1 so None is skipped, and keeps the first
        /// whose folder exists. With MedPC5 = 1 and MedPC4 = 2, a 64-bit process that has both
        /// folders gets MedPC5. A 32-bit process sees the message, skips MedPC5 and ends on MedPC4.
        /// </summary>
        public static MedPC_Type DetermineMedPC_InstallationType()
        {
            for (int i = 1; i < Enum.GetNames(typeof(MedPC_Type)).Length; i++)
            {
                MedPC_Type testType = (MedPC_Type)i;//standard is start with model 1 and go up (overwrite with more recent versions)
                if (Directory.Exists(GetMedPCFolder(testType)))
                {
                    // A 32-bit process cannot use version 5, so that match is passed over and the
                    // loop goes on to the next type.
                    if (testType == MedPC_Type.MedPC5 && Environment.Is64BitProcess == false)
                    {
                        MessageBox.Show("Detected installation of Med-PC version 5, but you are running a 32-bit version of NeuroPhys, which can only communicate with Med-PC IV." 
                            + "\r\n\r\nRecommend upgrading to 64-bit NeuroPhys for use with MPC5.");
                        continue;
                    }
                    MedInstallationType = testType;
                    return MedInstallationType;
                }
            }
            // No folder was found, so the result resets to None, whose folder is an empty string.
            MedInstallationType = MedPC_Type.None;
            return MedInstallationType;
        }

        /// <summary>
        /// Depends on an earlier DetermineMedPC_InstallationType call; before one, the type is None
        /// and the result is "".
        /// </summary>
        public static string GetMedPCFolder()
        {
            return GetMedPCFolder(MedInstallationType);
        }

        /// <summary>
        /// Builds the path on the root of the system drive. A system directory of
        /// C:\Windows\system32 gives root C:\, so MedPC5 maps to C:\MED-PC\ and MedPC4 to C:\MED-PC
        /// IV\. Each result ends with a backslash, so callers can append a subfolder straight away.
        /// </summary>
        public static string GetMedPCFolder(MedPC_Type medType)
        {
            switch (medType)
            {
                case MedPC_Type.MedPC5: return Path.GetPathRoot(Environment.SystemDirectory) + @"MED-PC" + @"\";
                case MedPC_Type.MedPC4: return Path.GetPathRoot(Environment.SystemDirectory) + @"MED-PC IV" + @"\";
                default: return "";
            }
        }

        /// <summary>
        /// Groups preferences for display; every dictionary entry here uses MainSettings.
        /// </summary>
        public enum ProgramPreferenceCategory
        {
            None,
            MainSettings,
        }
        /// <summary>
        /// Display names by category; None has no entry, so looking it up throws.
        /// </summary>
        public static Dictionary<ProgramPreferenceCategory, string> PreferenceCategoryNames = new Dictionary<ProgramPreferenceCategory, string>()
        {
            { ProgramPreferenceCategory.MainSettings, "Main settings" },
        };

        public static bool NeedResetChannelConfig = false;

        /// <summary>
        /// Runs the program hook first, then reads every boolean, integer and string entry from the
        /// registry into its CachedValue. A missing value gives the entry's default.
        /// </summary>
        public static void CachePreferences()
        {
            //aux per program caching...
            CachePreferencesProgramSpecific();

            // bool caching (first round processes any flags and does extra stuff as necessary)
            foreach (KeyValuePair<PreferenceBoolean, PrefInfo> kvp in PreferenceBooleanDictionary)
            {
                // The registry value name comes from the PrefInfo, not from the enum name.
                string s = kvp.Value.KeyNameStringForRegistry;

                RegistryKey key;
                // determine which key to get based on boolean value flag
                if (kvp.Value.Flags.HasFlag(PrefPropertyFlags.SuiteWide))
                {
                    // SuiteWide entries are read from the suite key so other programs of the suite
                    // share them; all others come from the program subkey.
                    key = suiteKey;
                }
                else
                {
                    key = softwareKey;
                }

                int def = kvp.Value.DefaultValue;

                // The cast to int throws when the stored value is of another kind, such as a
                // string.
                try
                {
                    kvp.Value.CachedValue = (int)key.GetValue(s, def);
                }
                catch
                {
                    // The value of the wrong kind is removed, so the next read also falls back to
                    // the default.
                    key.DeleteValue(s);
                    kvp.Value.CachedValue = def;
                }
            }

            // INTEGERS
            foreach (KeyValuePair<PreferenceInteger, PrefInfo> kvp in PreferenceIntegerDictionary)
            {
                string s = kvp.Value.KeyNameStringForRegistry;
                int def = kvp.Value.DefaultValue;

                RegistryKey key;
                // determine which key to get based on boolean value flag
                if (kvp.Value.Flags.HasFlag(PrefPropertyFlags.SuiteWide))
                {
                    key = suiteKey;
                }
                else
                {
                    key = softwareKey;
                }

                try
                {
                    // Integers follow the same rules as booleans: read from the key picked by
                    // SuiteWide, cast to int, and on failure delete the value and use the default.
                    kvp.Value.CachedValue = (int)key.GetValue(s, def);
                }
                catch
                {
                    key.DeleteValue(s);
                    kvp.Value.CachedValue = def;
                }

            }

            // Strings
            foreach (KeyValuePair<PreferenceString, PrefInfoString> kvp in PreferenceStringDictionary)
            {
                // String values are read from the program subkey for every entry; the entry flags
                // are not consulted here.
                string s = kvp.Value.Key;
                string def = kvp.Value.DefaultValue;

                try
                {
                    // A stored value that is not a string makes the cast throw; it is then deleted
                    // and the default cached.
                    kvp.Value.CachedValue = (string)softwareKey.GetValue(s, def);
                }
                catch
                {
                    softwareKey.DeleteValue(s);
                    kvp.Value.CachedValue = def;
                }
            }

        }

        /// <summary>
        /// Resets every preference to its default, both in the registry and in memory. The program
        /// hook runs first, then the whole program subkey is dropped and created again empty.
        /// Suite-wide values are deleted one by one in the loops below.
        /// </summary>
        public static void DeleteRegistryPreferences()
        {
            ResetPreferencesProgramSpecific();
            // The deleted subkey is created again at once, so softwareKey points at a live key for
            // the value deletions below and for every later change.
            suiteKey.DeleteSubKey(ProgramName, false);
            softwareKey = suiteKey.CreateSubKey(ProgramName, RegistryKeyPermissionCheck.ReadWriteSubTree);

            // bool deleting
            foreach (KeyValuePair<PreferenceBoolean, PrefInfo> kvp in PreferenceBooleanDictionary)
            {
                string s = kvp.Value.KeyNameStringForRegistry;
                // determine which key to get based on boolean value flag
                RegistryKey key;
                if (kvp.Value.Flags.HasFlag(PrefPropertyFlags.SuiteWide))
                {
                    key = suiteKey;
                }
                else
                {
                    key = softwareKey;
                }

                int def = kvp.Value.DefaultValue;
                // Passing false means a value that is already absent raises no exception, which is
                // the case for every program value once the subkey has been recreated.
                key.DeleteValue(s, false);
                // The cache becomes the default directly, so no CachePreferences call is needed
                // afterwards.
                kvp.Value.CachedValue = def;
            }

            // INTEGERS
            foreach (KeyValuePair<PreferenceInteger, PrefInfo> kvp in PreferenceIntegerDictionary)
            {
                string s = kvp.Value.KeyNameStringForRegistry;
                int def = kvp.Value.DefaultValue;

                RegistryKey key;
                // determine which key to get based on boolean value flag
                if (kvp.Value.Flags.HasFlag(PrefPropertyFlags.SuiteWide))
                {
                    key = suiteKey;
                }
                else
                {
                    key = softwareKey;
                }

                // Suite-wide integers are deleted from the suite key; the others are already gone
                // with the old subkey.
                key.DeleteValue(s, false);
                kvp.Value.CachedValue = def;

            }

            // Strings
            foreach (KeyValuePair<PreferenceString, PrefInfoString> kvp in PreferenceStringDictionary)
            {
                string s = kvp.Value.Key;
                string def = kvp.Value.DefaultValue;

                // String values are removed from the new program subkey, where they are already
                // absent; the caches go back to their defaults.
                softwareKey.DeleteValue(s, false);
                kvp.Value.CachedValue = def;
            }
            
        }

        /// <summary>
        /// Joins local application data with the suite/program subfolder. CreateDirectory makes
        /// both levels at once.
        /// </summary>
        public static string GetAppDataFolderFullPath()
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + AppDataSubfolderName;

            try
            {
                if (!Directory.Exists(localAppData))
                {
                    Directory.CreateDirectory(localAppData);
                }
            }
            catch (Exception ex)
            {
                // A failure only shows the error message; the path is still returned, even when
                // the folder does not exist.
                MessageBox.Show("Error creating folder \"" + localAppData + "\" for storing configuration information. Please contact program developer." + "\r\n\r\n" + ex.Message);
            }
            return localAppData;
        }

        /// <summary>
        /// Each member needs an entry in PreferenceBooleanDictionary; Get returns false and Set
        /// returns false for one without an entry.
        /// </summary>
        public enum PreferenceBoolean
        {
            SaveCSVtimestampsAsSeconds, //if true, divide Tick value by 10000
            ConvertInvalidToUnsorted,
            UseAllWAveformsPCA,
            AutomaticallyRecalculcatePCA,
            FillHistograms,
            RememberLayout,
        }
        /// <summary>
        /// Values are stored as registry DWORDs through PrefInfo; a member without a dictionary
        /// entry reads as 0.
        /// </summary>
        public enum PreferenceInteger
        {
            NumberOfTimeCursors,
            MaxDraw,
        }
        /// <summary>
        /// Served by PreferenceStringDictionary; a member without an entry reads as null.
        /// </summary>
        public enum PreferenceString
        {
            StartupConfigFile,
            MostRecentlyAccessedFolder,
            EphysDataFolder,
        }

        /// <summary>
        /// Values are powers of two, so they can be combined and tested with HasFlag. Of these, the
        /// methods here act only on SuiteWide and ChangeAfterRelaunch.
        /// </summary>
        public enum PrefPropertyFlags
        {
            None = 0,
            AutoPopulate = 1, //show in autopopulated load dialog and program prefs always
            ChangeAfterRelaunch = 2,
            AllowNegativeValues = 4,
            DisplayAsTenths = 8,
            SuiteWide = 16,//put in the main BraravexLLC directory (NOT the individual software specific folders)
            RequirePositiveValues = 32, //does not include zero
            NI_boardsOnly = 64,
        }

        /// <summary>
        /// Describes one int-backed preference. Booleans use it too, stored as 0 or 1, and
        /// Get(PreferenceBoolean) treats only 1 as true.
        /// </summary>
        public class PrefInfo
        {
            public string Description;
            /// <summary>
            /// Filled by CachePreferences; it stays 0 until then, which Get(PreferenceBoolean)
            /// reads as false.
            /// </summary>
            public int CachedValue;
            public int DefaultValue;
            public string KeyNameStringForRegistry;
            public PrefPropertyFlags Flags;
            public ProgramPreferenceCategory PrefCategory;
            /// <summary>
            /// The constructor always assigns it, so this initializer matters only when the field
            /// is read before construction ends.
            /// </summary>
            public int MaxValue = int.MaxValue;

            public PrefInfo(string keyNameStringForRegistry, string description, int defaultValue,
                PrefPropertyFlags flags, ProgramPreferenceCategory category, int maxValue = int.MaxValue)
            {
                this.KeyNameStringForRegistry = keyNameStringForRegistry;
                this.Description =  description;
                this.DefaultValue = defaultValue;
                this.Flags = flags;
                this.PrefCategory = category;
                this.MaxValue = maxValue;
            }
        }

        /// <summary>
        /// Defaults are 0 or 1. The registry names differ from the enum names in places, for
        /// example AutomaticallyRecalculcatePCA is stored as AutoRecalcualtePCA. Renaming that
        /// string would orphan the values users have already stored.
        /// </summary>
        public static Dictionary<PreferenceBoolean, PrefInfo> PreferenceBooleanDictionary = new Dictionary<PreferenceBoolean, PrefInfo>()
        {
            { 
                PreferenceBoolean.UseAllWAveformsPCA,
                new PrefInfo
                (
                    "UseAllWaveformsPCA",
                    "Perform PCA using all waveforms (instead of a subset). This is not recommended, because it is " +
                        "usually MUCH slower, with negligible increase in accuracy.",
                    0,
                    PrefPropertyFlags.AutoPopulate,
                    ProgramPreferenceCategory.MainSettings            
                )
            },
            {
                PreferenceBoolean.AutomaticallyRecalculcatePCA,
                new PrefInfo
                (
                    "AutoRecalcualtePCA",
                    "Recalculate PCA automatically after validation/invalidation.",
                    1,
                    PrefPropertyFlags.AutoPopulate,
                    ProgramPreferenceCategory.MainSettings            
                )
            },
            { 
                PreferenceBoolean.RememberLayout,
                new PrefInfo
                (
                    "RememberLayout",
                    "Restore previous panel layout configuration when program is relaunched",
                    1,
                    PrefPropertyFlags.AutoPopulate,
                    ProgramPreferenceCategory.MainSettings            
                )
            },

            { 
                PreferenceBoolean.ConvertInvalidToUnsorted,
                new PrefInfo
                (
                    "ConvertInvalidToUnsorted",
                    "Maintain full compatibility with Plexon's Offline Sorter program? If you check this, you will lose" +
                        " some handy features of NeuroSorter, such as the ability to remember that units have been invalidated" +
                        " when you reload a file.",
                    1,
                    PrefPropertyFlags.None,
                    ProgramPreferenceCategory.MainSettings            
                )
            },

            { 
                PreferenceBoolean.SaveCSVtimestampsAsSeconds,
                new PrefInfo
                (
                    "SaveCSVTimesAsSeconds",
                    "Save timestamps as seconds rather than ticks (applies to CSV file saving only)",
                    0,
                    PrefPropertyFlags.None,
                    ProgramPreferenceCategory.MainSettings            
                )
            },
            {
                PreferenceBoolean.FillHistograms,
                new PrefInfo
                (
                    "FillHistogram",
                    "Make histogram bars solidly filled in",
                    1,
                    PrefPropertyFlags.None,
                    ProgramPreferenceCategory.MainSettings            
                )
            },
      
        };

      
        /// <summary>
        /// Neither entry carries ChangeAfterRelaunch, so Set(PreferenceInteger) updates their
        /// caches at once.
        /// </summary>
        public static Dictionary<PreferenceInteger, PrefInfo> PreferenceIntegerDictionary = new Dictionary<PreferenceInteger, PrefInfo>()
        {
            { 
                PreferenceInteger.MaxDraw,
                new PrefInfo
                (
                    "MaxDraw",
                    "Maximum waveforms to draw per window",
                    20000,
                    PrefPropertyFlags.AutoPopulate,
                    ProgramPreferenceCategory.MainSettings            
                )
            },

            { 
                PreferenceInteger.NumberOfTimeCursors,
                new PrefInfo
                (
                    "NumberOfTimeCursors",
                    "Number of Time Cursors to Show",
                    1,
                    PrefPropertyFlags.AutoPopulate,
                    ProgramPreferenceCategory.MainSettings            
                )
            }

        };

        /// <summary>
        /// String counterpart of PrefInfo. It has no category or maximum, and its CachedValue stays
        /// null until CachePreferences runs.
        /// </summary>
        public class PrefInfoString
        {
            public string Description;
            public string CachedValue;
            public string DefaultValue;
            public string Key;
            public PrefPropertyFlags Flags;

            public PrefInfoString(string key, string description, string defaultValue, PrefPropertyFlags flags)
            {
                this.Key = key;
                this.Description = description;
                this.DefaultValue = defaultValue;
                this.Flags = flags;
            }
        }

        /// <summary>
        /// The EphysDataFolder default is worked out once, when the class is initialized: the
        /// Documents folder joined with NeuroPhysData.
        /// </summary>
        public static Dictionary<PreferenceString, PrefInfoString> PreferenceStringDictionary = new Dictionary<PreferenceString, PrefInfoString>()
        {
            { 
                PreferenceString.StartupConfigFile, 
                new PrefInfoString
                (
                    "DefaultConfigFile",
                    "Default configuration file",
                    "",
                    PrefPropertyFlags.None
                )
            },
            { 
                PreferenceString.MostRecentlyAccessedFolder, 
                new PrefInfoString
                (
                    "MostRecentlyAccessedFolder",
                    "Most recently accessed folder",
                    "",
                    PrefPropertyFlags.None
                )
            },
            { 
                PreferenceString.EphysDataFolder, 
                new PrefInfoString
                (
                    "EphysDataFolder",
                    "Folder where ephys session data is stored",
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + DefaultDataFolder, //set to documents dir by default
                    PrefPropertyFlags.SuiteWide
                )
            },
        };

        /// <summary>
        /// Serializes the compare-then-write steps of the setters; the Get overloads read the
        /// caches without taking it.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Reads the cache only. A stored 2 also reads as false, because only 1 counts as true.
        /// </summary>
        public static bool Get(Preferences.PreferenceBoolean pType)
        {
            if (PreferenceBooleanDictionary.ContainsKey(pType))
                return PreferenceBooleanDictionary[pType].CachedValue == 1;//could return false if not set

            return false;
        }

        /// <summary>
        /// Returns true only when the value changed and the entry is flagged ChangeAfterRelaunch;
        /// the caller can use that to ask for a restart. Every value is written to the program
        /// subkey.
        /// </summary>
        public static bool Set(Preferences.PreferenceBoolean pType, bool val)
        {
            if (!PreferenceBooleanDictionary.ContainsKey(pType)) {return false;}

            lock(LockObject)
            {

                int newVal = (val ? 1 : 0);

                //no change - nothing to do
                if (newVal == PreferenceBooleanDictionary[pType].CachedValue) { return false; }

                //Commit value in the registry
                PrefInfo prefInfo = PreferenceBooleanDictionary[pType];
                softwareKey.SetValue(prefInfo.KeyNameStringForRegistry, newVal);

                if (prefInfo.Flags.HasFlag(PrefPropertyFlags.ChangeAfterRelaunch))
                {
                    //don't replace cachedvalue. wait till app is relaunched
                    return true;

                }
                else //not change after relaunch - change and update cachedvalue
                {
                    PreferenceBooleanDictionary[pType].CachedValue = newVal;
                    return false;
                }

            }
        }

        /// <summary>
        /// Reads the cache; this can differ from the registry after a ChangeAfterRelaunch write,
        /// which GetPending reports instead.
        /// </summary>
        public static int Get(Preferences.PreferenceInteger pType)
        {
            if (PreferenceIntegerDictionary.ContainsKey(pType))
                return PreferenceIntegerDictionary[pType].CachedValue; //could return 0, if no key by that name exists.

            return 0;
        }

        //gets what's in the registry (a.k.a. "pending" value, so could be uncached)
        public static int GetPending(Preferences.PreferenceInteger pType)
        {
            // An unknown member returns 0 without any registry access. A known one is read from
            // the key picked by SuiteWide.
            if (PreferenceIntegerDictionary.ContainsKey(pType))
            {
                PrefInfo prefInfo = PreferenceIntegerDictionary[pType];
                string s = prefInfo.KeyNameStringForRegistry;
                int def = prefInfo.DefaultValue;

                RegistryKey key;
                // determine which key to get based on boolean value flag
                if (prefInfo.Flags.HasFlag(PrefPropertyFlags.SuiteWide))
                {
                    key = suiteKey;
                }
                else
                {
                    key = softwareKey;
                }
                int gotIt;
                try
                {
                    gotIt = (int)key.GetValue(s, def);
                }
                catch
                {
                    gotIt = def;
                }
                return gotIt;

            }
            else return 0;
        }



        //returns a boolean flag on whether you should warn the user to relaunch the program
        public static bool Set(Preferences.PreferenceInteger pType, int val)
        {
            // The comparison uses the registry through GetPending, not the cache. For a
            // ChangeAfterRelaunch entry with cache 1, Set(5) writes 5 and returns true; a second
            // Set(5) sees 5 pending and returns false.
            lock(LockObject)
            {

                //no change - nothing to do
                if (val == Preferences.GetPending(pType)) { return false; }

                //Commit value in the registry
                PrefInfo prefInfo = PreferenceIntegerDictionary[pType];
                // Written to the program subkey; a ChangeAfterRelaunch entry keeps its old cache
                // until the next CachePreferences.
                softwareKey.SetValue(prefInfo.KeyNameStringForRegistry, val);

                if (prefInfo.Flags.HasFlag(PrefPropertyFlags.ChangeAfterRelaunch))
                {
                    //don't replace cachedvalue. wait till app is relaunched
                    return true;

                }
                else //not change after relaunch - change and update cachedvalue
                {
                    PreferenceIntegerDictionary[pType].CachedValue = val;
                    return false;
                }
            }
        }

        //sets the value, but also updates CachedValue regardless of "ChangeAfterRelaunch" flag.
        public static bool SetAndCache(Preferences.PreferenceInteger pType, int val)
        {
            // Compares with the cache, writes the program subkey and refreshes the cache whatever
            // the flags say; it returns false in every case.
            lock(LockObject)
            {

                //no change - nothing to do
                if (val == PreferenceIntegerDictionary[pType].CachedValue) { return false; }

                //Commit value in the registry
                PrefInfo prefInfo = PreferenceIntegerDictionary[pType];
                softwareKey.SetValue(prefInfo.KeyNameStringForRegistry, val);

                PreferenceIntegerDictionary[pType].CachedValue = val;
                return false;
            }
        }

        /// <summary>
        /// Returns null for a member without an entry, and also for a known one before
        /// CachePreferences has run.
        /// </summary>
        public static string Get(Preferences.PreferenceString pType)
        {
            if (PreferenceStringDictionary.ContainsKey(pType))
                return PreferenceStringDictionary[pType].CachedValue;

            return null;
        }

        /// <summary>
        /// Compares with the cache under the lock and writes the program subkey only when the value
        /// differs, so repeating a value costs no registry write.
        /// </summary>
        public static void Set(Preferences.PreferenceString pType, string val)
        {
            lock(LockObject)
            {

            if (!PreferenceStringDictionary.ContainsKey(pType))
            {
                    return;
            }
            
            if (val != PreferenceStringDictionary[pType].CachedValue)
            {
                softwareKey.SetValue(PreferenceStringDictionary[pType].Key, val);
                PreferenceStringDictionary[pType].CachedValue = val;
            }
            }
        }

        /// <summary>
        /// Reads a string from the program subkey and parses it as a double in the current culture.
        /// A missing value gives null, and double.Parse then throws, so the default is returned; so
        /// does text that cannot be parsed.
        /// </summary>
        private static double ParseKey(string s, double defVal)
        {
            try
            {
                return double.Parse((string)softwareKey.GetValue(s));
            }
            catch
            {
                return defVal;
            }
        }

        /// <summary>
        /// ScriptFolder
        /// </summary>
        public static string ScriptFolder
        {
            // The first read with no stored value picks Med-PC folder plus MPC\ if that exists, or
            // else the Documents folder. It writes the choice to the suite key, so later reads
            // take the else branch.
            get
            {
                if (suiteKey.GetValue("ScriptFolder") == null)
                {
                    string temp = Preferences.GetMedPCFolder() + @"MPC\";

                    if (!Directory.Exists(temp)) { temp = Environment.GetFolderPath(Environment.SpecialFolder.Personal); }//default to mydocs

                    suiteKey.SetValue("ScriptFolder", temp);
                    return temp;
                }
                else
                {
                    // The fallback applies only if the value disappears between the check above
                    // and this read.
                    return (string)suiteKey.GetValue("ScriptFolder", Environment.GetFolderPath(Environment.SpecialFolder.Personal));//default to mydocs
                }
            }
            set
            {
                suiteKey.SetValue("ScriptFolder", value);
            }
        }
        /// <summary>
        /// Shows a browse dialog and allows user to choose a new folder.  This is stored in registry as "ScriptFolder"
        /// </summary>
        public static void ChooseScriptFolder(bool firstRun)
        {
            // The firstRun parameter hides the static field of the same name. The browse dialog
            // opens at the system drive root unless the first-run path below returns early.
            string medPCfolder = Path.GetPathRoot(Environment.SystemDirectory);
            if (firstRun)
            {
                //set folder to med-PC folder if it exists
                medPCfolder = Preferences.GetMedPCFolder();
                // When no Med-PC type has been detected, GetMedPCFolder returns "", which does not
                // exist, so the user is told and asked to browse.
                if (Directory.Exists(medPCfolder) == true)
                {
                    ScriptFolder = medPCfolder;
                    return;
                }
                medPCfolder = Path.GetPathRoot(Environment.SystemDirectory);
                MessageBox.Show("You are running this editor for the first time, and default Med-PC folder \"" + medPCfolder + "\" was not found. You will now be prompted to select a different folder");
            }
            else //not first time running, and medPC folder hasn't been selected. Ask if they want it.
            {
                // Answering No leaves ScriptFolder unchanged, so its getter still supplies a
                // default.
                DialogResult dr = MessageBox.Show("You have not specified a script folder where Med-State programs reside.  Would you like to select it now?", "", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    return;
                }
            }
            string chosenFolder = FormPreferences.BrowseForNewFolder(medPCfolder);
            // Only a non-empty result naming an existing folder is stored; anything else leaves
            // the stored folder unchanged.
            if (chosenFolder != null && chosenFolder != "" && Directory.Exists(chosenFolder))
            {
                ScriptFolder = chosenFolder;
            }
        }

        /// <summary>
        /// TTL_TickPeriodMilliseconds
        /// </summary>
        static double cachedTickPeriod = -1;

        /// <summary>
        /// The value -1 marks it as not loaded. The first get parses the program value
        /// TTL_TickPeriod, defaulting to 1.0, and later gets return the cached number.
        /// </summary>
        public static double TTL_TickPeriodMilliseconds
        {
            get
            {
                if (cachedTickPeriod == -1) { cachedTickPeriod = ParseKey("TTL_TickPeriod", 1.0); }
                return cachedTickPeriod;
            }
            set
            {
                // Clamps to the range (0, 1000]: 0 or -3 become 1, 2500 becomes 1000, and 0.5 is
                // kept.
                if (value <= 0) { value = 1; }
                if (value > 1000) { value = 1000; }
                // The registry is written first; the getter then returns the new value at once.
                softwareKey.SetValue("TTL_TickPeriod", value);
                cachedTickPeriod = value;
            }
        }


        /// <summary>
        /// Hook run by Init after the keys are open and FirstRun is read, and before the caches are
        /// filled.
        /// </summary>
        private static void InitProgramSpecific()
        {
            //no aux initializers for this program yet 
        }


        // CALLED BY CACHE PREFERENCES
        // WHEN APPLICABLE, THIS IS EXECUTED BEFORE CACHING THE REGISTRY VALUES INTO LOCAL MEMORY VARIABLES.
        // ***MUST BE MODIFIED BY DEVELOPERS USING THIS ENGINE ON NEW SYSTEMS***
        private static void CachePreferencesProgramSpecific()
        {
        }

        /// <summary>
        /// Hook run first by DeleteRegistryPreferences, before the program subkey is deleted.
        /// </summary>
        private static void ResetPreferencesProgramSpecific()
        {
            //no aux initializers for this program yet 
        }

        /// <summary>
        /// Wrapper over the string preference; reads come from the cache and writes go through Set,
        /// so they reach the registry only when the value changes.
        /// </summary>
        public static string MostRecentlyAccessedFolder
        {
            get { return Get(PreferenceString.MostRecentlyAccessedFolder); }
            set { Set(PreferenceString.MostRecentlyAccessedFolder, value); }
        }

        /// <summary>
        /// Name of the program subkey under the suite key. Changing it starts this program from
        /// defaults, with FirstRun true.
        /// </summary>
        public const string ProgramName = "SpikeSorter";
        /// <summary>
        /// Relative to local application data; its backslash makes two folder levels.
        /// </summary>
        public const string AppDataSubfolderName = @"BraravexLLC\SpikeSorter";

        /// <summary>
        /// The ordinal order drives DetermineMedPC_InstallationType. None must stay 0 because the
        /// loop starts at 1, and each later value is probed only after the ones before it.
        /// </summary>
        public enum MedPC_Type
        {
            None,
            MedPC5,
            MedPC4,
            //add new versions here
        }
    }
}
