// The start's scene table: the scenes are not here, so each scene name the code loads maps to its root objects,
// with the names the code looks up and the game's components on each. Content that is not written (prefabs,
// art) comes from the engine stand-in's placeholders.
using UnityEngine.StandIn;

namespace Start
{
	public static class SceneTable
	{
		static SceneObject O(string name, params System.Type[] components)
		{
			return new SceneObject(name, components);
		}

		// Each scene has its own main camera.
		static SceneObject Camera()
		{
			return new SceneObject("Main Camera", typeof(UnityEngine.Camera)) { Tag = "MainCamera" };
		}

		// The atlases the game manager lists in its inspector: the scene's and the UI's.
		static void Atlases(UnityEngine.GameObject go)
		{
			go.GetComponent<pellaNo.Manager.gtGameManager>().textureAtlases = new[]
			{
				new pellaNo.Rendering.TextureAtlasInfo { atlasName = "SceneAtlas" },
				new pellaNo.Rendering.TextureAtlasInfo { atlasName = "uiAtlas" },
			};
		}

		public static void Register()
		{
			Player.RegisterScene("loadscene",
				Camera(),
				new SceneObject("GameManager", typeof(KwGameManager)) { Setup = Atlases },
				O("SystemManager", typeof(KwSystemManager)),
				O("AppInitializer", typeof(AppInitializer), typeof(KwProjectLoadScene)));
			Player.RegisterScene("AudioManager",
				O("AudioManager", typeof(KwAudioManager)));
			Player.RegisterScene("HudScene",
				O("HudController", typeof(HudController)),
				O("questUI", typeof(pellaNo.UI.gtCanvas), typeof(QuestUIManager)),
				O("hintUI", typeof(pellaNo.UI.gtCanvas), typeof(HintUIManager)),
				O("twitterUI", typeof(pellaNo.UI.gtCanvas), typeof(TwitterUIManager)),
				O("snsUI", typeof(pellaNo.UI.gtCanvas), typeof(SnsUIManager)));
			Player.RegisterScene("TopScene",
				O("TopScene", typeof(TopSceneController)));
			Player.RegisterScene("customizeScreen",
				O("customizeScreen", typeof(CustomizationSceneController)));
			Player.RegisterScene("shopScene",
				O("shopScene", typeof(ShopSceneController)));
			Player.RegisterScene("Shibuya_Building_3",
				O("Room", typeof(RoomInitializer)));
			Player.RegisterScene("TutMyRoom",
				O("Room", typeof(RoomInitializer)));
		}
	}
}
