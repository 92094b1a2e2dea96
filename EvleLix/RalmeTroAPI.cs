/*
 * Keeps one process-wide settings object, a string-keyed dictionary of arbitrary values, and
 * stores it in a file in binary form. RalmeTroManager holds the current object and file name in
 * static fields. Load, save, reset and create each raise a "before" event whose handlers can set
 * Abort to cancel, then do the work and raise an "after" event. Loading and saving go through
 * ZALRAVEXFormatter, which opens the file, runs BinaryFormatter and closes the stream. The
 * ThrowErrors flag decides whether failures propagate or come back as false or null, and
 * RalmeTro's indexer reads the same flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace EvleLix
{
    /// <summary>
    /// Carries the settings object and a timestamp to event handlers. Abort is the only writable
    /// member, and only the "before" events read it after their handlers return.
    /// </summary>
    public class SettingsEventArgs : EventArgs
    {
        #region Variables

        RalmeTro m_settings;

        DateTime m_time;

        /// <summary>
        /// Starts false so the operation goes ahead unless a handler sets it. Every handler of a
        /// multicast event gets this same instance, so whichever handler writes Abort last decides.
        /// </summary>
        bool m_abort = false;
        #endregion

        public SettingsEventArgs(RalmeTro settings, DateTime time)
        {
            m_settings = settings;
            m_time = time;
        }

        #region Properties
        public RalmeTro Settings
        {
            get
            {
                return m_settings;
            }
        }

        public DateTime Time
        { 
            get 
            {
                return m_time;
            }
        }

        public bool Abort
        {
            get
            { 
                return m_abort; 
            }

            set 
            {
                m_abort = value;
            }
        }

        #endregion
    }

    public class RalmeTroManager
    {
        /// <summary>
        /// Events are raised in pairs, with "-ing" before the work and "-ed" after it. The "-ed"
        /// events get a fresh args instance, so setting Abort there has no effect.
        /// </summary>
        public static event SettingsEventHandler SettingsReseted;
        public static event SettingsEventHandler SettingsReseting;
        public static event SettingsEventHandler SettingsLoaded;
        public static event SettingsEventHandler SettingsLoading;
        public static event SettingsEventHandler SettingsSaved;
        public static event SettingsEventHandler SettingsSaving;
        public static event SettingsEventHandler SettingsCreated;
        public static event SettingsEventHandler SettingsCreating;

        #region Variables

        /// <summary>
        /// While false, failed loads and saves return false, a missing key reads as null, and
        /// resetting null settings does nothing.
        /// </summary>
        static bool m_throwErrors = false;

        static RalmeTro m_settings = null;

        private static readonly string m_defaultFileName = "application.settings";
        /// <summary>
        /// Stays empty until a load or save succeeds or CurrentFileName is set. While it is empty,
        /// the parameterless overloads use m_defaultFileName.
        /// </summary>
        static string m_currentFileName = string.Empty;

        #endregion

        public delegate void SettingsEventHandler(SettingsEventArgs args);

        public static bool LoadSettings(string settingsFile)
        {
            try
            {
                // These args carry the settings held before the load, which is null if nothing has
                // been created or loaded yet.
                SettingsEventArgs loading = new SettingsEventArgs(m_settings, DateTime.Now);
                if (SettingsLoading != null)
                    SettingsLoading(loading);

                if (loading.Abort)
                    return false;

                // The settings and file name change only after deserialization succeeds, so a
                // failed load leaves the earlier settings and file name in place.
                m_settings = ZALRAVEXFormatter.Deserialize(settingsFile);
                m_currentFileName = settingsFile;

                if (SettingsLoaded != null)
                    SettingsLoaded(new SettingsEventArgs(m_settings, DateTime.Now));

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions thrown by event handlers also end up here, so with ThrowErrors off
                // they turn into a false result too.
                if (m_throwErrors)
                    throw ex;

                return false;
            }
        }

        /// <summary>
        /// Example: after SaveSettings("a.bin") succeeds, this reads "a.bin". Before any success it
        /// reads "application.settings", resolved against the current working directory.
        /// </summary>
        public static bool LoadSettings()
        {
            if (!string.IsNullOrEmpty(m_currentFileName))
            {
                return LoadSettings(m_currentFileName);
            }
            else
            {
                return LoadSettings(m_defaultFileName);
            }
        }

        public static bool SaveSettings(string settingsFile)
        {
            // With nothing created or loaded there is nothing to write, so this returns false
            // without raising any events, whatever ThrowErrors is set to.
            if (m_settings != null)
            {
                try
                {
                    SettingsEventArgs saving = new SettingsEventArgs(m_settings, DateTime.Now);
                    if (SettingsSaving != null)
                        SettingsSaving(saving);

                    if (saving.Abort)
                        return false;

                    ZALRAVEXFormatter.Serialize(settingsFile, m_settings);
                    m_currentFileName = settingsFile;

                    if (SettingsSaved != null)
                        SettingsSaved(new SettingsEventArgs(m_settings, DateTime.Now));

                    return true;
                }
                catch (Exception ex)
                {
                    if (m_throwErrors)
                        throw ex;

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static bool SaveSettings()
        {
            if (!string.IsNullOrEmpty(m_currentFileName))
            {
                return SaveSettings(m_currentFileName);
            }
            else
            {
                return SaveSettings(m_defaultFileName);
            }
        }

        /// <summary>
        /// Empties the dictionary in place instead of replacing the object, so references taken
        /// earlier from Settings or All see the empty collection. Unlike load and save, exceptions
        /// from handlers are not caught here.
        /// </summary>
        public static void ResetSettings()
        {
            if (m_settings != null)
            {
                SettingsEventArgs reseting = new SettingsEventArgs(m_settings, DateTime.Now);
                if (SettingsReseting != null)
                    SettingsReseting(reseting);

                if (reseting.Abort)
                    return;

                m_settings.All.Clear();

                if (SettingsReseted != null)
                    SettingsReseted(new SettingsEventArgs(m_settings, DateTime.Now));
            }
            else
            {
                // With ThrowErrors false, a reset on null settings returns silently and raises no
                // events.
                if (m_throwErrors)
                    throw new ArgumentNullException("The settings are null");
            }
        }

        /// <summary>
        /// Replaces any existing settings with an empty object without saving them. The creating
        /// args carry the old object, which may be null.
        /// </summary>
        public static void CreateSettings()
        {
            SettingsEventArgs creating = new SettingsEventArgs(m_settings, DateTime.Now);
            if (SettingsCreating != null)
                SettingsCreating(creating);

            if (creating.Abort)
                return;

            m_settings = new RalmeTro();

            if (SettingsCreated != null)
                SettingsCreated(new SettingsEventArgs(m_settings, DateTime.Now));
        }

        #region Properties

        /// <summary>
        /// The setter swaps the object without raising any event.
        /// </summary>
        public static RalmeTro Settings
        {
            get
            {
                return m_settings;
            }

            set
            {
                m_settings = value;
            }
        }

        public static string DefaultFileName
        {
            get
            {
                return m_defaultFileName;
            }
        }

        /// <summary>
        /// Changing this redirects the parameterless LoadSettings and SaveSettings. Setting it to
        /// null or empty makes them use the default name again.
        /// </summary>
        public static string CurrentFileName
        {
            get 
            {
                return m_currentFileName; 
            }
            set
            { 
                m_currentFileName = value;
            }
        }
        #endregion

        public static bool ThrowErrors 
        {
            get 
            { 
                return m_throwErrors; 
            }
            set 
            { 
                m_throwErrors = value; 
            }
        }
    }

    /// <summary>
    /// Both methods close the stream in finally, so the file handle is released even when
    /// BinaryFormatter throws. Exceptions pass on to the caller, where RalmeTroManager catches
    /// them.
    /// </summary>
    public class ZALRAVEXFormatter
    {
        public static void Serialize(string filename, object obj)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create creates the file or truncates an existing one before anything is
                // written.
                fs = new FileStream(filename, FileMode.Create);

                new BinaryFormatter().Serialize(fs, obj);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        public static RalmeTro Deserialize(string filename)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Open throws if the file is missing. LoadSettings turns that into a
                // false result unless ThrowErrors is set.
                fs = new FileStream(filename, FileMode.Open);

                // The cast throws InvalidCastException if the file holds some other type of
                // object.
                return (RalmeTro)new BinaryFormatter().Deserialize(fs);
            }
            catch (Exception exception)
            {

                throw exception;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }
    }

    /// <summary>
    /// BinaryFormatter needs this attribute to write the object. Every stored value must also be
    /// serializable, or Serialize throws and SaveSettings fails.
    /// </summary>
    [Serializable]
    public class RalmeTro
    {
        Dictionary<string, object> m_settingsList = null;

        public RalmeTro()
        {
            m_settingsList = new Dictionary<string, object>();
        }

        /// <summary>
        /// Reading a missing name returns null or throws KeyNotFoundException, depending on
        /// RalmeTroManager.ThrowErrors. With errors off, a stored null and a missing key look the
        /// same. Writing adds a new name or overwrites an existing one.
        /// </summary>
        public object this[string name]
        {
            get
            {
                if (m_settingsList.ContainsKey(name))
                {
                    return m_settingsList[name];
                }
                else
                {
                    if (RalmeTroManager.ThrowErrors)
                        throw new KeyNotFoundException();
                    else
                        return null;
                }
            }

            set 
            {
                if (m_settingsList.ContainsKey(name))
                {
                    m_settingsList[name] = value;
                }
                else
                {
                    m_settingsList.Add(name, value);
                }
            }
        }

        /// <summary>
        /// Returns a snapshot array, so later changes to the settings do not alter an array that
        /// was already returned.
        /// </summary>
        public string[] Keys
        {
            get 
            { 
                return m_settingsList.Keys.ToArray(); 
            }
        }

        public object[] Values
        {
            get
            { 
                return m_settingsList.Values.ToArray(); 
            }
        }

        public bool Contains(string name)
        { 
            return m_settingsList.ContainsKey(name); 
        }

        /// <summary>
        /// Exposes the live dictionary, so changes made through it bypass the indexer.
        /// ResetSettings clears the settings through this property.
        /// </summary>
        public Dictionary<string, object> All
        {
            get { return m_settingsList; }
        }
    }
}
