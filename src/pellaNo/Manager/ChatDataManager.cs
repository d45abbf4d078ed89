/*
 * Holds loaded chat trees plus a saved list of active-chat entries that record, per tree, the node
 * the player has reached. GetChatNodeForEntity and GetChatNodeForCall first look for a matching
 * active entry. Otherwise they choose a new tree whose first node matches the hashed location,
 * entity and anchor and passes its variable requirements, and register one entry per node of it.
 * ChatOptionSelected checks and spends costs, runs the outcome, then moves or removes the tree's
 * entries and fires the save callbacks. Trees must be added before Init, which relinks saved
 * entries to trees by hashed name and node index; lookups return null until Init runs.
 */
using System;
using System.Collections.Generic;
using pellaNo.Objects;
using pellaNo.Serialization;
using UnityEngine;

namespace pellaNo.Manager
{
    public class ChatDataManager : gtSingleton<ChatDataManager>
    {
        /// <summary>
        /// Flat, all-int form in which one ActiveChatTree is written to the save. It holds no node
        /// reference, so Init rebuilds baseChatNode from chatTreeName and firstNodeIndex after
        /// loading.
        /// </summary>
        [Serializable]
        class ChatNodeSerializeData
        {
            /// <summary>
            /// Holds the gtHelpers.Hash of the tree's name, as set in GetChatNodeForEntity, not the
            /// name itself.
            /// </summary>
            public int chatTreeName;
            /// <summary>
            /// Position of this entry's node in the tree's nodes list; Init uses it directly as an
            /// index into nodes.
            /// </summary>
            public int firstNodeIndex;
            public int uniqueId;
            public int anchorName;
            public int locationName;
            public int entityName;
            public int genreId;
            /// <summary>
            /// The targetNodeIndex of the node reached below the base node, or -1 for the base node
            /// itself; FindChatForIndex resolves it.
            /// </summary>
            public int lastIndex;
            /// <summary>
            /// Writes the eight fields as int32 values. SerializeIn reads them in the same order,
            /// so adding, removing or reordering a field must change both methods together.
            /// </summary>
            public BlErrorCode SerializeOut(gtBuffer buffer)
            {
                buffer.AppendValue(chatTreeName);
                buffer.AppendValue(firstNodeIndex);
                buffer.AppendValue(uniqueId);
                buffer.AppendValue(anchorName);
                buffer.AppendValue(locationName);
                buffer.AppendValue(entityName);
                buffer.AppendValue(genreId);
                buffer.AppendValue(lastIndex);

                return BlErrorCode.kSuccess;
            }
            /// <summary>
            /// Reads the eight int32 values back in write order; no value is range-checked here.
            /// </summary>
            public BlErrorCode SerializeIn(gtBuffer buffer)
            {
                chatTreeName = buffer.ReadInt32();
                firstNodeIndex = buffer.ReadInt32();
                uniqueId = buffer.ReadInt32();
                anchorName = buffer.ReadInt32();
                locationName = buffer.ReadInt32();
                entityName = buffer.ReadInt32();
                genreId = buffer.ReadInt32();
                lastIndex = buffer.ReadInt32();

                return BlErrorCode.kSuccess;
            }
        }

        /// <summary>
        /// Save block for this manager. RegisterSerializedData hands it out, and the active-chat
        /// list inside it is what gets written and read back.
        /// </summary>
        public class SSaveData : IGtSerializable
        {
            public List<ActiveChatTree> m_activeChatTrees = new List<ActiveChatTree>();

            public SSaveData()
            {

            }

