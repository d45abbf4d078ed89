/*
 * Holds plain data classes for chat trees: each node carries its lines of text, the options
 * leading out of it, the requirements and avatar set-up, with placement and display fields.
 * Options point to their next node both by index and by reference, and also back to the node that
 * owns them. ActiveChatTree records one running tree, starting from a base node and a first index.
 */
using System.Collections.Generic;
using pellaNo.Objects;
using pellaNo.DataStructures;

namespace pellaNo.Manager
{
    /// <summary>
    /// Cost
    /// </summary>
    public class ChatCostItem
    {
        public string costName = string.Empty;
        public int costValue = 0;
    }

    /// <summary>
    /// Helper class for managing particular avatar initialization
    /// </summary>
    public class AvatarInitializeItem
    {
        public int id;
        public string anchor;
        public bool flip;
    }

    /// <summary>
    /// Helper class for managing range requirement
    /// </summary>
    public class ChatRequirementItem
    {
        public string requirementName = string.Empty;
        /// <summary>
        /// Each requirement pairs a name with a list of integer bounds.
        /// </summary>
        public List<int> ranges;
    }

    /// <summary>
    /// Chat option data helper class
    /// </summary>
    public class ChatOptionData
    {
        public List<ChatCostItem> costs;
        /// <summary>
        /// The target is kept as an index and as a reference.
        /// </summary>
        public int targetNodeIndex = 0;
        public ChatNodeData targetNode = null;
        public ChatNodeData ownerNode = null;
        public int optionIndex = 0;
        public string text = string.Empty;
        /// <summary>
        /// Each option gets its own outcome object, so options never share one.
        /// </summary>
        public QuestOutcome onSelectOutcome = new QuestOutcome();
    }

    /// <summary>
    /// Chat Node Data helper class
    /// </summary>
    public class ChatNodeData
    {
        public string chatTreeName = string.Empty;
        public List<string> text;
        public List<ChatOptionData> options;
        public List<ChatRequirementItem> requirements;
        public List<AvatarInitializeItem> initializeAvatars;
        public int referenceId = 0;
        public string anchorName = string.Empty;
        public string locationName = string.Empty;
        public string entityName = string.Empty; 
        public bool isCall;
        public string speakerName = string.Empty;
        public bool autoOpen;
        public int priority;
        public int type;
        public string style;
        public string startSoundId;
        public string lot_category;
        public int lot_weight;
    }

    public class ActiveChatTree
    {
        /// <summary>
        /// The names are stored as integers here, unlike the string names on ChatNodeData.
        /// </summary>
        public int chatTreeName;
        public ChatNodeData baseChatNode;
        public int firstNodeIndex = 0;
        public int uniqueId;
        public int anchorName;
        public int locationName;
        public int entityName;
        public int genreId;
        public int lastIndex;

    }
}
