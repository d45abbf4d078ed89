/*
 * Keeps hint definitions, a runtime list of known hints, and a saved list of active hints. AddHint
 * registers a known hint keyed by the hash of its text. StartHint activates a known hint once and
 * shows it through HintUIManager, and StopHint removes active hints by id, hides them and marks
 * the game for save. Because hintText is not serialized, CheckStartHint must run after the known
 * hints are added, so saved active hints get their text back before being shown.
 */
using System;
using System.Collections.Generic;
using pellaNo.Objects;
using UnityEngine;
using pellaNo.Serialization;

namespace pellaNo.Manager
{
    [Serializable]
    public class HintData
    {
        public string hintName = string.Empty;
        public string hintText = string.Empty;
        public string localizedName = string.Empty;
        public string id;
    }


    [Serializable]
    public class ActiveHint
    {
        /// <summary>
        /// Not saved; CheckStartHint copies it back from the known hint with the same idHash.
        /// </summary>
        [NonSerialized]
        public string hintText = string.Empty;
        public uint startTime;
        public string hintId = string.Empty;
        /// <summary>
        /// AddHint fills this with the hash of the hint text, not of hintId, and StartHint and
        /// CheckStartHint match on it.
        /// </summary>
        public int idHash;
    }

    public class HintDataManager : gtSingleton<HintDataManager>
    {
        public static readonly string kHintDataId = "HDSD";
        public static readonly string kHintDataName = "hint_data";
        public static readonly int kHintDataVersion = 1;

        /// <summary>
        /// Known hints added through AddHint. This list is not saved and is emptied by both cleanup
        /// methods.
        /// </summary>
        public List<ActiveHint> m_allHints = new List<ActiveHint>();

        private List<HintData> m_hints = new List<HintData>();

        /// <summary>
        /// Starts as an empty block, so m_activeHints can be used before Initialize; Initialize
        /// replaces it when a serialization manager exists.
        /// </summary>
        private SSaveData m_saveData = new SSaveData();

        /// <summary>
        /// Forwards to the save block, so changes to the active list are what gets written.
        /// </summary>
        private List<ActiveHint> m_activeHints
        {
            get
            {
                return m_saveData.activeHints;
            }
            set
            {
                m_saveData.activeHints = value;
            }
        }


        /// <summary>
        /// Skips a hint with an empty hintName and logs a warning; there is no duplicate check.
        /// </summary>
        public void AddHintDataToList(HintData hint)
        {
            if (hint.hintName.Length == 0)
            {
                gtLogger.LogWarning("managers", "Warning: Quest has a blank name. Skipping adding it to the quest list.");
                return;
            }

            m_hints.Add(hint);
        }

        /// <summary>
        /// Returns the known-hint list, not the active list.
        /// </summary>
        public List<ActiveHint> GetActiveQuests()
        {
            return m_allHints;
        }

        public List<HintData> GetQuests()
        {
            return m_hints;
        }

        /// <summary>
        /// Without a serialization manager, the default empty block stays in place.
        /// </summary>
        public void Initialize()
        {
            var manager = gtStaticComponent<gtSerializationManager>.Instance;
            if (manager != null)
            {
                manager.RegisterSerializedData(kHintDataId, kHintDataName, kHintDataVersion, out m_saveData);
            }
        }

        /// <summary>
        /// Clears definitions and known hints but keeps the saved active list.
        /// </summary>
        public void OutsideCleanup()
        {
            m_hints.Clear();
            m_allHints.Clear();
        }

        protected override void Cleanup()
        {
            m_hints.Clear();
            m_allHints.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Linear search comparing the hash of each definition's id with id; returns null when none
        /// matches.
        /// </summary>
        public HintData GetQuestById(int id)
        {
            Debug.Log(id);
            for (int i = 0; i < m_hints.Count; i++)
            {
                if (gtHelpers.Hash(m_hints[i].id) == id)
                {
                    return m_hints[i];
                }
            }
            return null;
        }

        /// <summary>
        /// There is no duplicate check, so the same text added twice leaves two known hints with
        /// the same idHash. startTime is the current time in seconds since 1970.
        /// </summary>
        public void AddHint(string hintText, string hintId)
        {
            ActiveHint hint = new ActiveHint();
            hint.hintText = hintText;
            hint.hintId = hintId;
            hint.idHash = gtHelpers.Hash(hintText);
            hint.startTime = gtHelpers.SecondsSince1970();

            m_allHints.Add(hint);
        }

        /// <summary>
        /// Refills each active hint's text from every known hint with the same idHash, the last
        /// match winning, then shows each active hint in list order.
        /// </summary>
        public void CheckStartHint()
        {
            if (m_activeHints.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < m_activeHints.Count; i++)
            {
                for (int j = 0; j < m_allHints.Count; j++)
                {
                    if (m_activeHints[i].idHash == m_allHints[j].idHash)
                    {
                        m_activeHints[i].hintText = m_allHints[j].hintText;
                    }
                }
            }

            for (int i = 0; i < m_activeHints.Count; i++)
            {
                gtSingleton<HintUIManager>.instance.ShowHint(m_activeHints[i].hintText);
            }
        }

        /// <summary>
        /// Does nothing if a hint with this text hash is already active or no known hint has it.
        /// Otherwise the first known match is added to the active list and shown.
        /// </summary>
        public void StartHint(string hintText)
        {
            for (int i = 0; i < m_activeHints.Count; i++)
            {
                if (m_activeHints[i].idHash == gtHelpers.Hash(hintText))
                {
                    return;
                }
            }


            for (int i = 0; i < m_allHints.Count; i++)
            {
                if (m_allHints[i].idHash == gtHelpers.Hash(hintText))
                {
                    m_activeHints.Add(m_allHints[i]);
                    gtSingleton<HintUIManager>.instance.ShowHint(hintText);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes active hints whose hintId equals hintId; the default empty string matches hints
        /// with an empty id. removedIndex is the loop position of the last removal, or -1. The hide
        /// call and the save mark happen even when nothing matched.
        /// </summary>
        public void StopHint(string hintId = "")
        {
            int removedIndex = -1;
            for (int i = 0; i < m_activeHints.Count; i++)
            {
                ActiveHint hint = m_activeHints[i];
                if (hint.hintId == hintId)
                {
                    m_activeHints.Remove(hint);
                    removedIndex = i;
                }
            }
            gtSingleton<HintUIManager>.instance.HiddenHint(removedIndex);
            gtGameManager.instance.MarkForSave();
        }

        /// <summary>
        /// Layout is a count followed by that many ActiveHint objects; SerializeIn appends to the
        /// list built by the constructor.
        /// </summary>
        public class SSaveData : IGtSerializable
        {
            public List<ActiveHint> activeHints;

            public SSaveData()
            {
                activeHints = new List<ActiveHint>();
            }

            public BlErrorCode SerializeOut(gtBuffer buffer)
            {
                int count = activeHints.Count;
                buffer.AppendValue(count);

                for (int i = 0; i < count; ++i)
                {
                    buffer.AppendObject(activeHints[i]);
                }

                return BlErrorCode.kSuccess;
            }

            public BlErrorCode SerializeIn(gtBuffer buffer)
            {
                int count = buffer.ReadInt32();

                for (int i = 0; i < count; ++i)
                {
                    ActiveHint hint = buffer.ReadObject<ActiveHint>();
                    activeHints.Add(hint);
                }

                return BlErrorCode.kSuccess;
            }
        }
    }
}