            public BlErrorCode SerializeOut(gtBuffer buffer)
            {
                // Layout is a count followed by that many ChatNodeSerializeData objects. Each
                // ActiveChatTree is copied field by field into a fresh record, and baseChatNode is
                // left out.
                buffer.AppendValue(m_activeChatTrees.Count);
                for (int i = 0; i < m_activeChatTrees.Count; ++i)
                {
                    ActiveChatTree activeChatStrcut = m_activeChatTrees[i];
                    var saveData = new ChatNodeSerializeData();
                    saveData.chatTreeName = activeChatStrcut.chatTreeName;
                    saveData.firstNodeIndex = activeChatStrcut.firstNodeIndex;
                    saveData.uniqueId = activeChatStrcut.uniqueId;
                    saveData.anchorName = activeChatStrcut.anchorName;
                    saveData.locationName = activeChatStrcut.locationName;
                    saveData.entityName = activeChatStrcut.entityName;
                    saveData.genreId = activeChatStrcut.genreId;
                    saveData.lastIndex = activeChatStrcut.lastIndex;
                    buffer.AppendObject(saveData);
                }
                return BlErrorCode.kSuccess;
            }
            /// <summary>
            /// Reads the count, then that many records, appending each to the existing list as a
            /// new ActiveChatTree; baseChatNode stays unset until Init links it.
            /// </summary>
            public BlErrorCode SerializeIn(gtBuffer buffer)
            {
                int activeChatNmberOfIndex = buffer.ReadInt32();
                for (int j = 0; j < activeChatNmberOfIndex; ++j)
                {
                    var saveData = buffer.ReadObject<ChatNodeSerializeData>();
                    var activeChatTree = new ActiveChatTree();
                    activeChatTree.chatTreeName = saveData.chatTreeName;
                    activeChatTree.firstNodeIndex = saveData.firstNodeIndex;
                    activeChatTree.uniqueId = saveData.uniqueId;
                    activeChatTree.anchorName = saveData.anchorName;
                    activeChatTree.locationName = saveData.locationName;
                    activeChatTree.entityName = saveData.entityName;
                    activeChatTree.genreId = saveData.genreId;
                    activeChatTree.lastIndex = saveData.lastIndex;
                    m_activeChatTrees.Add(activeChatTree);
                }
                return BlErrorCode.kSuccess;
            }
        }


        /// <summary>
        /// Passed as type id, name and version to RegisterSerializedData in InitializerSaveData.
        /// </summary>
        public static readonly string kVariableTableTypeId = "'CMSD";
        public static readonly string kVariableTableName = "chat_data_manager";
        public static readonly int kVariableTableVersion = 1;

        /// <summary>
        /// Chat tree definitions. Init and GetAllChatTrees scan this list in order, and code
        /// throughout reads nodes[0], which AddChatTreeToList requires to exist.
        /// </summary>
        public List<ChatTreeData> m_chatTrees = new List<ChatTreeData>();

        /// <summary>
        /// When set, GetChatNodeForEntity returns this node only if the chosen tree contains it
        /// (compared by reference), and null otherwise.
        /// </summary>
        public ChatNodeData nodeDataCache;
        private SSaveData m_saveData;

        /// <summary>
        /// Set at the end of Init. Until then GetActiveChatNode returns null, so no saved entry is
        /// used before Init has tried to link its baseChatNode.
        /// </summary>
        bool initialized = false;

        // Callbacks
        public delegate bool CanSpendCostItemCallback(ChatCostItem costItem);
        public delegate void SpendCostItemCallback(ChatCostItem costItem);
        public delegate void OutcomeVarAdjustCallback(QuestVarChangeData varAdjust);
        public delegate void OutcomeRewardCallback(QuestRewardData reward);
        public delegate void OutcomeEventCallback(QuestEventData eventData);

        public delegate void SaveCallback();

        /// <summary>
        /// Each list is filled only through its Add method and never cleared here. The Call helpers
        /// invoke the entries in registration order and log a warning when a list is empty.
        /// </summary>
        private List<CanSpendCostItemCallback> m_canSpendCallback = new List<CanSpendCostItemCallback>();
        private List<SpendCostItemCallback> m_spendCallback = new List<SpendCostItemCallback>();
        private List<OutcomeVarAdjustCallback> m_varAdjustCallbacks = new List<OutcomeVarAdjustCallback>();
        private List<OutcomeRewardCallback> m_rewardCallbacks = new List<OutcomeRewardCallback>();
        private List<OutcomeEventCallback> m_eventCallbacks = new List<OutcomeEventCallback>();

        private List<SaveCallback> m_saveCallbacks = new List<SaveCallback>();

        /// <summary>
        /// Removes only the definitions; active entries in the save block are kept.
        /// </summary>
        public void ClearChatTreeList()
        {
            m_chatTrees.Clear();
        }

