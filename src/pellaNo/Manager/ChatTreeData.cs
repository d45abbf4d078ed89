/*
 * Holds a name, a flag and a list of nodes as public fields.
 */
using System.Collections.Generic;

namespace pellaNo.Manager
{
    public class ChatTreeData
    {
        public string name = string.Empty;
        public bool noncommittal;
        /// <summary>
        /// Starts null, because nothing here creates the list.
        /// </summary>
        public List<ChatNodeData> nodes;
    }
}
