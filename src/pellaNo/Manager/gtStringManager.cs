/*
 * Holds a table of shared game strings keyed by an integer hash of their identifiers, filled from
 * every JSON text file under a resource folder. On creation it registers for language changes when
 * a localization manager exists, then loads the folder. Each value passes through
 * GetLocalizedString before it is stored, and a language change reloads the whole table. Lookups
 * by string identifier hash it and defer to the integer versions, and both indexers defer to
 * GetString. OnDestroy empties the table and unregisters the listener, after which lookups report
 * nothing found.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;
using pellaNo.Collections;

using pellaNo.Objects;

namespace pellaNo.Manager
{
    #region Structs

    [System.Serializable]
    public class StringManagerInfo
    {
        /// <summary>
        /// Resource folder passed to gtFileManager.LoadAllTextFilesFromResource; each text file in
        /// it is read as one flat JSON object mapping identifiers to strings.
        /// </summary>
        public string jsonFolder = "GameContent/Strings";
    }

    #endregion

    /// <summary>
    /// String Manager class for handling strings all games use.
    /// This is NOT intended for dialogue/ui/etc strings. Those should use
    /// the appropriate managers for those things.
    /// </summary>
    public class gtStringManager : gtScriptableObject<gtStringManager>
    {
        #region Vars
        // This name needs to match exactly the name of the asset in Assets/Scriptable Assets/
        private const string    stringManagerAssetName = "StringManager";
        /// <summary>
        /// Stays null until Init runs, and the string methods treat null as an empty table: adds
        /// and removes do nothing, ContainsKey returns false, and GetString logs and returns null.
        /// </summary>
        private gtHashTable<string>  stringHash = null;
    
        public    StringManagerInfo managerInfo = null;
        #endregion

        public string this[int index]
        {
            get { return GetString (index); }
        }
        
        public string this[string index]
        {
            get { return GetString (index);    }
        }

        /////////////
        // Interface
        #region Interface
    
        public override void OnDestroy()
        {
            if (this.stringHash != null)
                this.stringHash.Clear();

            this.stringHash = null;

            gtLocalizationManager.RemoveLanguageChangeListener(OnLanguageChange);
        }

        public virtual void AddString(string indentifier, string str)
        {
            this.AddString(gtHelpers.Hash(indentifier), str);
        }

        /// <summary>
        /// Overwrites an existing value for the same hash, unlike LoadData, which keeps the first
        /// value and logs duplicates.
        /// </summary>
        public virtual void AddString(int hashIdentifier, string str)
        {
            if (this.stringHash == null)
            {
                return;
            }

            if (!this.stringHash.ContainsKey(hashIdentifier))
            {
                this.stringHash.Add(hashIdentifier, str);
            }
            else
            {
                this.stringHash[hashIdentifier] = str;
            }
        }

        public virtual string GetString(string strId)
        {
            return this.GetString(gtHelpers.Hash(strId));
        }

        public virtual string GetString(int strId)
        {
            // A missing key is logged and returned as null, so callers, including both indexers,
            // must handle null.
            if (!this.ContainsKey(strId))
            {
                gtLogger.LogError("managers", "gtStringManager.GetString({0}) found no string.", strId);
                return null;
            }

            return this.stringHash[strId];
        }

        public virtual bool ContainsKey(string strId)
        {
            return this.ContainsKey(gtHelpers.Hash(strId));
        }

        public virtual bool ContainsKey(int strId)
        {
            return this.stringHash != null ? this.stringHash.Contains(strId) : false;
        }

        public virtual void RemoveString(string strId)
        {
            this.RemoveString(gtHelpers.Hash(strId));
        }

        public virtual void RemoveString(int strId)
        {
            if (this.stringHash != null)
            {
                this.stringHash.Remove(strId);
            }
        }

        public string GetLocalizedString(string englishString)
        {
            // Without a localization manager the input is returned unchanged, so strings are
            // stored exactly as written in the files.
            if (gtLocalizationManager.Exists())
            {
                return gtLocalizationManager.instance.GetLocalizedString(englishString);
            }

            return englishString;
        }
        #endregion

        ///////////////////
        // Implementation
        #region Implementation
        #region Init/Term
    
        protected override string GetAssetName()
        {
            return stringManagerAssetName;
        }

        protected override void OnCreate()
        {
            // With no managerInfo, neither the listener nor the table is set up, and the string
            // table stays null.
            if (this.managerInfo == null)
                return;

            if (gtLocalizationManager.Exists())
            {
                gtLocalizationManager.AddLanguageChangeListener(this.OnLanguageChange);
            }

            this.Init(this.managerInfo.jsonFolder);
        }

        protected virtual void Init(string stringFile)
        {
            // The table is created before the folder check, so a manager with no folder or a
            // failed load still starts with an empty table rather than null.
            this.stringHash = new gtHashTable<string>();

            if (stringFile == null)
            {
                gtLogger.LogWarning("managers", "String Manager has no string file to load.");
                return;
            }

            // Load the data from the file.
            TextAsset[]    files = null;
            BlErrorCode err = gtFileManager.LoadAllTextFilesFromResource(stringFile, out files);
            if (err == BlErrorCode.kOk)
            {
                this.LoadData(files);
            }
            else
            {
                gtLogger.LogWarning("managers", "String Manager failed to load string file at {0}.", stringFile);
            }
        }

        protected virtual void LoadData(TextAsset[] files)
        {
            // Iterate over each file
            for (int i = 0; i < files.Length; i++)
            {
                // Deserialize our data.
                JSONClass obj = JSON.Parse(files[i].text).AsObject;
                // A file whose root is not a JSON object is logged and skipped; the other files
                // still load.
                if (obj == null)
                {
                    gtLogger.LogError("managers", "Failed to parse JSON from string file");
                    continue;
                }

                // Iterate over each key/pair value pair, and assign it to our hash.
                // The reason I dont do ObjectDeserializer here like other files is they would rely on
                // a strict json style. We'd have to add a new keyword for keys, threw made this code
                // simpler.
                foreach (KeyValuePair<string, JSONNode> item in obj)
                {
                    int key        = gtHelpers.Hash(item.Key);
                    string value = (string)item.Value;
                    
                    // When two entries hash to the same key, within one file or across files, the
                    // first one loaded wins and the later ones are only logged.
                    if (!this.stringHash.ContainsKey(key))
                    {
                        this.AddString(key, this.GetLocalizedString(value));
                    }
                    else
                    {
                        gtLogger.LogError("managers", BlErrorCode.kDuplicate, string.Format("String file contains duplicate string {0}:{1}", item.Key, value));
                    }
                }
            }
        }

        protected virtual void OnLanguageChange(gtEvent locEvent)
        {
            // Load new text
            TextAsset[] files = null;
            // Files are loaded before the table is cleared, so if the reload fails the strings of
            // the previous language stay in place.
            BlErrorCode err = gtFileManager.LoadAllTextFilesFromResource(this.managerInfo.jsonFolder, out files);
            if (err != BlErrorCode.kOk)            
            {
                return;
            }
            // Clearing first means each key is added afresh with the new language's text; the loop
            // below follows LoadData step for step.
            this.stringHash.Clear();

            // Iterate over each file
            for(int i = 0; i < files.Length; i++)
            {
                // Deserialize our data.
                JSONClass obj = JSON.Parse(files[i].text).AsObject;
                if (obj == null)
                {
                    gtLogger.LogError("managers", "Failed to parse JSON from string file");
                    continue;
                }

                // Iterate over each key/pair value pair, and assign it to our hash.
                foreach(KeyValuePair<string, JSONNode> item in obj)
                {
                    int key           = gtHelpers.Hash(item.Key);
                    string value   = (string)item.Value;
                    
                    if (!this.stringHash.ContainsKey(key))
                    {
                        this.AddString(key, this.GetLocalizedString(value));
                    }
                    else
                    {
                        gtLogger.LogError("managers", BlErrorCode.kDuplicate, string.Format("String file contains duplicate string {0}:{1}", item.Key, value));
                    }
                }
            }
        }
    
        #endregion
        #endregion

    }
}