        /// <summary>
        /// Throws on a tree with no nodes, because selection reads nodes[0]. There is no duplicate
        /// check, so a tree added twice is listed twice and is twice as likely in a uniform random
        /// pick.
        /// </summary>
        public void AddChatTreeToList(ChatTreeData tree)
        {
            if (tree.nodes.Count == 0)
            {
                throw new gtException("Trying to add a ChatTree that has no ChatNodes");
            }

            m_chatTrees.Add(tree);
        }

        /// <summary>
        /// Loads or creates the save block. Then, for each saved entry, it finds the tree whose
        /// hashed name equals chatTreeName and sets baseChatNode to nodes[firstNodeIndex]. An entry
        /// with no matching tree keeps baseChatNode unset.
        /// </summary>
        protected override void Init()
        {
            InitializerSaveData();
            for (int i = 0; i < m_saveData.m_activeChatTrees.Count; ++i)
            {
                ActiveChatTree chat = m_saveData.m_activeChatTrees[i];
                for (int j = 0; j < m_chatTrees.Count; ++j)
                {
                    var item = m_chatTrees[j];
                    // Saves keep only the hash, so each loaded name is hashed for comparison; the
                    // first matching tree wins.
                    if (gtHelpers.Hash(item.name) == chat.chatTreeName)
                    {
                        chat.baseChatNode = item.nodes[chat.firstNodeIndex];
                        break;
                    }
                }
            }

            initialized = true;
        }

        /// <summary>
        /// With a serialization manager, RegisterSerializedData assigns m_saveData through its out
        /// parameter. Without one, an empty SSaveData is created so later code has a list to work
        /// on.
        /// </summary>
        public void InitializerSaveData()
        {
            var manager = gtStaticComponent<gtSerializationManager>.Instance;
            if (manager != null)
            {
                manager.RegisterSerializedData(kVariableTableTypeId, kVariableTableName, kVariableTableVersion, out m_saveData);
            }
            else
            {
                m_saveData = new SSaveData();
            }
        }

        /// <summary>
        /// Entity lookup with callChats false, so an existing active entry wins outright. Pass 0
        /// for any name to ignore it; each nonzero name is a hash compared with gtHelpers.Hash of
        /// the node's own name.
        /// </summary>
        public ChatNodeData GetChatNodeForEntity(int locationName, int entityName, int anchorName, int uniqueId)
        {
            return GetChatNodeForEntity(locationName, entityName, anchorName, uniqueId, false);
        }

        /// <summary>
        /// Call lookup: location, entity and anchor are all 0, so only uniqueId, the isCall flag
        /// and the variable requirements filter. A uniqueId of 0 ignores that as well.
        /// </summary>
        public ChatNodeData GetChatNodeForCall(int uniqueId = 0)
        {
            ChatNodeData nodeData = GetChatNodeForEntity(0, 0, 0, uniqueId, true);

            return nodeData;
        }

        /// <summary>
        /// Handles a player's option selection by spending the cost items, applying the outcome and updating that tree's last index.
        /// </summary>
        /// <returns>False if the cost items of the selected option could not be spent, otherwise true.</returns>
        /// <param name="selectedOption">The option the player selected.</param>
        /// <param name="nextChatNode">The chat node to continue with, or null if the chat ended.</param>
        public bool ChatOptionSelected(ChatOptionData selectedOption, out ChatNodeData nextChatNode)
        {
            if (selectedOption == null)
            {
                throw new gtException("The passed in selectedOption is null");
            }

            // All costs are checked before any is spent, so a failed check spends nothing. The
            // caller then gets the owner node back, the method returns false, and no save
            // callbacks fire.
            for (int i = 0; i < selectedOption.costs.Count; ++i)
            {
                var itemData = selectedOption.costs[i];
                if (CallCanSpendCostItem(itemData) == false)
                {
                    nextChatNode = selectedOption.ownerNode;
                    return false;
                }
            }
            for (int i = 0; i < selectedOption.costs.Count; ++i)
            {
                CallSpendCostItem(selectedOption.costs[i]);
            }

            // True only when a GOTO event ran. HandleGotoEvent has then already written the tree's
            // lastIndex, and that takes precedence over targetNode.
            bool endChat = HandleOutcome(selectedOption);

            if (endChat)
            {
                // The tree has one entry per node, all with the same hash. FindActiveChatTree
                // returns the first of them in the list, and the next node is the one at that
                // entry's lastIndex below its base node.
                ActiveChatTree activeChat = FindActiveChatTree(gtHelpers.Hash(selectedOption.ownerNode.chatTreeName));
                nextChatNode = FindChatForIndex(activeChat.baseChatNode, activeChat.lastIndex);
            }
            else if (selectedOption.targetNode != null)
            {
                // Records the target's targetNodeIndex as the tree's lastIndex, so a later lookup
                // resumes there.
                UpdateActiveChatTree(selectedOption.targetNode.chatTreeName, selectedOption);
                nextChatNode = selectedOption.targetNode;
            }
            else
            {
                // An option with no target and no GOTO ends the chat: every entry of the owner's
                // tree is removed and null is returned.
                RemoveActiveChatTree(selectedOption.ownerNode);
                nextChatNode = null;
            }

            // Reached only after a successful selection.
            CallSaveCallbacks();

            return true;
        }

