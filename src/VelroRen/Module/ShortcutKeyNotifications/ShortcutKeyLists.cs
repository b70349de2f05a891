/*
 * Keeps the program's shortcut key bindings as a list of typeId-to-key-string entries, built from
 * defaults and then overridden by appSettings values in a mapped "ShortcutKey.config" file. The
 * Instance singleton builds that list once. Callers change the ShortcutKey objects returned by
 * GetShortcutKeyLists and call SaveKey to write them back. Every write passes through
 * WriteConfigFile, which refuses a key string exactly equal to an entry of the fixed clash list,
 * such as "Ctrl+C" or "Alt+F4". Key strings are key names joined by "+", for example "Alt+F9".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ObreRen.Utils;

namespace VelroRen.Module.ShortcutKeyNotifications
{
    public class ShortcutKeyLists
    {
        public class CMyKey
        {
            public string keydata;
            public int Precedence;
        }

        public class ShortcutKey
        {
            public int typeId;
            public string shortcutKey;
        }

        public class ShortcutKeyConfig
        {
            private object synObj = new object();
            private Configuration configObject;

            /// <summary>
            /// Maps configPath as an exe configuration and returns true only when that file exists
            /// on disk. If opening throws, the error is logged and configObject stays unset, so
            /// SetConfig and GetConfig rely on this having run first.
            /// </summary>
            public bool Init(string configPath)
            {
                ExeConfigurationFileMap executableFile = new ExeConfigurationFileMap();
                try
                {
                    executableFile.ExeConfigFilename = configPath;
                    configObject = ConfigurationManager.OpenMappedExeConfiguration(executableFile, ConfigurationUserLevel.None);
                }
                catch (System.Exception e)
                {
                    Log.D("ShortcutKeyConfig Init Error {0}", e);
                    return false;
                }
                if (configObject.HasFile)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Adds the key if it is absent, otherwise overwrites its value, then saves only the
            /// modified sections. Any exception is logged and turned into false.
            /// </summary>
            public bool SetConfig(string key, string value)
            {
                try
                {
                    if (!configObject.AppSettings.Settings.AllKeys.Contains(key))
                    {
                        configObject.AppSettings.Settings.Add(key, value);
                    }
                    else
                    {
                        configObject.AppSettings.Settings[key].Value = value;
                    }

                    lock (synObj)
                    {                        
                        configObject.Save(ConfigurationSaveMode.Modified);
                    }                    
                    return true;
                }
                catch (System.Exception e)
                {
                    Log.E("ShortcutKeyConfig SetConfig Error {0}", e);
                    return false;
                }

            }

            /// <summary>
            /// Returns an empty string for an unknown key, which the constructor treats as "keep
            /// the default".
            /// </summary>
            public string GetConfig(string key)
            {
                string retValue = string.Empty;

                lock (synObj)
                {
                    if (configObject.AppSettings.Settings.AllKeys.Contains(key))
                    {
                        retValue = configObject.AppSettings.Settings[key].Value;
                    }             
                }

                return retValue;
            }
        }
        private static ShortcutKeyLists _instance = null;
        private ShortcutKeyConfig shortcutKeyConfig;
        private static readonly object obj = new object();
        /// <summary>
        /// Holds one entry per shortcut type; the entries are mutable and are handed out by
        /// reference.
        /// </summary>
        private List<ShortcutKey> shortcutKeyLists = new List<ShortcutKey>();
        private List<string> ClashKeyList = new List<string>();
        /// <summary>
        /// Double-checked locking on obj creates at most one instance even when several threads
        /// read this at the same time.
        /// </summary>
        public static ShortcutKeyLists Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ShortcutKeyLists();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Defaults are built first so every type has a binding. A stored value, looked up by the
        /// typeId as a decimal string, replaces a default only when Init finds the file and the
        /// value is non-empty; otherwise the default stands.
        /// </summary>
        public ShortcutKeyLists()
        {
            CreateDefault();
            CreateClashKeyDefault();
            shortcutKeyConfig = new ShortcutKeyConfig();

            if (shortcutKeyConfig.Init("ShortcutKey.config"))
            {
                foreach(var item in shortcutKeyLists)
                {
                    string shortcutKey = shortcutKeyConfig.GetConfig(item.typeId.ToString());
                    if (!string.IsNullOrEmpty(shortcutKey))
                    {
                        item.shortcutKey = shortcutKey;
                    }
                }
            }
        }
        /// <summary>
        /// Appends each name followed by "+" and then removes the trailing "+": {"Alt","F9"} gives
        /// "Alt+F9+" and then "Alt+F9". The list must be non-empty, because with no items
        /// LastIndexOf gives -1 and Remove throws.
        /// </summary>
        public string CreateKeyStringParam(List<string> shortcutKeyList)
        {
            string retValue = string.Empty;

            foreach(var item in shortcutKeyList)
            {
                retValue += item;
                retValue += "+";
            }
            retValue = retValue.Remove(retValue.LastIndexOf("+"), 1);
            return retValue;
        }
        private ShortcutKey CreateShortcutKey(int typeId, List<string> shortcutKeyList)
        {
            return new ShortcutKey()
            {
                typeId = typeId,
                shortcutKey = CreateKeyStringParam(shortcutKeyList),
            };
        }

        /// <summary>
        /// Clearing first lets a later call reset the bindings to exactly these nine entries, in
        /// this order.
        /// </summary>
        public void CreateDefault()
        {
            shortcutKeyLists.Clear();
            int typeId = 0;

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.MIC;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "S" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.Camera;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "G" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.ShareAsWhiteboard;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Shift", "Alt", "↑" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.EnForceMaximized;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F9" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.EnForceFullScreen;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F11" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.EnForceNormalScreen;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "F10" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.JoinMeet;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "C" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.NewMeeting;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "N" }));

            typeId = (int)ShortcutKeyNotificationManager.ShortcutKeyType.KillMeetChat;
            shortcutKeyLists.Add(CreateShortcutKey(typeId, new List<string> { "Alt", "M" }));

        }

        /// <summary>
        /// Matching against these entries is done by whole-string equality in isClashKey, so the
        /// exact spelling and "+" separators matter.
        /// </summary>
        public void CreateClashKeyDefault()
        {
            ClashKeyList.Clear();
            ClashKeyList.Add("Ctrl+X");
            ClashKeyList.Add("Ctrl+C");
            ClashKeyList.Add("Ctrl+V");
            ClashKeyList.Add("Ctrl+N");
            ClashKeyList.Add("Ctrl+W");
            ClashKeyList.Add("Ctrl+Z");
            ClashKeyList.Add("Ctrl+Y");
            ClashKeyList.Add("Ctrl+Shift+N");
            ClashKeyList.Add("Alt+F4");
        }

        /// <summary>
        /// The result of each write is ignored, so an entry whose key clashes is silently left
        /// unsaved while the rest are still written. Each call saves the file separately.
        /// </summary>
        public void SaveKey()
        {
            foreach (var item in shortcutKeyLists)
            {
                WriteConfigFile(item.typeId.ToString(), item.shortcutKey);
            }

        }

        /// <summary>
        /// A clashing value returns false before the file is touched.
        /// </summary>
        public bool WriteConfigFile(string key, string value)
        {
            if(isClashKey(value))
            {
                return false;
            }
            return shortcutKeyConfig.SetConfig(key, value);
        }
        /// <summary>
        /// Uses case-sensitive whole-string equality, so "ctrl+c" or "Ctrl + C" does not count as a
        /// clash.
        /// </summary>
        public bool isClashKey(string value)
        {
            foreach(var item in ClashKeyList)
            {
                if(item.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so edits made through it are what SaveKey
        /// writes.
        /// </summary>
        public List<ShortcutKey> GetShortcutKeyLists()
        {
            return shortcutKeyLists;
        }
    }
}
