using UnityEngine;

namespace pellaNo
{
	namespace Objects
	{
		/// <summary>
		/// Class which must be implemented to use gtEvent/gtEventHandler system, and also
		/// exposes hooks into the callbacks provided at Awake and Destroy.
		/// </summary>
		public interface IGtComponent
		{	
			/// <summary>
			/// Returns a reference to this components internal gtEventHandler.
			/// </summary>
			/// <returns>
			/// The internal gtEventHandler.
			/// </returns>
			gtEventHandler EventHandler{ get; }
			
			/// <summary>
			/// Per-frame update callback provided by the Manager.
			/// </summary>
			void Update();		
			
			/// <summary>
			/// Destruction callback when the Manager signals to destroy components.
			/// </summary>
			void DestroyComponent();
			
			/// <summary>
			/// Scene change callback (VERY LIMITED USE). The Manager sends this callback
			/// just before a Unity Scene has exited.
			/// </summary>
			/// <param name='sceneName'>
			/// Name of the Unity Scene being loaded.
			/// </param>
			void OnPreSceneChange(string sceneName);
			
			/// <summary>
			/// Scene change callback (VERY LIMITED USE). The Manager sends this callback
			/// after a new unity Scene has been loaded.
			/// </summary>
			void OnSceneChange();				
		}		
	}
}
