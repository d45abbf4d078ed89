/*
 * Loads project content (definitions, roles and prefixes) from JSON and runs timed projects built
 * from it. Definitions come either from text assets in a Resources directory or from a master JSON
 * object, and roles and prefixes from JSON arrays; each load appends to lists created in OnAwake.
 * Running projects are ProjectInstance objects held in serialized save data. OnUpdate drives their
 * timers, ProgressProject drives their progress, and EndProject closes task categories, resets
 * variables, computes rewards and updates the HUD. LoadSaveData has to run after the content lists
 * are filled, because each restored instance resolves its saved names through this manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

using UnityEngine;

using pellaNo.Extensions;
using pellaNo.GameSystems;
using pellaNo.Serialization;
using pellaNo.Utilities;
using pellaNo.Managers;
using pellaNo.Objects;
using MiniJSON;
using gtMono.GameSystems;

namespace pellaNo.Manager
{
    /// <summary>
    /// Singleton component (through gtStaticComponent) that owns all project content and running
    /// projects. Subclasses can replace parsing through the virtual generic Parse methods and can
    /// react to lifecycle events through the empty virtual hooks ProjectStarted, ProjectEnded,
    /// ProjectSceneLoaded and ProjectProgressed. The parse helpers shown always pass the base
    /// nested type as T.
    /// </summary>
    public class gtProjectManager : gtStaticComponent<gtProjectManager>
    {
        #region Nested Types

        /// <summary>
        /// Status written into gtVariableTable under a definition's Name by SetProjectVariable as
        /// its integer value: 0 inactive, 1 in progress, 2 completed.
        /// </summary>
        public enum ProjectVariable
        {
            Inactive,
            InProgress,
            Completed
        }

        /// <summary>
        /// Parsed from a task group's "display_type". ParseTaskCategory only ever produces All or
        /// Random. StartProject and RestartProject pass DisplayAmt as the task limit for Random and
        /// int.MaxValue for any other value.
        /// </summary>
        public enum TaskDisplayType
        {
            All,
            Random,
            Count
        }

        /// <summary>
        /// Persisted list of running projects. LoadSaveData registers it with the serialization
        /// manager using the same table name, type id and version as these constants. The wire
        /// format is an Int32 count followed by each instance's own fields.
        /// </summary>
        [Serializable]
        public class ProjectSaveData : IGtSerializable
        {
            public const string SerializeTypeId = "PMSD";
            public const string SerializeTableName = "project_manager";
            public const int SerializeVersion = 1;

            /// <summary>
            /// The manager's ProjectInstances property returns this same list, so StartProject,
            /// RestartProject and EndProject add and remove directly in the saved data.
            /// </summary>
            private List<ProjectInstance> projectInstances;

            public ProjectSaveData()
            {
                projectInstances = new List<ProjectInstance> ();
            }

            public List<ProjectInstance> ProjectInstances
            {
                get{ return projectInstances; }
            }

            /// <summary>
            /// Writes the count first so SerializeIn knows how many instances follow. Each instance
            /// then writes its fields in the order that ProjectInstance.SerializeIn reads them
            /// back.
            /// </summary>
            public BlErrorCode SerializeOut(gtBuffer buffer)
            {
                buffer.AppendValue(projectInstances.Count);
                for(int i = 0; i < projectInstances.Count; i++)
                {
                    projectInstances[i].SerializeOut(buffer);

                }

                return BlErrorCode.kSuccess;
            }

            /// <summary>
            /// Appends to whatever the list already holds and does not clear it first. Instances
            /// read here carry only saved name strings until ProjectInstance.Init resolves them.
            /// </summary>
            public BlErrorCode SerializeIn (gtBuffer buffer)
            {
                int count = buffer.ReadInt32();
                for(int i = 0; i < count; i++)
                {
                    ProjectInstance projectInstance = new ProjectInstance();
                    projectInstance.SerializeIn(buffer);
                    projectInstances.Add(projectInstance);
                }

                return BlErrorCode.kSuccess;
            }
        }

        /// <summary>
        /// One running project: live references to its definition, role and optional prefix, plus
        /// its start time and progress. On save the references become name and id strings, and on
        /// load those strings are kept in the saved* fields until Init turns them back into
        /// references.
        /// </summary>
        public class ProjectInstance : IGtSerializable
        {
            private ProjectDefinition projectDefinition;
            private ProjectRole projectRole;
            private ProjectPrefix projectPrefix;
            /// <summary>
            /// Seconds since 1970. CreateProjectInstance stamps it from gtHelpers.SecondsSince1970,
            /// and RestartProject then overwrites it with the server's value. The end time is
            /// StartTime plus the role's TimeSeconds, for example 1000 + 300 = 1300.
            /// </summary>
            private uint startTime;
            /// <summary>
            /// Raised by ProgressProject, which clamps it to the role's TargetPerformance.
            /// RestartProject assigns it as given, with no clamp.
            /// </summary>
            private int progress;

            /// <summary>
            /// Filled only by SerializeIn. An empty string means no reference was saved, and Init
            /// then leaves the matching field as it is.
            /// </summary>
            private string savedDefinitionName;
            private string savedRoleName;
            private string savedPrefixName;

            public ProjectInstance()
            {
            }

            public ProjectDefinition ProjectDefinition
            {
                get{ return projectDefinition; }
                set{ projectDefinition = value; }
            }

            public ProjectRole ProjectRole
            {
                get{ return projectRole; }
                set{ projectRole = value; }
            }

            public ProjectPrefix ProjectPrefix
            {
                get{ return projectPrefix; }
                set{ projectPrefix = value; }
            }

            public uint StartTime
            {
                get{ return startTime; }
                set{ startTime = value; }
            }

            public int Progress
            {
                get{ return progress; }
                set{ progress = value; }
            }

            /// <summary>
            /// Fraction of the role's target reached, for example progress 3 with target 4 gives
            /// 0.75. It can exceed 1 when Progress was set directly, so GenerateProjectRewards caps
            /// it with Mathf.Min when it scales the bonus.
            /// </summary>
            public float ProjectProgress()
            {
                return (float) progress / (float) ProjectRole.TargetPerformance;
            }

            /// <summary>
            /// Field order is start time (uint), progress (Int32), then three length-prefixed
            /// strings: the definition Name, the role Id and the prefix Id. A null reference is
            /// written as an empty string, which Init later treats as "no reference".
            /// </summary>
            public BlErrorCode SerializeOut (gtBuffer buffer)
            {
                buffer.AppendValue(startTime);
                buffer.AppendValue(progress);
                SerializeOutString(buffer, projectDefinition == null ? string.Empty : projectDefinition.Name);
                SerializeOutString(buffer, projectRole == null ? string.Empty : projectRole.Id);
                SerializeOutString(buffer, projectPrefix == null ? string.Empty : projectPrefix.Id);

                return BlErrorCode.kSuccess;
            }

            /// <summary>
            /// Reads in exactly the order SerializeOut writes. It does not resolve the references,
            /// so Init has to run before the definition, role or prefix is used.
            /// </summary>
            public BlErrorCode SerializeIn (gtBuffer buffer)
            {
                startTime = buffer.ReadUInt32();
                progress = buffer.ReadInt32();
                SerializeInString(buffer, out savedDefinitionName);
                SerializeInString(buffer, out savedRoleName);
                SerializeInString(buffer, out savedPrefixName);

                return BlErrorCode.kSuccess;
            }

            /// <summary>
            /// Resolves each non-empty saved name through the manager singleton's lookups, so the
            /// definitions, roles and prefixes must already be loaded. A name with no match yields
            /// null because the lookups return null when nothing matches.
            /// </summary>
            public void Init()
            {
                if(!string.IsNullOrEmpty(savedDefinitionName))
                {
                    projectDefinition = gtStaticComponent<gtProjectManager>.Instance.GetProjectDefinition(savedDefinitionName);
                }

                if(!string.IsNullOrEmpty(savedRoleName))
                {
                    projectRole = gtStaticComponent<gtProjectManager>.Instance.GetProjectRole(savedRoleName);
                }

                if(!string.IsNullOrEmpty(savedPrefixName))
                {
                    projectPrefix = gtStaticComponent<gtProjectManager>.Instance.GetProjectPrefix(savedPrefixName);
                }
            }

            /// <summary>
            /// Writes the character count and then the characters. An empty string writes only the
            /// 0 count, which SerializeInString reads back as string.Empty.
            /// </summary>
            private void SerializeOutString(gtBuffer buffer, string str)
            {
                buffer.AppendValue(str.Length);
                if(!string.IsNullOrEmpty(str))
                {
                    buffer.AppendValue(str, str.Length);
                }
            }

            /// <summary>
            /// A zero length returns string.Empty without reading further, which matches how
            /// SerializeOutString writes an empty string.
            /// </summary>
            private void SerializeInString(gtBuffer buffer, out string str)
            {
                int length = buffer.ReadInt32();
                str = length == 0 ? string.Empty : buffer.ReadString(length);
            }
        }

        /// <summary>
        /// Static description of a project. From LoadProjectFiles, Name is the asset's file name;
        /// from the master path, it is the entry's "name". Name is the lookup key for
        /// GetProjectDefinition and the gtVariableTable status key, and substrings in it such as
        /// "help", "party_" and "event_" select special handling in EndProject, SetActionCallback,
        /// LoadedNewScene and GenerateProjectRewards.
        /// </summary>
        public class ProjectDefinition
        {
            private string name;
            private string projectName;
            private string type;
            private string platform;
            /// <summary>
            /// Prefix ids from the JSON "prefix" array. GetPrefixForProject picks one at random
            /// among those that exist and pass their requirements. An empty list means the project
            /// never has a prefix.
            /// </summary>
            private List<string> prefixNames;
            /// <summary>
            /// Role id from JSON "role". When empty, GetRoleForProject picks a random eligible role
            /// instead of looking one up.
            /// </summary>
            private string roleName;
            private string genre;
            private string musicFile;
            private bool isRandomlyAssigned;
            /// <summary>
            /// Built from the "scene_variables" object in its enumeration order. StartProject and
            /// EndProject read the first entry's Value as the minigame title, so they expect at
            /// least one entry.
            /// </summary>
            private List<ProjectVar> variables;
            private List<ProjectScene> projectScenes;

            public ProjectDefinition()
            {
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public string ProjectName
            {
                get{ return projectName; }
                set{ projectName = value; }
            }

            public string Type
            {
                get{ return type; }
                set{ type = value; }
            }

            public string Platform
            {
                get{ return platform; }
                set{ platform = value; }
            }

            public List<string> PrefixNames
            {
                get{ return prefixNames; }
                set{ prefixNames = value; }
            }

            public string RoleName
            {
                get{ return roleName; }
                set{ roleName = value; }
            }

            public string Genre
            {
                get{ return genre; }
                set{ genre = value; }
            }

            public string MusicFile
            {
                get{ return musicFile; }
                set{ musicFile = value; }
            }

            public bool IsRandomlyAssigned
            {
                get{ return isRandomlyAssigned; }
                set{ isRandomlyAssigned = value; }
            }

            public List<ProjectVar> Variables
            {
                get{ return variables; }
                set{ variables = value; }
            }

            public List<ProjectScene> ProjectScenes
            {
                get{ return projectScenes; }
                set{ projectScenes = value; }
            }
        }

        /// <summary>
        /// Timing, target and reward data for a project. Level and Reqs gate random selection
        /// through CheckReqs. TimeSeconds sets the duration, TargetPerformance caps progress, and
        /// ProjectRewards feed GenerateProjectRewards.
        /// </summary>
        public class ProjectRole
        {
            private string id;
            private string name;
            private int level;
            private int timeSeconds;
            private int targetPerformance;
            private List<ProjectReq> reqs;
            private List<ProjectReward> projectRewards;

            public ProjectRole()
            {
            }

            public string Id
            {
                get{ return id; }
                set{ id = value; }
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public int Level
            {
                get{ return level; }
                set{ level = value; }
            }

            public int TimeSeconds
            {
                get{ return timeSeconds; }
                set{ timeSeconds = value; }
            }

            public int TargetPerformance
            {
                get{ return targetPerformance; }
                set{ targetPerformance = value; }
            }

            public List<ProjectReq> Reqs
            {
                get{ return reqs; }
                set{ reqs = value; }
            }

            public List<ProjectReward> ProjectRewards
            {
                get{ return projectRewards; }
                set{ projectRewards = value; }
            }
        }

        /// <summary>
        /// Optional modifier for a project, gated by Level and Reqs like a role. Its reward scales
        /// multiply the base and bonus of role rewards with the same name.
        /// </summary>
        public class ProjectPrefix
        {
            private string id;
            private string name;
            private int level;
            private string platform;
            private List<ProjectReq> reqs;
            private List<ProjectRewardScale> projectRewardScales;

            public ProjectPrefix()
            {
            }

            public string Id
            {
                get{ return id; }
                set{ id = value; }
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public int Level
            {
                get{ return level; }
                set{ level = value; }
            }

            public string Platform
            {
                get{ return platform; }
                set{ platform = value; }
            }

            public List<ProjectReq> Reqs
            {
                get{ return reqs; }
                set{ reqs = value; }
            }

            public List<ProjectRewardScale> ProjectRewardScales
            {
                get{ return projectRewardScales; }
                set{ projectRewardScales = value; }
            }
        }

        /// <summary>
        /// One scene a project runs in. SceneName is matched against loaded scene names in
        /// GetProjectInstanceForScene, and the TaskCategory is started and ended in gtTaskManager
        /// by the hash of its CategoryId. EndProject looks only at the first scene's name when
        /// deciding about the HUD and scene reload.
        /// </summary>
        public class ProjectScene
        {
            private string sceneName;
            private ProjectTaskCategory taskCategory;
            private WorkingHelper workingHelper;

            public ProjectScene()
            {
            }

            public string SceneName
            {
                get{ return sceneName; }
                set{ sceneName = value; }
            }

            public ProjectTaskCategory TaskCategory
            {
                get{ return taskCategory; }
                set{ taskCategory = value; }
            }

            public WorkingHelper WorkingHelper
            {
                get{ return workingHelper; }
                set{ workingHelper = value; }
            }
        }

        /// <summary>
        /// Task group a scene spawns. CategoryId has the form "&lt;scene&gt;_&lt;id&gt;" and is
        /// hashed with gtHelpers.Hash whenever it is passed to gtTaskManager.
        /// </summary>
        public class ProjectTaskCategory
        {
            private string categoryId;
            private TaskDisplayType displayType;
            /// <summary>
            /// From "display_total". It is used as the task limit only when DisplayType is Random.
            /// </summary>
            private int displayAmt;

            public ProjectTaskCategory()
            {
            }

            public string CategoryId
            {
                get{ return categoryId; }
                set{ categoryId = value; }
            }

            public TaskDisplayType DisplayType
            {
                get{ return displayType; }
                set{ displayType = value; }
            }

            public int DisplayAmt
            {
                get{ return displayAmt; }
                set{ displayAmt = value; }
            }

            public override string ToString ()
            {
                return string.Format ("[ProjectTaskCategory: CategoryId={0}, DisplayType={1}, DisplayAmt={2}]", CategoryId, DisplayType, DisplayAmt);
            }
        }

        /// <summary>
        /// Holder for the marker and name strings parsed from a scene's "working_helper" object.
        /// The manager only stores it on the ProjectScene.
        /// </summary>
        public class WorkingHelper
        {
            private string npcAnchorNode;
            private string taskAnchorNode;
            private string addNpcAnchorNode;
            private string sceneName;
            private string taskName;

            public WorkingHelper()
            {
            }

            public string NpcAnchorNode
            {
                get{ return npcAnchorNode; }
                set{ npcAnchorNode = value; }
            }

            public string TaskAnchorNode
            {
                get{ return taskAnchorNode; }
                set{ taskAnchorNode = value; }
            }

            public string AddNpcAnchorNode
            {
                get{ return addNpcAnchorNode; }
                set{ addNpcAnchorNode = value; }
            }

            public string SceneName
            {
                get{ return sceneName; }
                set{ sceneName = value; }
            }

            public string TaskName
            {
                get{ return taskName; }
                set{ taskName = value; }
            }
        }

        /// <summary>
        /// Requirement that a gtVariableTable value named Name fall within ranges. Ranges is
        /// flattened into pairs [min0, max0, min1, max1, ...], and CheckReqs reads it two at a
        /// time.
        /// </summary>
        public class ProjectReq
        {
            private string name;
            private List<int> ranges;

            public ProjectReq()
            {
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public List<int> Ranges
            {
                get{ return ranges; }
                set{ ranges = value; }
            }
        }

        /// <summary>
        /// One entry of a definition's "scene_variables" object, kept as raw name and string value.
        /// </summary>
        public class ProjectVar
        {
            private string name;
            private string value;

            public ProjectVar()
            {
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public string Value
            {
                get{ return value; }
                set{ this.value = value; }
            }
        }

        /// <summary>
        /// Role reward entry. GenerateProjectRewards computes base + bonus × min(progress fraction,
        /// 1), adds CompleteValue once the fraction reaches 1, and applies a matching prefix scale
        /// only to base and bonus.
        /// </summary>
        public class ProjectReward
        {
            private string name;
            private double basevalue;
            private double bonusvalue;
            private double completevalue;

            public ProjectReward()
            {
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public double BaseValue
            {
                get{ return basevalue; }
                set{ basevalue = value; }
            }

            public double BonusValue
            {
                get{ return bonusvalue; }
                set{ bonusvalue = value; }
            }

            public double CompleteValue
            {
                get{ return completevalue; }
                set{ completevalue = value; }
            }
        }

        /// <summary>
        /// Multiplier applied by name to a role reward's base and bonus values. Scale is read from
        /// the JSON key "amount".
        /// </summary>
        public class ProjectRewardScale
        {
            private string name;
            private double scale;

            public ProjectRewardScale()
            {
            }

            public string Name
            {
                get{ return name; }
                set{ name = value; }
            }

            public double Scale
            {
                get{ return scale; }
                set{ scale = value; }
            }
        }

        #endregion
        #region Public Variables

		[HideInInspector]
		public UnityEngine.Object DefinitionsFolder;
		/// <summary>
		/// Resources-relative path that LoadProjectFiles loads every text asset from. When empty,
		/// nothing is loaded and an error is logged.
		/// </summary>
		[HideInInspector]
		public string DefinitionsDirectory;

		/// <summary>
		/// JSON array of role objects read by LoadProjectRoles. If it is not assigned, an error is
		/// logged and no roles load.
		/// </summary>
		[HideInInspector]
		public TextAsset ProjectRolesFile;
		/// <summary>
		/// JSON array of prefix objects read by LoadProjectPrefixes. If it is not assigned, loading
		/// is skipped with no log.
		/// </summary>
		[HideInInspector]
		public TextAsset ProjectPrefixesFile;

        /// <summary>
        /// When set, GetProjectInstanceForScene returns only the instance whose definition Name
        /// equals it, which picks one project when several share a scene. The lookup resets it to
        /// empty whether or not a match is found.
        /// </summary>
        public string tempProjectDefinitionNameForSceneLoad = string.Empty;

        #endregion

        #region Work Vars

        /// <summary>
        /// Created empty in OnAwake and appended to by the load methods. Loading twice adds
        /// duplicates, and the Get lookups then return the first match.
        /// </summary>
        private List<ProjectDefinition> projectDefinitions;
        private List<ProjectRole> projectRoles;
        private List<ProjectPrefix> projectPrefixes;

        /// <summary>
        /// Null until LoadSaveData runs. OnUpdate does nothing while it is null, and the
        /// ProjectInstances property reads through it.
        /// </summary>
        private ProjectSaveData saveData;

        /// <summary>
        /// Loads every text asset under DefinitionsDirectory as one definition named after the
        /// asset. A file that fails to parse, is not a JSON object or yields no definition is
        /// logged and skipped, and the remaining files still load. The parameter shadows the field,
        /// so results go into whichever list the caller passes.
        /// </summary>
        protected void LoadProjectFiles(List<ProjectDefinition> projectDefinitions)
        {
            if( string.IsNullOrEmpty(DefinitionsDirectory) )
            {
                gtLogger.LogError("managers", "Project Manager has no Definitions Folder assigned or it is not located in the Resources folder.");
                return;
            }

            TextAsset[] definitionFiles;

            var err = gtFileManager.LoadAllTextFilesFromResource(DefinitionsDirectory, out definitionFiles);
            if (err != BlErrorCode.kSuccess)
            {
                gtLogger.LogError("managers", "Project Manager was unable to load the project definition files located in: {0}", DefinitionsDirectory);
                return;
            }

            for (var i = 0; i < definitionFiles.Length; i++)
            {
                var filename = definitionFiles[i].name;

                var parsedJson = Json.Deserialize(definitionFiles[i].text);
                if (parsedJson == null)
                {
                    gtLogger.LogError("managers", "Project Manager failed to parse JSON in file: {0}", filename);
                    continue;
                }

                // MiniJSON returns Dictionary<string, object> for a top-level object, so this
                // exact-type check rejects files whose top level is an array or a scalar.
                if (parsedJson.GetType() != typeof(Dictionary<string, object>))
                {
                    gtLogger.LogError("managers", "Project Manager expects project definition JSON files to start with a dictonary: {0}", filename);
                    continue;
                }

                ProjectDefinition projectDefinition = ParseProjectFile<ProjectDefinition>(filename, (Dictionary<string, object>)parsedJson);
                if (projectDefinition != null)
                {
                    projectDefinitions.Add(projectDefinition);
                }
                else
                {
                    gtLogger.LogError("managers", err, "Project Manager incountered an error trying to load project definition JSON file: {0}", filename);
                }
            }
        }

        /// <summary>
        /// Each entry of the master "project_definition" array is turned back into text and
        /// re-parsed with MiniJSON, so ParseProjectFile always receives the Dictionary form. The
        /// entry's "name" becomes Name, and ParseProjectFile also reads "name" as ProjectName, so
        /// both match on this path. Unlike LoadProjectFiles, there is no parse or type check before
        /// the cast.
        /// </summary>
        protected void LoadProjectDefinitionsByMaster(List<ProjectDefinition> projectDefinitions, SimpleJSON.JSONClass jsonClass)
        {
            foreach (SimpleJSON.JSONNode projectData in jsonClass["project_definition"].AsArray)
            {
                var filename = (string)projectData["name"];

                var parsedJson = Json.Deserialize(projectData.ToString());

                ProjectDefinition projectDefinition = ParseProjectFile<ProjectDefinition>(filename, (Dictionary<string, object>)parsedJson);
                if (projectDefinition != null)
                {
                    projectDefinitions.Add(projectDefinition);
                }
            }
        }

        /// <summary>
        /// Serializes the master "project_prefix" node to text so GetJsonList can parse it with
        /// MiniJSON. The node must be a JSON array, and the label is used only in log messages.
        /// </summary>
        protected void LoadProjectPrefixByMaster(List<ProjectPrefix> projectPrefixes, SimpleJSON.JSONClass jsonClass)
        {
            List<object> jsonPrefixesList = GetJsonList(jsonClass["project_prefix"].ToString(), "ProjectPrefixMaster");
            if (jsonPrefixesList == null)
            {
                return;
            }

            for (var i = 0; i < jsonPrefixesList.Count; i++)
            {
                var prefixObj = (Dictionary<string, object>)jsonPrefixesList[i];
                projectPrefixes.Add(ParseProjectPrefix<ProjectPrefix>(prefixObj));
            }
        }

        /// <summary>
        /// Same as the prefix path but for the master "project_role" node. The label string appears
        /// only in log messages.
        /// </summary>
        protected void LoadProjectRolesByMaster(List<ProjectRole> projectRoles, SimpleJSON.JSONClass jsonClass)
        {
            List<object> jsonRolesList = GetJsonList(jsonClass["project_role"].ToString(), "ProjectRollMaster");
            if (jsonRolesList == null)
            {
                return;
            }

            for (var i = 0; i < jsonRolesList.Count; i++)
            {
                var roleObj = (Dictionary<string, object>)jsonRolesList[i];
                projectRoles.Add(ParseProjectRole<ProjectRole>(roleObj));
            }
        }

        /// <summary>
        /// Parses ProjectRolesFile as an array and appends one role per element. Each element is
        /// cast to a JSON object.
        /// </summary>
        protected void LoadProjectRoles(List<ProjectRole> projectRoles)
        {
            if( ProjectRolesFile == null )
            {
                gtLogger.LogError("managers", "Project Manager has no Project Roles File assigned.");
                return;
            }

            List<object> jsonRolesList = GetJsonList(ProjectRolesFile.text, ProjectRolesFile.name);
            if (jsonRolesList == null)
            {
                return;
            }

            for (var i = 0; i < jsonRolesList.Count; i++)
            {
                var roleObj = (Dictionary<string, object>)jsonRolesList[i];
                projectRoles.Add(ParseProjectRole<ProjectRole>(roleObj));
            }
        }

        /// <summary>
        /// Same as LoadProjectRoles, but a missing file returns silently instead of logging.
        /// </summary>
        protected void LoadProjectPrefixes(List<ProjectPrefix> projectPrefixes)
        {
            if( this.ProjectPrefixesFile == null )
            {
                return;
            }

            List<object> jsonPrefixesList = GetJsonList(ProjectPrefixesFile.text, ProjectPrefixesFile.name);
            if (jsonPrefixesList == null)
            {
                return;
            }

            for (var i = 0; i < jsonPrefixesList.Count; i++)
            {
                var prefixObj = (Dictionary<string, object>)jsonPrefixesList[i];
                projectPrefixes.Add(ParseProjectPrefix<ProjectPrefix>(prefixObj));
            }
        }

        /// <summary>
        /// Maps one JSON object onto a new definition. Missing strings become null, except platform
        /// ("unknown") and project_type ("none"). randomly_assigned defaults to false, and missing
        /// project_scenes gives an empty list. PrefixNames and Variables are always non-null, even
        /// when their keys are absent.
        /// </summary>
        protected virtual ProjectDefinition ParseProjectFile<T>(string filename, Dictionary<string, object> json) where T : ProjectDefinition, new()
        {
            var projectDefinition = new T();

            projectDefinition.Name = filename;
            projectDefinition.ProjectName = gtConvert.ConvertJsonValue(json, "name", (string) null);
            projectDefinition.RoleName = gtConvert.ConvertJsonValue(json, "role", (string) null);
            projectDefinition.IsRandomlyAssigned = gtConvert.ConvertJsonValue(json, "randomly_assigned", false);
            projectDefinition.Genre = gtConvert.ConvertJsonValue(json, "genre", (string) null);
            projectDefinition.MusicFile = gtConvert.ConvertJsonValue(json, "music", (string) null);
            projectDefinition.Platform = gtConvert.ConvertJsonValue(json, "platform", "unknown");
            projectDefinition.Type = gtConvert.ConvertJsonValue(json, "project_type", "none");

            projectDefinition.PrefixNames = new List<string>();
            projectDefinition.Variables = new List<ProjectVar>();

            if(json.ContainsKey("prefix"))
            {
                // Direct casts: "prefix" must be a JSON array of strings, and every
                // "scene_variables" value must be a string. Any other shape throws
                // InvalidCastException.
                var prefixList = (List<object>) json ["prefix"];
                for(int i = 0; i < prefixList.Count; i++)
                {
                    projectDefinition.PrefixNames.Add((string)prefixList[i]);
                }
            }

            if (json.ContainsKey("scene_variables"))
            {
                Dictionary<string, object> variables = (Dictionary<string, object>)json["scene_variables"];
                foreach (KeyValuePair<string, object> entry in variables)
                {
                    ProjectVar variable = new ProjectVar();
                    variable.Name = entry.Key;
                    variable.Value = (string)entry.Value;
                    projectDefinition.Variables.Add(variable);
                }
            }

            projectDefinition.ProjectScenes = ParseProjectScenes(gtConvert.ConvertJsonValue(json ,"project_scenes", new List<object>()));

            return projectDefinition;
        }

        /// <summary>
        /// Builds one scene. A missing "scene" only logs a warning and leaves SceneName null. C#
        /// treats null as empty in concatenation, so a task group id "t1" then gives CategoryId
        /// "_t1". TaskCategory and WorkingHelper stay null when their keys are absent.
        /// </summary>
        protected virtual ProjectScene ParseProjectScene<T>(Dictionary<string, object> projectSceneJson) where T : ProjectScene, new()
        {
            var projectScene = new T();

            string scene = gtConvert.ConvertJsonValue(projectSceneJson, "scene", (string) null);
            if (string.IsNullOrEmpty(scene))
            {
                gtLogger.LogWarning("exporters", "Project Scene does not have a \"scene\" name set");
            }

            projectScene.SceneName = scene;

            if( projectSceneJson.ContainsKey("task_group") )
            {
                var taskGroup = (Dictionary<string, object>)projectSceneJson ["task_group"];
                projectScene.TaskCategory = ParseTaskCategory<ProjectTaskCategory>(taskGroup, scene);
            }

            if( projectSceneJson.ContainsKey("working_helper") )
            {
                var workingHelperJson = (Dictionary<string, object>)projectSceneJson ["working_helper"];
                projectScene.WorkingHelper = ParseWorkingHelper<WorkingHelper>(workingHelperJson);
            }

            return projectScene;
        }

        /// <summary>
        /// Builds the category id by prefixing the scene name, for example scene "office" and id
        /// "t1" give "office_t1". A missing or unrecognised display_type, including null, reaches
        /// the default branch, which logs an error and falls back to Random.
        /// </summary>
        protected virtual ProjectTaskCategory ParseTaskCategory<T>(Dictionary<string, object> taskGroup, string scene) where T : ProjectTaskCategory, new()
        {
            var taskCategory = new T();

            taskCategory.CategoryId = scene + "_" + gtConvert.ConvertJsonValue<string>(taskGroup, "id", null);
            taskCategory.DisplayAmt = gtConvert.ConvertJsonValue(taskGroup, "display_total", 0);
            var displayType = gtConvert.ConvertJsonValue<string>(taskGroup, "display_type", null);
            switch(displayType)
            {
                case "all":
                {
                    taskCategory.DisplayType = TaskDisplayType.All;
                    break;
                }
                case "random":
                {
                    taskCategory.DisplayType = TaskDisplayType.Random;
                    break;
                }
                default:
                {
                    gtLogger.LogError("managers", "Unknown display_type: \"{0}\" needs to be either \"all\" or \"random\"", displayType);
                    taskCategory.DisplayType = TaskDisplayType.Random;
                    break;
                }
            }

            return taskCategory;
        }

        /// <summary>
        /// Copies the five marker and name strings. Each missing key becomes null.
        /// </summary>
        protected virtual WorkingHelper ParseWorkingHelper<T>(Dictionary<string, object> workingHelperJson) where T : WorkingHelper, new()
        {
            var workingHelper = new T();

            workingHelper.NpcAnchorNode = gtConvert.ConvertJsonValue(workingHelperJson, "npc_marker", (string) null);
            workingHelper.TaskAnchorNode = gtConvert.ConvertJsonValue(workingHelperJson, "task_marker", (string) null);
            workingHelper.AddNpcAnchorNode = gtConvert.ConvertJsonValue(workingHelperJson, "add_npc_marker", (string) null);
            workingHelper.TaskName = gtConvert.ConvertJsonValue(workingHelperJson, "task_name", (string) null);
            workingHelper.SceneName = gtConvert.ConvertJsonValue(workingHelperJson, "scene_name", (string) null);

            return workingHelper;
        }

        /// <summary>
        /// Numeric fields default to 0 when missing. Missing "var_reqs" or "rewards" produce empty
        /// lists, so later loops over them simply do nothing.
        /// </summary>
        protected virtual ProjectRole ParseProjectRole<T>(Dictionary<string, object> rolesJson) where T : ProjectRole, new()
        {
            var projectRole = new T();

            projectRole.Id = gtConvert.ConvertJsonValue(rolesJson, "id", (string) null);
            projectRole.Name = gtConvert.ConvertJsonValue(rolesJson, "name", (string) null);
            projectRole.Level = gtConvert.ConvertJsonValue(rolesJson, "level", 0);
            projectRole.TimeSeconds = gtConvert.ConvertJsonValue(rolesJson, "time", 0);
            projectRole.TargetPerformance = gtConvert.ConvertJsonValue(rolesJson, "target", 0);

            projectRole.Reqs = ParseProjectReqs(gtConvert.ConvertJsonValue(rolesJson ,"var_reqs", new List<object>()));
            projectRole.ProjectRewards = ParseProjectRewards (gtConvert.ConvertJsonValue (rolesJson, "rewards", new List<object> ()));


            return projectRole;
        }

        /// <summary>
        /// Unlike ParseProjectFile, a missing platform stays null here. Missing "var_reqs" or
        /// "reward_scales" give empty lists.
        /// </summary>
        protected virtual ProjectPrefix ParseProjectPrefix<T>(Dictionary<string, object> prefixJson) where T : ProjectPrefix, new()
        {
            var projectPrefix = new T();

            projectPrefix.Id = gtConvert.ConvertJsonValue(prefixJson, "id", (string) null);
            projectPrefix.Name = gtConvert.ConvertJsonValue(prefixJson, "name", (string) null);
            projectPrefix.Level = gtConvert.ConvertJsonValue(prefixJson, "level", 0);
            projectPrefix.Platform = gtConvert.ConvertJsonValue(prefixJson, "platform", (string) null);
            projectPrefix.Reqs = ParseProjectReqs(gtConvert.ConvertJsonValue(prefixJson ,"var_reqs", new List<object>()));
            projectPrefix.ProjectRewardScales = ParseProjectRewardScales (gtConvert.ConvertJsonValue (prefixJson, "reward_scales", new List<object> ()));

            return projectPrefix;
        }

        /// <summary>
        /// Each range object adds two ints. A missing min becomes int.MinValue and a missing max
        /// becomes int.MaxValue, so {"min": 3} yields [3, 2147483647], meaning "at least 3".
        /// </summary>
        protected virtual ProjectReq ParseProjectReq<T>(Dictionary<string, object> projectReqJson) where T : ProjectReq, new()
        {
            var projectReq = new T();

            projectReq.Name = gtConvert.ConvertJsonValue(projectReqJson, "name", (string) null);

            projectReq.Ranges = new List<int>();
            var ranges = gtConvert.ConvertJsonValue(projectReqJson, "ranges", new List<object>());
            for(int i = 0; i < ranges.Count; i++)
            {
                var rangeJson = (Dictionary<string, object>)ranges [i];
                projectReq.Ranges.Add (gtConvert.ConvertJsonValue(rangeJson, "min", int.MinValue));
                projectReq.Ranges.Add (gtConvert.ConvertJsonValue(rangeJson, "max", int.MaxValue));
            }

            return projectReq;
        }

        /// <summary>
        /// Reads the reward name. The three numeric values feed the reward formula in
        /// GenerateProjectRewards.
        /// </summary>
        protected virtual ProjectReward ParseProjectReward<T>(Dictionary<string, object> projectRewardJson) where T : ProjectReward, new()
        {
            var projectReward = new T();

            projectReward.Name = gtConvert.ConvertJsonValue (projectRewardJson, "name", (string)null);
            // Missing reward values fall back to zero.
            projectReward.BaseValue = gtConvert.ConvertJsonValue (projectRewardJson, "base_value", 0);
            projectReward.BonusValue = gtConvert.ConvertJsonValue (projectRewardJson, "bonus_value", 0);
            projectReward.CompleteValue = gtConvert.ConvertJsonValue (projectRewardJson, "complete_value", 0);

            return projectReward;
        }

        /// <summary>
        /// A missing "amount" gives scale 0. A reward matched by name then has its base and bonus
        /// multiplied to zero, leaving only its CompleteValue.
        /// </summary>
        protected virtual ProjectRewardScale ParseProjectRewardScale<T>(Dictionary<string, object> projectRewardScaleJson) where T : ProjectRewardScale, new()
        {
            var projectRewardScale = new T();

            projectRewardScale.Name = gtConvert.ConvertJsonValue (projectRewardScaleJson, "name", (string)null);
            projectRewardScale.Scale = gtConvert.ConvertJsonValue (projectRewardScaleJson, "amount", 0d);

            return projectRewardScale;
        }

        /// <summary>
        /// Casts every element to a JSON object. An element of any other shape throws
        /// InvalidCastException and stops the whole parse.
        /// </summary>
        private List<ProjectScene> ParseProjectScenes(List<object> projectScenesJson)
        {
            var projectScenes = new List<ProjectScene>();

            for (int i = 0; i < projectScenesJson.Count; i++)
            {
                var projectSceneJson = (Dictionary<string, object>)projectScenesJson[i];
                projectScenes.Add(ParseProjectScene<ProjectScene>(projectSceneJson));
            }

            return projectScenes;
        }

        /// <summary>
        /// Same element handling as ParseProjectScenes, producing requirements.
        /// </summary>
        private List<ProjectReq> ParseProjectReqs(List<object> reqsJson)
        {
            var reqs = new List<ProjectReq>();

            for (int i = 0; i < reqsJson.Count; i++)
            {
                var reqJson = (Dictionary<string, object>)reqsJson[i];
                reqs.Add(ParseProjectReq<ProjectReq>(reqJson));
            }

            return reqs;
        }

        /// <summary>
        /// Same element handling as ParseProjectScenes, producing role rewards.
        /// </summary>
        private List<ProjectReward> ParseProjectRewards(List<object> rewardsJson)
        {
            var rewards = new List<ProjectReward>();

            for (int i = 0; i < rewardsJson.Count; i++)
            {
                var rewardJson = (Dictionary<string, object>)rewardsJson[i];
                rewards.Add(ParseProjectReward<ProjectReward>(rewardJson));
            }

            return rewards;
        }

        /// <summary>
        /// Same element handling as ParseProjectScenes, producing prefix reward scales.
        /// </summary>
        private List<ProjectRewardScale> ParseProjectRewardScales(List<object> scalesJson)
        {
            var rewards = new List<ProjectRewardScale>();

            for (int i = 0; i < scalesJson.Count; i++)
            {
                var rewardJson = (Dictionary<string, object>)scalesJson[i];
                rewards.Add(ParseProjectRewardScale<ProjectRewardScale>(rewardJson));
            }

            return rewards;
        }

        /// <summary>
        /// Returns the parsed top-level array. On a parse failure or a non-array top level it logs
        /// and returns null, and every caller returns early on null. fileName is used only in log
        /// text.
        /// </summary>
        private List<object> GetJsonList(string jsonStr, string fileName)
		{
			var parsedJson = Json.Deserialize(jsonStr);
			if (parsedJson == null)
			{
				gtLogger.LogError("managers", "Project Manager failed to parse JSON in file: {0}", fileName);
				return null;
			}

			if (parsedJson.GetType() != typeof(List<object>))
			{
				gtLogger.LogError("managers", "Project Manager expected JSON file to start with a list, file: {0}", fileName);
				return null;
			}

			return (List<object>)parsedJson;
		}

        /// <summary>
        /// Exposes the live definitions list itself, not a copy.
        /// </summary>
        public List<ProjectDefinition> ProjectDefinitions
        {
            get { return projectDefinitions; }
        }

        /// <summary>
        /// Reads through saveData, so it needs LoadSaveData to have run. Changes to the returned
        /// list are changes to the saved data.
        /// </summary>
        public List<ProjectInstance> ProjectInstances
        {
            get { return saveData.ProjectInstances; }
        }

        private static Dictionary<string, int> aqr;

        /// <summary>
        /// Creates the three content lists that the load methods append to. Loading has to come
        /// after this.
        /// </summary>
        protected override void OnAwake()
        {
            projectRoles = new List<ProjectRole>();
            projectPrefixes = new List<ProjectPrefix>();
            projectDefinitions = new List<ProjectDefinition>();
        }

        /// <summary>
        /// Instance shown in the minigame HUD and advanced by ProgressActiveProject. StartProject
        /// and LoadedNewScene set it, and EndProject clears it.
        /// </summary>
        private ProjectInstance currentActiveProject;

        public ProjectInstance CurrentActiveProject
        {
            get { return currentActiveProject; }
        }

        /// <summary>
        /// Each frame, computes every instance's end time, feeds remaining seconds and progress to
        /// the HUD for the active one, and ends any instance whose time is up. EndProject removes
        /// the instance from this same list, so the next instance shifts into index i and is
        /// checked on the following frame.
        /// </summary>
        protected override void OnUpdate()
        {
            if(saveData == null)
            {
                return;
            }

            for(int i = 0; i < ProjectInstances.Count; i++)
            {
                ProjectInstance projectInstance = ProjectInstances[i];

                if (projectInstance.ProjectRole == null)
                {
                    Debug.LogWarning("role is null");
                }
                // End time is start plus role duration, for example start 1000 and TimeSeconds 300
                // give 1300. The HUD then receives 1300 minus the current time.
                uint timeEnd = projectInstance.StartTime + (uint)projectInstance.ProjectRole.TimeSeconds;

                if(projectInstance == currentActiveProject)
                {
                    HudController.GetInstance().MiniGameHudController.UpdateRemainTime(timeEnd - gtHelpers.SecondsSince1970());
                    HudController.GetInstance().MiniGameHudController.UpdateProgress((float)projectInstance.Progress / (float)projectInstance.ProjectRole.TargetPerformance);
                }

                if(gtHelpers.SecondsSince1970() >= timeEnd)
                {
                    EndProject(projectInstance);
                }
            }
        }

        /// <summary>
        /// Runs the three master loaders on a new thread, in the order definitions, prefixes,
        /// roles, then calls onComplete on that same worker thread. If a loader throws, onComplete
        /// is not called.
        /// </summary>
        public void ImportProjectDataByMaster(SimpleJSON.JSONClass jsonClass, System.Action onComplete)
        {
            Thread thread = new Thread(delegate ()
            {
                LoadProjectDefinitionsByMaster(projectDefinitions, jsonClass);
                LoadProjectPrefixByMaster(projectPrefixes, jsonClass);
                LoadProjectRolesByMaster(projectRoles, jsonClass);
            
                onComplete();
            });

            thread.Start();
        }

        /// <summary>
        /// Begins a project by definition name. It plays music, starts each scene's task category,
        /// creates and stores the instance, marks the status variable InProgress and opens the
        /// minigame HUD. It then calls the ProjectStarted hook, makes the instance active and
        /// refreshes tasks. The hook runs before currentActiveProject changes, so it still sees the
        /// previous active project.
        /// </summary>
        public void StartProject (string name, int partner_id = 0)
		{
			ProjectDefinition projectDefinition = GetProjectDefinition(name);
			if (projectDefinition == null)
			{
				gtLogger.LogError("managers", "Could not find project definition for name: {0}", name);
				return;
			}

            // Populate the world with instances of task categories associated with this project...
            if (!string.IsNullOrEmpty(projectDefinition.MusicFile))
            {
                AudioManager.Instance.Play(gtHelpers.Hash(projectDefinition.MusicFile));
            }

            for (int i = 0; i < projectDefinition.ProjectScenes.Count; i++)
            {
                ProjectTaskCategory category = projectDefinition.ProjectScenes[i].TaskCategory;
                // Random categories are limited to DisplayAmt tasks, for example 3. Every other
                // display type passes int.MaxValue, so all of its tasks are shown.
                int amount = category.DisplayType == TaskDisplayType.Random ? category.DisplayAmt : int.MaxValue;
                gtTaskManager.Instance.StartCategory(TaskTypes.Project, gtHelpers.Hash(category.CategoryId), amount);
            }
            
            ProjectInstance projectInstance = CreateProjectInstance<ProjectInstance>(projectDefinition);
            ProjectInstances.Add(projectInstance);

            SetProjectVariable(projectDefinition.Name, ProjectVariable.InProgress);
            HudController.GetInstance().ShowMiniGameHud();
            // The HUD title is the first scene variable's value, and the HUD mode is the
            // definition Type.
            HudController.GetInstance().MiniGameHudController.InitializeMiniGame(projectDefinition.Variables[0].Value, projectDefinition.Type);

            ProjectStarted(projectInstance, partner_id);

            currentActiveProject = projectInstance;

            gtTaskManager.Instance.RefreshTasks();

            KwGameManager.Instance.reservedShowMiniGameStartEffect = true;
        }

        /// <summary>
        /// Rebuilds a running project from server values without HUD or start callbacks. The
        /// instance takes its start time from ts, and partnerList is not used.
        /// </summary>
        public void RestartProject(string name, uint ts, int progress ,List<KwProjectPartner> partnerList)
        {
            ProjectDefinition projectDefinition = GetProjectDefinition(name);
            if (projectDefinition == null)
            {
                gtLogger.LogError("managers", "Could not find project definition for name: {0}", name);
                return;
            }

            // Populate the world with instances of task categories associated with this project...
            if (!string.IsNullOrEmpty(projectDefinition.MusicFile))
            {
                AudioManager.Instance.Play(gtHelpers.Hash(projectDefinition.MusicFile));
            }

            for (int i = 0; i < projectDefinition.ProjectScenes.Count; i++)
            {
                ProjectTaskCategory category = projectDefinition.ProjectScenes[i].TaskCategory;
                int amount = category.DisplayType == TaskDisplayType.Random ? category.DisplayAmt : int.MaxValue;
                gtTaskManager.Instance.StartCategory(TaskTypes.Project, gtHelpers.Hash(category.CategoryId), amount);
            }

            ProjectInstance projectInstance = CreateProjectInstance<ProjectInstance>(projectDefinition);
            // CreateProjectInstance stamps the current time, so this overwrite makes the remaining
            // time follow the server's start timestamp.
            projectInstance.StartTime = ts;
            ProjectInstances.Add(projectInstance);
            SetProjectVariable(projectDefinition.Name, ProjectVariable.InProgress);
            // Progress is set after the status variable and without clamping. currentActiveProject
            // is left unchanged, so LoadedNewScene is what makes a restarted instance active.
            projectInstance.Progress = progress;
        }

        /////////////////////////////////////////////////////
        /// Project End
        /////////////////////////////////////////////////////
        public void EndProject(ProjectInstance projectInstance)
		{
			// Stops each scene's task category using the same hashed CategoryId that StartProject
			// used to start it.
			foreach (ProjectScene projectScene in projectInstance.ProjectDefinition.ProjectScenes)
			{
				gtTaskManager.Instance.EndCategory(gtHelpers.Hash(projectScene.TaskCategory.CategoryId));
			}
    		// Read before the loop below zeroes the friend slots, so the party branch of the popup
    		// callback still receives the invited friend id.
    		int invitedFriendId = gtVariableTable.GetValue(projectInstance.ProjectDefinition.Name + "_eventfriend_0");
    		
    		// Clears the four per-project npc and friend slots, named "<Name>_eventnpc_<i>" and
    		// "<Name>_eventfriend_<i>" for i from 0 to 3, then clears the shared "help" variable.
    		for(int i=0;i<4;i++) {
                gtVariableTable.SetValue(projectInstance.ProjectDefinition.Name + "_eventnpc_" + i , 0);
                gtVariableTable.SetValue(projectInstance.ProjectDefinition.Name + "_eventfriend_" + i , 0);
    		}
            gtVariableTable.SetValue("help", 0);
            // The instance stops being active and leaves the saved list before its status becomes
            // Completed. The rest of the method still uses the removed instance's fields.
            currentActiveProject = null;
			ProjectInstances.Remove(projectInstance);
			SetProjectVariable(projectInstance.ProjectDefinition.Name, ProjectVariable.Completed);
            
            if (projectInstance.ProjectDefinition.ProjectScenes [0].SceneName == Application.loadedLevelName)
            {
                // The HUD is hidden only when the player is in the project's first scene. The flag
                // passed is whether progress exactly equals the target.
                StartCoroutine (HudController.GetInstance ().HideMiniGameHud (projectInstance.Progress == projectInstance.ProjectRole.TargetPerformance));
            }

            // Recomputed from start time and role duration for the clear screen, independent of
            // the current time.
            uint timeEnd = projectInstance.StartTime + (uint)projectInstance.ProjectRole.TimeSeconds;

            var minigameTitle = projectInstance.ProjectDefinition.Variables[0].Value;
            var progress = projectInstance.Progress;
            var target = projectInstance.ProjectRole.TargetPerformance;
            // Returns null when the role has no rewards. That null is passed as is to the HUD and
            // to ProjectEnded.
            List<Dictionary<object, object>> rewards = GenerateProjectRewards (projectInstance); 
            string qid = gtSingleton<QuestDataManager>.Instance.GetQuestIDByProject (projectInstance);

            List<ActiveQuest> activeQuests = gtSingleton<QuestDataManager>.Instance.GetActiveQuests ();

            // Only active quests whose linked quest id equals the id found for this project get
            // their fan gain recomputed.
            foreach(ActiveQuest activeQuest in activeQuests)
            {
                if (activeQuest.linkedQuest.id == qid)
                {
                    QuestOutcome successOutcome = activeQuest.linkedQuest.successOutcome;
                    // The fan gain mirrors the reward formula: base + round(bonus × progress/target)
                    // + complete value when progress reaches target. Example: base 10, bonus 20,
                    // progress 3, target 4 gives 10 + 15 = 25. Unlike the reward, progress/target is
                    // not capped at 1 here.
                    successOutcome.feedUpdate.total_FanUp = (successOutcome.feedUpdate.base_value + Mathf.RoundToInt (successOutcome.feedUpdate.bonus_value * ((float)progress / (float)target)) + (progress >= target? successOutcome.feedUpdate.complete_value : 0));
                }
            }

            HudController.GetInstance().SetMinigameClearData(minigameTitle, timeEnd, progress, target, rewards, projectInstance.ProjectDefinition.Type);

            // Contains is a substring test, so any Name with "date_", "party_" or "help_" anywhere
            // shows the clear popup behind a loading overlay. The callback runs after the popup
            // closes, while the variable set below is written at once.
            if(projectInstance.ProjectDefinition.Name.Contains("date_") || projectInstance.ProjectDefinition.Name.Contains("party_") || projectInstance.ProjectDefinition.Name.Contains("help_"))
            {
                HudController.GetInstance().LoadingObj.SetActive(true);
                HudController.GetInstance().ShowMinigameClearPopup(delegate(){
                    HudController.GetInstance().LoadingObj.SetActive(false);
                    if(projectInstance.ProjectDefinition.Name.Contains("help_"))
                    {
                        HudController.GetInstance().HideLocationHud();
                    }
                    if(projectInstance.ProjectDefinition.Name.Contains("party_"))
                    {
                        MyRoomHudController.GetInstance().gameObject.SetActive(true);
                        HudController.GetInstance().HideLocationHud();
                        HudController.GetInstance().HideBottomHud();
                        MyRoomHudController.GetInstance().ShowMoveButton(invitedFriendId);
                    }
                    // When the player is no longer in the project's first scene, the currently
                    // loaded level is reloaded through a scene transition.
                    if (projectInstance.ProjectDefinition.ProjectScenes [0].SceneName != Application.loadedLevelName)
                    {
                        gtGameManager.StartSceneTransition (Application.loadedLevelName, null, true);
                    }
                });

                // Sets "<current location scene>_<definition Type>" to 1.
                gtVariableTable.SetValue(gtGameManager.currentLocation.SceneName + "_"+ projectInstance.ProjectDefinition.Type, 1);
            }

            // The action callback and the ProjectEnded hook run last, after all state above has
            // been reset.
            SetActionCallback(projectInstance);
            ProjectEnded(projectInstance, rewards);
		}

		/// <summary>
		/// Queues a project-end check carrying "project_name", plus "scene_name" for "event_"
		/// projects when the current location is known. For example "event_improve_1" in scene
		/// "town" gives {"project_name":"event_improve_1","scene_name":"town"}. While the improve
		/// event is open and the name contains "improve", the same data is also stored as JSON in
		/// PlayerPrefs under "wait_event_pf_return" and saved immediately.
		/// </summary>
		public void SetActionCallback(ProjectInstance projectInstance)
		{
			if (projectInstance == null)
			{
				return;
			}

			Dictionary<string, object> callbackData = new Dictionary<string, object>();
			callbackData.Add("project_name", projectInstance.ProjectDefinition.Name);

			if (projectInstance.ProjectDefinition.Name.Contains("event_"))
			{
				if (gtGameManager.currentLocation != null && gtGameManager.currentLocation.SceneName != null)
				{
					callbackData.Add ("scene_name", gtGameManager.currentLocation.SceneName);
				}
			}

			KwActionService.GetInstance().AddProjectEndCheckToCallbackQueue(callbackData);

			if (projectInstance.ProjectDefinition.Name.Contains("event_"))
			{
				if(GameEventManager.ImproveInstance.GetImproveOpened())
				{
					if (projectInstance.ProjectDefinition.Name.Contains("improve"))
					{
						string projectOutcome = Json.Serialize(callbackData);

						PlayerPrefs.SetString("wait_event_pf_return", projectOutcome);
						PlayerPrefs.Save();
					}
				}
			}
		}

        /// <summary>
        /// Makes the project for the new scene active, subject to the rules below, and calls the
        /// ProjectSceneLoaded hook when one stays active. Names containing "help" stay active only
        /// when the "help" variable equals RoomInitializer.friendID, and names containing "party"
        /// only when friendID is 0. Otherwise the active project is cleared. These checks omit the
        /// underscore used in EndProject.
        /// </summary>
        public void LoadedNewScene(string sceneName)
        {
            ProjectInstance projectInstance = GetProjectInstanceForScene(sceneName);
            currentActiveProject = projectInstance;

            if(currentActiveProject != null)
            {
                if(currentActiveProject.ProjectDefinition.Name.Contains("help"))
                {
                    if(gtVariableTable.GetValue("help") == RoomInitializer.friendID)
                        ProjectSceneLoaded(currentActiveProject);
                    else
                        currentActiveProject = null;
                }
                else if(currentActiveProject.ProjectDefinition.Name.Contains("party"))
                {
                    if(RoomInitializer.friendID == 0)
                        ProjectSceneLoaded(currentActiveProject);
                    else
                        currentActiveProject = null;
                }
                else
                {
                    ProjectSceneLoaded(currentActiveProject);
                }
            }
        }

        /// <summary>
        /// Returns the first instance in list order that has a scene with this name. While
        /// tempProjectDefinitionNameForSceneLoad is set, only an instance with that definition Name
        /// can be returned. The override name is reset on a match and also when nothing matches.
        /// </summary>
        public ProjectInstance GetProjectInstanceForScene(string sceneName)
        {
            for(int i = 0; i < ProjectInstances.Count; i++)
            {
                for(int j = 0; j < ProjectInstances[i].ProjectDefinition.ProjectScenes.Count; j++)
                {
                    if(sceneName == ProjectInstances[i].ProjectDefinition.ProjectScenes[j].SceneName)
                    {
                        if(!string.IsNullOrEmpty(this.tempProjectDefinitionNameForSceneLoad))
                        {
                            if(ProjectInstances[i].ProjectDefinition.Name == tempProjectDefinitionNameForSceneLoad)
                            {
                                this.tempProjectDefinitionNameForSceneLoad = string.Empty;
                                return ProjectInstances[i];
                            }
                        }
                        else
                        {
                            return ProjectInstances[i];
                        }
                    }
                }
            }

            this.tempProjectDefinitionNameForSceneLoad = string.Empty;
            return null;
        }

        /// <summary>
        /// Collects every instance with a scene of this name. An instance that lists the same scene
        /// twice is added twice.
        /// </summary>
        public List<ProjectInstance> GetAllActiveProjectInstancesForScene(string sceneName)
        {
            List<ProjectInstance> items = new List<ProjectInstance>();

            for(int i = 0; i < ProjectInstances.Count; i++)
            {
                for(int j = 0; j < ProjectInstances[i].ProjectDefinition.ProjectScenes.Count; j++)
                {
                    if(sceneName == ProjectInstances[i].ProjectDefinition.ProjectScenes[j].SceneName)
                    {
                        items.Add(ProjectInstances[i]);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Returns the smallest remaining seconds among running instances, starting from 999999.
        /// That start value is returned when there are no instances, or when every instance has at
        /// least that much time left. The inner loop repeats the same calculation once per scene,
        /// so an instance with no scenes is not considered.
        /// </summary>
        public uint GetLastTimeOfActiveProject()
        {
            uint minRemaining = 999999;
            for(int i = 0; i < ProjectInstances.Count; i++)
            {
                for(int j = 0; j < ProjectInstances[i].ProjectDefinition.ProjectScenes.Count; j++)
                {
                    uint remaining = ProjectInstances[i].StartTime + (uint)ProjectInstances[i].ProjectRole.TimeSeconds - gtHelpers.SecondsSince1970();
                    if(minRemaining > remaining)
                    {
                        minRemaining = remaining;
                    }
                }
            }

            return minRemaining;
        }

        /// <summary>
        /// Does nothing when no project is active. Otherwise it forwards to ProgressProject.
        /// </summary>
        public void ProgressActiveProject(int amount)
        {
            if(currentActiveProject == null)
            {
                return;
            }

            ProgressProject(currentActiveProject, amount);
        }

        /// <summary>
        /// Adds amount; a negative amount lowers progress. Reaching the target clamps progress and
        /// ends the project without calling ProjectProgressed. For example, target 10, progress 8
        /// and amount 5 give 13, which becomes 10, and the project ends. Otherwise the
        /// ProjectProgressed hook receives the added amount.
        /// </summary>
        public void ProgressProject(ProjectInstance projectInstance, int amount)
        {
            if(projectInstance == null)
            {
                gtLogger.LogWarning ("Trying to increment the progress of a null project instance.");
                return;
            }

            projectInstance.Progress += amount;
            if(projectInstance.Progress >= projectInstance.ProjectRole.TargetPerformance)
            {
                projectInstance.Progress = projectInstance.ProjectRole.TargetPerformance;
                EndProject(projectInstance);
            }
            else
            {
                ProjectProgressed(projectInstance, amount);
            }
        }

        /// <summary>
        /// Chooses uniformly among definitions flagged randomly_assigned whose role passes
        /// CheckReqs. A definition that lists prefixes also needs at least one eligible prefix.
        /// Returns null when none qualify. The prefix picked here is only checked for null and is
        /// not kept.
        /// </summary>
        public ProjectDefinition GetRandomProject()
        {
            List<ProjectDefinition> projects = new List<ProjectDefinition>();
            for (int i = 0; i < projectDefinitions.Count; i++)
            {
                ProjectDefinition project = projectDefinitions[i];
                if (project.IsRandomlyAssigned)
                {
                    ProjectRole role = GetProjectRole(project.RoleName);
                    if (!CheckReqs (role.Level, role.Reqs))
                    {
                        continue;
                    }

					if (project.PrefixNames.Count > 0) {
						ProjectPrefix prefix = GetPrefixForProject (project);
						if (prefix == null) {
							continue;
						}
					}

                    projects.Add(project);
                }
            }

            if (projects.Count == 0) {
                return null;
            }

            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Count - 1 can be chosen.
            return projects[UnityEngine.Random.Range(0, projects.Count)];
        }

        /// <summary>
        /// Linear search with ordinal, case-sensitive string equality. It returns the first match,
        /// or null.
        /// </summary>
        public ProjectDefinition GetProjectDefinition(string name)
        {
            for (int i = 0; i < projectDefinitions.Count; i++)
            {
                if (projectDefinitions[i].Name == name)
                {
                    return projectDefinitions[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match search over roles by Id.
        /// </summary>
        public ProjectRole GetProjectRole(string id)
        {
            for (int i = 0; i < projectRoles.Count; i++)
            {
                if (projectRoles[i].Id == id)
                {
                    return projectRoles[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match search over prefixes by Id.
        /// </summary>
        public ProjectPrefix GetProjectPrefix(string id)
        {
            for (int i = 0; i < projectPrefixes.Count; i++)
            {
                if (projectPrefixes[i].Id == id)
                {
                    return projectPrefixes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Empty hooks for subclasses. ProjectStarted receives the partner id passed to
        /// StartProject.
        /// </summary>
        protected virtual void ProjectStarted(ProjectInstance projectInstance, int id = 0)
        {
        }

        protected virtual void ProjectEnded(ProjectInstance projectInstance, List<Dictionary<object, object>> rewards)
        {
        }

        protected virtual void ProjectSceneLoaded(ProjectInstance projectInstance)
        {
        }

        protected virtual void ProjectProgressed(ProjectInstance projectInstance, int amountProgressed)
        {
        }

        /// <summary>
        /// Passes when the player level is at least levelReq and every requirement variable lies
        /// inside every [min, max] pair, both ends inclusive. For example, pairs [3, 5] accept 4
        /// and reject 6. An empty requirement list leaves only the level check.
        /// </summary>
        protected virtual bool CheckReqs(int levelReq, List<ProjectReq> reqs)
        {
            if (gtGameManager.instance.PlayerLevel < levelReq)
            {
                return false;
            }

            for (int i = 0; i < reqs.Count; i++)
            {
                int variableValue = gtVariableTable.GetValue(reqs[i].Name);
                for (int j = 0; j < reqs[i].Ranges.Count; j+=2)
                {
                    if (variableValue < reqs[i].Ranges[j] || variableValue > reqs[i].Ranges[j+1])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Stamps the current time, zeroes progress and resolves the role and prefix. Either of
        /// those can be chosen at random, so two calls for the same definition can differ.
        /// </summary>
        protected virtual ProjectInstance CreateProjectInstance<T>(ProjectDefinition projectDefinition) where T : ProjectInstance, new()
        {
            T projectInstance = new T();

            projectInstance.StartTime = gtHelpers.SecondsSince1970();
            projectInstance.Progress = 0;

            projectInstance.ProjectDefinition = projectDefinition;
            projectInstance.ProjectRole = GetRoleForProject(projectDefinition);
            projectInstance.ProjectPrefix = GetPrefixForProject(projectDefinition);

            return projectInstance;
        }

        /// <summary>
        /// Stores the enum's integer value under the project name, for example 1 for InProgress.
        /// </summary>
        protected virtual void SetProjectVariable(string projectName, ProjectVariable var)
        {
            gtVariableTable.SetValue(projectName, (int)var);
        }

        /// <summary>
        /// Uses the named role when there is one, logging a warning and returning null if it is not
        /// found. A definition without a role name gets a random eligible role, or null when none
        /// qualify.
        /// </summary>
        private ProjectRole GetRoleForProject(ProjectDefinition projectDefinition)
        {
            if (!string.IsNullOrEmpty(projectDefinition.RoleName))
            {
                ProjectRole projectRole = GetProjectRole(projectDefinition.RoleName);
                if (projectRole == null)
                {
                    gtLogger.LogWarning("manager", "Role with name \"{0}\" does not exist", projectDefinition.RoleName);
                }

                return projectRole;
            }

            return GetRandomProjectRole();
        }

        /// <summary>
        /// Returns null when the definition lists no prefixes, or when none of them exist and pass
        /// CheckReqs. Otherwise it picks one uniformly at random. Ids that are not found log a
        /// warning and are skipped.
        /// </summary>
        private ProjectPrefix GetPrefixForProject(ProjectDefinition projectDefinition)
        {
            if (projectDefinition.PrefixNames.Count == 0)
            {
                return null;
            }

            List<ProjectPrefix> prefixes = new List<ProjectPrefix>();

            // Gather all valid prefixes for this project...
            for (int i = 0; i < projectDefinition.PrefixNames.Count; i++)
            {
                ProjectPrefix prefix = GetProjectPrefix(projectDefinition.PrefixNames[i]);
                if (prefix == null)
                {
                    UnityEngine.Debug.LogWarning("Prefix not found");
                    continue;
                }

                if (!CheckReqs(prefix.Level, prefix.Reqs))
                {
                    continue;
                }

                prefixes.Add(prefix);
            }

            if (prefixes.Count == 0)
            {
                return null;
            }

            return prefixes[UnityEngine.Random.Range(0, prefixes.Count)];
        }

        /// <summary>
        /// The local list shadows the field, so the field is read through this.projectRoles.
        /// Returns null when no role passes CheckReqs.
        /// </summary>
        private ProjectRole GetRandomProjectRole()
        {
            List<ProjectRole> projectRoles = new List<ProjectRole>();
            for (int i = 0; i < this.projectRoles.Count; i++)
            {
                ProjectRole role = this.projectRoles[i];
                if (!CheckReqs (role.Level, role.Reqs))
                {
                    continue;
                }

                projectRoles.Add(role);
            }

            if (projectRoles.Count == 0)
            {
                return null;
            }

            return projectRoles[UnityEngine.Random.Range(0, projectRoles.Count)];
        }

        /// <summary>
        /// When a serialization manager exists, the save data comes from its registration, using
        /// the same table, id and version as ProjectSaveData's constants. Otherwise a fresh empty
        /// instance is used. Each instance is then initialised, which needs definitions, roles and
        /// prefixes already loaded.
        /// </summary>
        public void LoadSaveData()
        {
            if(gtStaticComponent<gtSerializationManager>.Exists())
            {
                gtStaticComponent<gtSerializationManager>.Instance.RegisterSerializedData<ProjectSaveData>("project_manager", "PMSD", 1, out saveData);
            }
            else
            {
                saveData = new ProjectSaveData();
            }

            for(int i = 0; i < ProjectInstances.Count; i++)
            {
                ProjectInstances[i].Init();
            }
        }

        /// <summary>
        /// Builds "name"/"amount" dictionaries from the role's rewards. The null return for a role
        /// without rewards comes after the prefix pick, so the picked prefix is still stored on the
        /// instance. For example, base 100, bonus 50, a matching scale of 1.2 and progress 0.5 give
        /// 120 + 60 × 0.5 = 150 before the random jitter.
        /// </summary>
        protected List<Dictionary<object, object>> GenerateProjectRewards(ProjectInstance projectInstance)
        {
            List<Dictionary<object, object>> rewards = new List<Dictionary<object, object>> ();
            List<ProjectReward> projectRewards = new List<ProjectReward>(projectInstance.ProjectRole.ProjectRewards);
            // A prefix can be null when the definition lists no prefixes or none pass their
            // requirements, so one is picked again here. If it is still null, no scales apply.
            if (projectInstance.ProjectPrefix == null) {
                projectInstance.ProjectPrefix = this.GetPrefixForProject (projectInstance.ProjectDefinition);
            }
            List<ProjectRewardScale> projectRewardScales = projectInstance.ProjectPrefix == null ? new List<ProjectRewardScale> () : projectInstance.ProjectPrefix.ProjectRewardScales;
            if (projectRewards.Count == 0) {
                return null;
            }

            for (int i = 0; i < projectRewards.Count; i++) {
                Dictionary<object, object> reward = new Dictionary<object, object> ();

                double baseValue = projectRewards [i].BaseValue;
                double bonusValue = projectRewards [i].BonusValue;
                for (int j = 0; j < projectRewardScales.Count; j++) {
                    // Only the first scale whose name matches is applied. CompleteValue is never
                    // scaled.
                    if (projectRewards [i].Name == projectRewardScales [j].Name) {
                        baseValue *= projectRewardScales [j].Scale;
                        bonusValue *= projectRewardScales [j].Scale;
                        break;
                    }
                }

                float reward_value = (float)baseValue + (float)bonusValue * Mathf.Min (projectInstance.ProjectProgress (), 1);
                if (projectInstance.ProjectProgress () >= 1) {
                    reward_value += (float)projectRewards [i].CompleteValue;
                }
                // The float overload of Random.Range includes both ends, so the amount varies by
                // up to 1% either way before rounding. For example, 150 becomes roughly 149 to
                // 151. Rewards that round to 0 are dropped.
                int rewardAmount = Mathf.RoundToInt (reward_value * UnityEngine.Random.Range (0.99f, 1.01f));
                reward.Add ("name", projectRewards [i].Name);
                reward.Add ("amount", rewardAmount);
                if (rewardAmount != 0) {
                    rewards.Add (reward);
                }
            }

            if(projectInstance.ProjectDefinition.Name.Contains("help"))
            {
                // The int range 0 to 99 makes a roll under 10 a 10% chance of one extra energy
                // reward for projects whose name contains "help".
                int energyRoll = UnityEngine.Random.Range (0, 100);
                if(energyRoll < 10)
                {
                    Dictionary<object, object> reward = new Dictionary<object, object> ();
                    reward.Add ("name", "energy");
                    reward.Add ("amount", 1);
                    rewards.Add (reward);
                }
            }

            return rewards;
        }

        #endregion
    }
}