        /// <summary>
        /// Exact string match on name, first hit wins; returns null when absent.
        /// </summary>
        public ChatTreeData GetChatTree(string name)
        {
            for (int i = 0; i < m_chatTrees.Count; ++i)
            {
                if (name == m_chatTrees[i].name)
                {
                    return m_chatTrees[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Clears definitions and the active entries in the save block before the base cleanup.
        /// m_saveData must already exist, which Init ensures.
        /// </summary>
        protected override void Cleanup()
        {
            m_chatTrees.Clear();
            m_saveData.m_activeChatTrees.Clear();
            base.Cleanup();
        }

        public void AddCanSpendCostItemCallback(CanSpendCostItemCallback callback)
        {
            m_canSpendCallback.Add(callback);
        }

        public void AddSpendCostItemCallback(SpendCostItemCallback callback)
        {
            m_spendCallback.Add(callback);
        }

        public void AddVarAdjustCallback(OutcomeVarAdjustCallback callback)
        {
            m_varAdjustCallbacks.Add(callback);
        }

        public void AddRewardCallback(OutcomeRewardCallback callback)
        {
            m_rewardCallbacks.Add(callback);
        }

        public void AddEventCallback(OutcomeEventCallback callback)
        {
            m_eventCallbacks.Add(callback);
        }

        public void AddSaveCallback(SaveCallback callback)
        {
            m_saveCallbacks.Add(callback);
        }

        /// <summary>
        /// Result is the AND of every callback. With none registered it only warns and returns
        /// true, so costs pass. The &amp;&amp; short-circuits, so after the first false the
        /// remaining callbacks are not called.
        /// </summary>
        private bool CallCanSpendCostItem(ChatCostItem costItem)
        {
            if (m_canSpendCallback.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no CanSpendCostItem callbacks added to it.");
            }

            bool hasEnough = true;
            for (int i = 0; i < m_canSpendCallback.Count; ++i)
            {
                hasEnough = hasEnough && m_canSpendCallback[i](costItem);
            }
            return hasEnough;
        }

        /// <summary>
        /// Passes the item to each spend callback. Nothing is returned, so spending cannot be
        /// refused at this point.
        /// </summary>
        private void CallSpendCostItem(ChatCostItem costItem)
        {
            if (m_spendCallback.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no SpendCostItem callbacks added to it.");
            }

            for (int i = 0; i < m_spendCallback.Count; ++i)
            {
                m_spendCallback[i](costItem);
            }
        }

        private void CallOutcomeVarAdjusts(QuestVarChangeData varAdjust)
        {
            if (m_varAdjustCallbacks.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no OutcomeVarAdjusts callbacks added to it.");
            }

            for (int i = 0; i < m_varAdjustCallbacks.Count; ++i)
            {
                m_varAdjustCallbacks[i](varAdjust);
            }
        }

        private void CallOutcomeRewards(QuestRewardData reward)
        {
            if (m_rewardCallbacks.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no OutcomeRewards callbacks added to it.");
            }

            for (int i = 0; i < m_rewardCallbacks.Count; ++i)
            {
                m_rewardCallbacks[i](reward);
            }
        }

        private void CallOutcomeEvents(QuestEventData eventData)
        {
            if (m_eventCallbacks.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no OutcomeEvents callbacks added to it.");
            }

            for (int i = 0; i < m_eventCallbacks.Count; ++i)
            {
                m_eventCallbacks[i](eventData);
            }
        }

        /// <summary>
        /// Same pattern as the other Call helpers, with no argument.
        /// </summary>
        private void CallSaveCallbacks()
        {
            if (m_saveCallbacks.Count == 0)
            {
                gtLogger.LogWarning("managers", "Chat Data Manager has no Save callbacks added to it.");
            }

            for (int i = 0; i < m_saveCallbacks.Count; ++i)
            {
                m_saveCallbacks[i]();
            }
        }

        /// <summary>
        /// Scans active entries in list order and uses the first that passes all filters: uniqueId
        /// (0 ignores it), the base node's isCall matching callChats, and CheckChatNode on the base
        /// node. The result is the node at that entry's lastIndex, so the first match decides the
        /// result even if FindChatForIndex then yields null.
        /// </summary>
        private ChatNodeData GetActiveChatNode(int locationName, int entityName, int anchorName, int uniqueId, bool callChats)
        {
            if (!initialized)
            {
                return null;
            }

            for (int i = 0; i < m_saveData.m_activeChatTrees.Count; ++i)
            {
                ActiveChatTree actives = m_saveData.m_activeChatTrees[i];
                if (uniqueId != 0 && actives.uniqueId != uniqueId)
                {
                    continue;
                }

                // Call chats and entity chats are kept apart by the base node's isCall flag.
                if (callChats != actives.baseChatNode.isCall)
                {
                    continue;
                }

                if (CheckChatNode(actives.baseChatNode, locationName, entityName, anchorName) == false)
                {
                    continue;
                }

                return FindChatForIndex(actives.baseChatNode, actives.lastIndex);
            }

            return null;
        }

        /// <summary>
        /// Depth-first search for the option whose targetNodeIndex equals index, returning that
        /// option's target; -1 means the base node itself. Example: base option A has index 3, and
        /// A's target has option B with index 5. For index 5, A does not match, so the search
        /// recurses into A's target and returns B's target. Options without a target are skipped,
        /// and null means no match.
        /// </summary>
        private ChatNodeData FindChatForIndex(ChatNodeData baseNode, int index)
        {
            if (index == -1)
            {
                return baseNode;
            }

            for (int i = 0; i < baseNode.options.Count; ++i)
            {
                if (baseNode.options[i].targetNode == null)
                {
                    continue;
                }

                if (baseNode.options[i].targetNodeIndex == index)
                {
                    return baseNode.options[i].targetNode;
                }

                ChatNodeData node = FindChatForIndex(baseNode.options[i].targetNode, index);
                if (node != null)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry whose stored hash equals treeName, or null.
        /// </summary>
        private ActiveChatTree FindActiveChatTree(int treeName)
        {
            for (int i = 0; i < m_saveData.m_activeChatTrees.Count; ++i)
            {
                ActiveChatTree actives = m_saveData.m_activeChatTrees[i];
                if (actives.chatTreeName == treeName)
                {
                    return actives;
                }
            }

            return null;
        }

        /// <summary>
        /// Changes lastIndex only on the first entry of the tree. A null option resets it to -1, so
        /// the base node is returned next. The tree must have an entry.
        /// </summary>
        private void UpdateActiveChatTree(string treeName, ChatOptionData chatNodeOption)
        {
            var active = FindActiveChatTree(gtHelpers.Hash(treeName));
            if (chatNodeOption == null)
            {
                active.lastIndex = -1;
            }
            else
            {
                active.lastIndex = chatNodeOption.targetNodeIndex;
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited, and removes every
        /// entry of the node's tree, one per node.
        /// </summary>
        private void RemoveActiveChatTree(ChatNodeData chatNode)
        {
            for (int i = m_saveData.m_activeChatTrees.Count - 1; i >= 0; --i)
            {
                ActiveChatTree actives = m_saveData.m_activeChatTrees[i];
                if (actives.chatTreeName == gtHelpers.Hash(chatNode.chatTreeName))
                {
                    m_saveData.m_activeChatTrees.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Finds a ChatNodeData for the specified entity's info (using 0 for any of the names tells the search to ignore that name requirement).
        /// </summary>
        /// <param name="locationName">Location name to find the ChatNodeData of.</param>
        /// <param name="entityName">Entity name to find the ChatNodeData for.</param>
        /// <param name="anchorName">Anchor name to find the ChatNodeData for.</param>
        /// <param name="uniqueId">Unique identifier for the encounter; 0 ignores it.</param>
        /// <param name="callChats">Whether to look for call chats instead of entity chats.</param>
        private ChatNodeData GetChatNodeForEntity(int locationName, int entityName, int anchorName, int uniqueId, bool callChats)
        {
            // For entity chats an existing active entry is returned at once, and no new tree is
            // chosen.
            ChatNodeData activeChatNode = GetActiveChatNode(locationName, entityName, anchorName, uniqueId, callChats);
            // A call goes on to the refusal wait below.
            if (activeChatNode != null && !callChats)
            {
                return activeChatNode;
            }
            // Candidates are trees whose first node matches the filters and has the requested
            // isCall value.
            List<ChatTreeData> applicableChatTrees = GetAllChatTrees(locationName, entityName, anchorName, callChats);

            // Nothing active and nothing applicable means there is no chat.
            if (activeChatNode == null && applicableChatTrees.Count == 0)
            {
                return null;
            }

            ChatTreeData chatTree = null;
            if (callChats == false)
            {
                // Entity chats pick uniformly. Random.Range with int bounds excludes the upper
                // bound, so any index from 0 to Count-1 can come up.
                var idx = UnityEngine.Random.Range(0, applicableChatTrees.Count);
                chatTree = applicableChatTrees[idx];
            }
            else
            {
                // Call chats use weights for the player's level. When there is no data for that
                // level, the data for level 5 is used.
                KwQuestWeight kwQuestWeight = KwMasterData.GetQuestWeightData(KwGameManager.Instance.PlayerInfo.Level);
                if (kwQuestWeight == null)
                {
                    kwQuestWeight = KwMasterData.GetQuestWeightData(5);
                }

                // The four category weights go into LotteryMachine with their category names as
                // content. LotContentsArray returns the categories, and the loop below tries them
                // in that order.
                LotteryMachine.AddContent(kwQuestWeight.main, "main");
                LotteryMachine.AddContent(kwQuestWeight.daily, "daily");
                LotteryMachine.AddContent(kwQuestWeight.date, "date");
                LotteryMachine.AddContent(kwQuestWeight.feature, "feature");

                List<string> questCategory = LotteryMachine.LotContentsArray<string>();
                foreach (string category in questCategory)
                {
                    // Within a category, each tree whose first node has that lot_category is added
                    // with its lot_weight. If any were added, LotContents draws one, and a
                    // non-null draw ends the loop.
                    foreach (ChatTreeData data in applicableChatTrees)
                    {
                        if (data.nodes[0].lot_category == category)
                        {
                            LotteryMachine.AddContent(data.nodes[0].lot_weight, data);
                        }
                    }
                    if (LotteryMachine.pool.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        chatTree = LotteryMachine.LotContents<ChatTreeData>();
                        if(chatTree != null)
                        {
                            break;
                        }
                    }
                }
            }

            // If the lottery gave no result, this falls back to a uniform pick among all
            // applicable trees.
            if (chatTree == null)
            {
                var idx = UnityEngine.Random.Range(0, applicableChatTrees.Count);
                chatTree = applicableChatTrees[idx];
            }

            // 拒否られた場合60分おく
            if (chatTree != null && chatTree.nodes[0].isCall && !chatTree.name.Contains("event_improve_call_invite_store_id"))
            {
                // The wait key is the tree name with _deny removed, and its variable is compared
                // as seconds since 1970. Example: stored 10000 and now 12000 gives 2000 < 3600, so
                // null is returned before any entry is registered.
                string keyNameDeny = chatTree.name.Replace("_deny", string.Empty);
                int timeDeny = gtVariableTable.GetValue(keyNameDeny);
                if ((gtHelpers.SecondsSince1970() - timeDeny) < 3600)
                {
                    return null;
                }
            }

            // Registers one active entry per node of the chosen tree. Each starts at its base
            // (lastIndex -1) with firstNodeIndex set to its position. All share the tree's hash,
            // so FindActiveChatTree resolves to the first entry with that hash in the list.
            for (int i = 0; i < chatTree.nodes.Count; ++i)
            {
                ChatNodeData node = chatTree.nodes[i];

                ActiveChatTree actives = new ActiveChatTree();
                actives.baseChatNode = node;
                actives.chatTreeName = gtHelpers.Hash(chatTree.name);
                actives.firstNodeIndex = i;
                actives.uniqueId = uniqueId;
                actives.anchorName = gtHelpers.Hash(node.anchorName);
                actives.locationName = gtHelpers.Hash(node.locationName);
                actives.entityName = gtHelpers.Hash(node.entityName);
                actives.lastIndex = -1;

                m_saveData.m_activeChatTrees.Add(actives);
            }

            // Returns the tree's first node unless nodeDataCache is set. In that case it returns
            // the cached node if it is one of this tree's nodes, or null if not, with the entries
            // above already registered.
            ChatNodeData returnNode = chatTree.nodes[0];
            if (nodeDataCache != null)
            {
                bool found = false;
                foreach (ChatNodeData cd in chatTree.nodes)
                {
                    if (cd == nodeDataCache)
                    {
                        found = true;
                        returnNode = nodeDataCache;
                        break;
                    }
                }

                if (found == false)
                {
                    returnNode = null;
                }
            }

            return returnNode;
        }

        /// <summary>
        /// Filters on each tree's first node only: its isCall must equal callChats, and it must
        /// pass CheckChatNode.
        /// </summary>
        private List<ChatTreeData> GetAllChatTrees(int locationName, int entityName, int anchorName, bool callChats)
        {
            List<ChatTreeData> foundChatTrees = new List<ChatTreeData>();
            for (int i = 0; i < m_chatTrees.Count; ++i)
            {
                ChatTreeData chatTree = m_chatTrees[i];
                ChatNodeData node = chatTree.nodes[0];
                if ((callChats == true && node.isCall == false)
                    || (callChats == false && node.isCall == true))
                {
                    continue;
                }

                if (CheckChatNode(node, locationName, entityName, anchorName) == false)
                {
                    continue;
                }

                foundChatTrees.Add(chatTree);
            }

            return foundChatTrees;
        }

        /// <summary>
        /// Order is rewards, then events, then variable changes. The VarChanges action is built
        /// first but only run at the end, so event handlers run before this option's variable
        /// changes apply. Returns whether any GOTO event was seen.
        /// </summary>
        private bool HandleOutcome(ChatOptionData selectedOption)
        {
            bool gotoFound = false;

            Action VarChanges = new Action(() => {
                for (int i = 0; i < selectedOption.onSelectOutcome.outcomeVarChanges.Count; ++i)
                {
                    CallOutcomeVarAdjusts(selectedOption.onSelectOutcome.outcomeVarChanges[i]);
                }
            });

            for (int i = 0; i < selectedOption.onSelectOutcome.outcomeRewards.Count; ++i)
            {
                CallOutcomeRewards(selectedOption.onSelectOutcome.outcomeRewards[i]);
            }
            for (int i = 0; i < selectedOption.onSelectOutcome.outcomeEvents.Count; ++i)
            {
                QuestEventData eventData = selectedOption.onSelectOutcome.outcomeEvents[i];
                // Event types are matched as exact strings. GOTO's first parameter is the target
                // node's referenceId as an integer string. If several GOTOs run, each rewrites
                // lastIndex and the last one wins.
                if (eventData.eventType == "GOTO")
                {
                    HandleGotoEvent(selectedOption.ownerNode, Convert.ToInt32(eventData.eventParams[0]));
                    gotoFound = true;
                }
                else if (eventData.eventType == "TODO")
                {
                    if (gtSingleton<QuestDataManager>.Exists())
                    {
                        gtSingleton<QuestDataManager>.Instance.StartQuest(gtHelpers.Hash(eventData.eventParams[0]));
                    }
                }
                else if (eventData.eventType == "show_feed_notification")
                {
                    // Chat windows are refreshed in the completion callback handed to the
                    // notification.
                    KwQuestEventHandler.ShowFeedNotification(eventData, ()=> {
                        gtSingleton<KwChatUIManager>.Instance.RefreshChatWindows();
                    });
                }
                else if (eventData.eventType == "AFTERDO")
                {
                    // AFTERDO is queued with the owner tree's name, and only when it has
                    // parameters.
                    if (gtSingleton<QuestDataManager>.Exists() && eventData.eventParams.Count > 0)
                    {
                        gtSingleton<QuestDataManager>.Instance.AddEventAfterCallback(selectedOption.ownerNode.chatTreeName, eventData);
                    }
                }
                else
                {
                    // Any other type goes to the registered event callbacks.
                    CallOutcomeEvents(eventData);
                }
            }
            VarChanges();
            return gotoFound;
        }

        // Handles the EventType goto.
        private void HandleGotoEvent(ChatNodeData fromNode, int referenceId)
        {
            // Works on the first entry of the tree. If the base node itself has the referenceId,
            // the index resets to -1.
            ActiveChatTree ct = FindActiveChatTree(gtHelpers.Hash(fromNode.chatTreeName));
            if (ct.baseChatNode.referenceId == referenceId)
            {
                UpdateActiveChatTree(fromNode.chatTreeName, null);
            }
            else
            {
                // Breadth-first search over everything reachable through options, using a copied
                // list as the queue so the node's own options are not modified. The first target
                // with the referenceId sets lastIndex to that option's targetNodeIndex; a warning
                // is logged if none is found.
                List<ChatOptionData> tempOptionList = new List<ChatOptionData>(ct.baseChatNode.options);
                while (tempOptionList.Count > 0)
                {
                    var option = tempOptionList[0];
                    tempOptionList.RemoveAt(0);
                    if (option.targetNode != null)
                    {
                        if (referenceId == option.targetNode.referenceId)
                        {
                            UpdateActiveChatTree(option.targetNode.chatTreeName, option);
                            return;
                        }
                        else
                        {
                            tempOptionList.AddRange(option.targetNode.options);
                        }
                    }
                }
                gtLogger.LogWarning("managers", "Could not find GOTO chat node");
            }
        }

        private bool CheckVarReqs(List<ChatRequirementItem> requirements)
        {
            for (int i = 0; i < requirements.Count; ++i)
            {
                ChatRequirementItem item = requirements[i];
                // Each requirement reads the variable named by its hashed requirementName.
                int value = gtVariableTable.GetValue(gtHelpers.Hash(item.requirementName));

                // ranges holds inclusive [min, max] pairs read two at a time, and the value must
                // lie in every pair. Example: ranges [1, 5] accepts 3 and rejects 6. An empty
                // requirement list passes.
                for (int j = 0; j < item.ranges.Count; j += 2)
                {
                    if (value < item.ranges[j] || value > item.ranges[j+1])
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A 0 argument skips that comparison; otherwise the hash of the node's own name must equal
        /// the argument. Variable requirements are checked last.
        /// </summary>
        private bool CheckChatNode(ChatNodeData chatNode, int locationName, int entityName, int anchorName)
        {
            if (locationName != 0 && gtHelpers.Hash(chatNode.locationName) != locationName)
            {
                return false;
            }
            if (entityName != 0 && gtHelpers.Hash(chatNode.entityName) != entityName)
            {
                return false;
            }
            if (anchorName != 0 && gtHelpers.Hash(chatNode.anchorName) != anchorName)
            {
                return false;
            }
            if (CheckVarReqs(chatNode.requirements) == false)
            {
                return false;
            }

            return true;
        }

        private int GetHighestPriority(List<ChatTreeData> chatTrees)
        {
            // Gives the highest priority among the trees' first nodes, or int.MinValue for an
            // empty list.
            int highestPri = int.MinValue;
            for (int i = 0; i < chatTrees.Count; ++i)
            {
                ChatTreeData chatTree = chatTrees[i];
                ChatNodeData chatNode = chatTree.nodes[0];
                if (chatNode.priority > highestPri)
                {
                    highestPri = chatNode.priority;
                }
            }

            return highestPri;
        }

        public enum UIEvent
        {
            ChatProgressed,
            Show,
            Hide,
            Remove,
            Count
        }
    }
}
