// The start's scene table: the scenes are not here, so each scene name the code loads maps to its root objects,
// with the names the code looks up and the game's components on each. Content that is not written (prefabs,
// art) comes from the engine stand-in's placeholders.
using System.Linq;
using UnityEngine.StandIn;

namespace Start
{
	public static class SceneTable
	{
		static SceneObject O(string name, params System.Type[] components)
		{
			return new SceneObject(name, components);
		}

		// Each scene has its own main camera; a scene that shows FlashScene art has its scene camera on it.
		static SceneObject Camera(params System.Type[] more)
		{
			return new SceneObject("Main Camera", new[] { typeof(UnityEngine.Camera) }.Concat(more).ToArray()) { Tag = "MainCamera" };
		}

		// The static components the game manager makes from its prefabs (its inspector's "managers" list): prefabs,
		// so that only the copies it makes run.
		static void Managers(UnityEngine.GameObject go)
		{
			var manager = go.GetComponent<KwGameManager>();
			var prefabs = go.transform.Find("managers");
			foreach (string field in new[] { "networkManager", "audioManager", "serializationManager", "analyticsManager", "questImporter", "taskManager", "projectManager" })
			{
				var f = typeof(pellaNo.Manager.gtGameManager).GetField(field);
				f.SetValue(manager, prefabs.Find(field).GetComponent(f.FieldType));
			}
			// The currencies (costs and rewards) and the reward manager's pickup for each.
			manager.currencyTypes = new[] { "cash", "diamond", "xp", "energy", "project" };
			var rewards = prefabs.Find("rewardManager").GetComponent<ExampleRewardManager>();
			var pickup = prefabs.Find("rewardObject").GetComponent<ExampleRewardObject>();
			pickup.graphicSizes = new[] { new pellaNo.Rendering.RewardObject.RewardSizeGraphic { spriteName = "item_icon_coin" } };
			rewards.rewardObjectPrefabs = manager.currencyTypes.Select(c => (pellaNo.Rendering.RewardObject)pickup).ToArray();
			manager.additionalComponents = new pellaNo.Objects.gtComponent[] { rewards };
		}

		// The avatars' own chat bubble (a visitor's greeting) is no chat anchor of a scene: the scene's chats show
		// at their anchors (AvatarSpot).
		static void AvatarBubbles(UnityEngine.GameObject go)
		{
			var manager = go.GetComponent<KwGameManager>();
			foreach (var avatar in new[] { manager.Player_AvatarPrefab, manager.Female_AvatarPrefab, manager.Male_AvatarPrefab })
				avatar.GetComponentInChildren<KwChatWindow>(true).AnchorName = "avatar";
		}

		// A place on the map: its camera (the travel menu pans it), the Location the game manager and the quests
		// read with the scene's picture (named as the scene), the travel menu (under the parent that holds its
		// button; off until "<scene>_Travel" is set) that lists the map's connections, and the scene's own objects.
		static SceneObject[] Town(string scene, params SceneObject[] objects)
		{
			var roots = new System.Collections.Generic.List<SceneObject>
			{
				Camera(typeof(pellaNo.Objects.SceneCamera)),
				O("Location", typeof(pellaNo.GameSystems.Location)),
				O(scene, typeof(pellaNo.Rendering.FlashScene)),
				O("travel").With(new SceneObject("MoveUI", typeof(MoveUIController))
				{
					Setup = go => Set(go.GetComponent<MoveUIController>(), "targetLocationSceneName", new System.Collections.Generic.List<string> { scene }),
				}),
			};
			// The walkways start first: their buttons are there when a chat that opens with the scene switches them off.
			roots.AddRange(objects.OrderBy(o => o.Children.Exists(c => c.Name == "navButton") ? 0 : 1));
			return roots.ToArray();
		}

		// A spot where the scene's chats place an avatar (a name the chats' anchors match: "npc01", "player01");
		// a chat anchor also holds the chat bubble of that spot in that scene.
		static SceneObject AvatarSpot(string scene, string anchor, bool chat)
		{
			var spot = new SceneObject(anchor, typeof(KwAvatarMarkerComponent)) { Setup = go => go.GetComponent<KwAvatarMarkerComponent>().isRandomNPCMarker = false };
			if (chat)
			{
				spot.Components.Add(typeof(KwChatWindow));
				spot.Setup += go =>
				{
					go.GetComponent<KwChatWindow>().AnchorName = anchor;
					go.GetComponent<KwChatWindow>().LocationName = scene;
				};
			}
			return spot;
		}

		// A walkway to other places (a navigation button under its parent, with the entrance menu it opens when
		// it leads to several, and the button prefab it makes its button from).
		static SceneObject Entrance(string name, params string[] targets)
		{
			return O(name).With(new SceneObject("navButton", typeof(pellaNo.GameSystems.NavigationButton))
			{
				Setup = go =>
				{
					var nav = go.GetComponent<pellaNo.GameSystems.NavigationButton>();
					nav.normalButton = nav.lockedButton = nav.multipleOptionsButton = nav.projectButton = go.transform.parent.Find("button").GetComponent<pellaNo.UI.gtButton>();
					nav.targetLocationNames = targets;
					nav.entranceUI = go.GetComponentInChildren<MoveUIController>(true);
					nav.entranceUI.isEntranceUI = true;
					Set(nav.entranceUI, "targetLocationSceneName", new System.Collections.Generic.List<string>(targets));
				},
			}.With(new SceneObject("entranceUI", typeof(MoveUIController)) { Placeholder = false }), new SceneObject("button", typeof(pellaNo.UI.gtButton)) { Asset = true });
		}

		// A scene task at its anchor (the task's object name), with the task bubble it shows.
		static SceneObject TaskSpot(string anchor)
		{
			return new SceneObject(anchor, typeof(pellaNo.GameSystems.Task))
			{
				Setup = go => go.GetComponent<pellaNo.GameSystems.Task>().UIObject = go.GetComponentInChildren<KwTaskUIObject>(true),
			}.With(new SceneObject("taskUI", typeof(KwTaskUIObject)) { Asset = true });
		}

		// The spot where a place's date or party button pops ("<scene>_date", "<scene>_party"), with both button
		// prefabs and the projects it starts (a date adds the partner's "_id<n>").
		static SceneObject EventSpot(params string[] projects)
		{
			return new SceneObject("eventMarker", typeof(EventMarker))
			{
				Setup = go =>
				{
					var marker = go.GetComponent<EventMarker>();
					marker.projectName = projects;
					marker.dateMarker = go.transform.Find("dateButton").gameObject;
					marker.partyMarker = go.transform.Find("partyButton").gameObject;
				},
			}.With(new SceneObject("dateButton", typeof(EventButtonController)) { Asset = true }, new SceneObject("partyButton", typeof(EventButtonController)) { Asset = true });
		}

		// A project's partner spots: where the invited NPC stands (slot 0) and where the invite button pops while
		// the friend slot is empty (the invite spot that looks at the running project when the scene starts).
		static SceneObject PartnerSpots()
		{
			return O("partners").With(
				O("eventnpc0", typeof(KwEventAvatarMarkerComponent)),
				new SceneObject("inviteSpot", typeof(EventInviteMarker))
				{
					Setup = go => go.GetComponent<EventInviteMarker>().inviteButton = go.transform.Find("inviteButton").gameObject,
				}.With(new SceneObject("inviteButton", typeof(pellaNo.Manager.ProjectInviteButtonController)) { Asset = true }));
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

		// A serialized private field, as the scene file sets it.
		static void Set(object target, string field, object value)
		{
			Field(target.GetType(), field).SetValue(target, value);
		}

		// The top scene's own references: the curtain animation (its clips' end events reach the controller), the curtain
		// meshes (four corners a side, each following a marker; off until the intro turns them on) and the
		// character maker in the cloth-change view (off until shown).
		static void TopScene(UnityEngine.GameObject go)
		{
			var top = go.GetComponent<TopSceneController>();
			var maker = go.GetComponentInChildren<TopSceneCharacterMakerController>(true);
			var curtain = go.GetComponentInChildren<CartenController>(true);
			maker.topCtrl = top;
			go.GetComponentInChildren<CartenEventReceive>(true).topCtr = top;
			var curtainClips = go.GetComponentInChildren<UnityEngine.Animation>(true);
			Clips.Add(curtainClips, "curtain_close", 1f, false, (1f, "OnFinishClose"));
			Clips.Add(curtainClips, "curtain_open", 1f, false, (1f, "OnFinishOpen"));
			Set(top, "cartenAnime", curtainClips);
			Set(top, "cartenCtrl", curtain);
			Set(top, "clothChangeObject", maker.gameObject);
			Set(curtain, "topCtrl", top);
			curtain.enabled = false;
			foreach (string side in new[] { "left", "right" })
			{
				var corners = Enumerable.Range(0, 4).Select(i => Child(curtain.gameObject, side + "Corner" + i)).ToArray();
				var mesh = NewChild<UnityEngine.MeshFilter>(curtain.gameObject, side + "Curtain");
				mesh.mesh.vertices = new UnityEngine.Vector3[4];
				Set(curtain, side + "CurtainVerts", corners);
				Set(curtain, side == "left" ? "leftCurtainMesh" : "RightCurtainMesh", mesh);
			}
		}

		// The HUD's two shops: the coin and energy shop with its pack button prefab, its tabs (cash, energy; a label
		// under each) and, in each tab's content, six pack slots and pictures, and the diamond shop with six pack
		// pictures, as their inspectors list them.
		static void HudShops(UnityEngine.GameObject go)
		{
			var shop = go.GetComponentInChildren<GameCurrencyShopHudController>(true);
			var iap = go.GetComponentInChildren<IAPHudController>(true);
			Set(shop, "gameCurrencyButton", shop.transform.Find("gameCurrencyButton").GetComponent<GameCurrencyButton>());
			Set(go.GetComponent<HudController>(), "gameCurrencyShopHudController", shop);
			Set(go.GetComponent<HudController>(), "iapHudController", iap);
			System.Func<UnityEngine.Sprite[]> pictures = () => Enumerable.Range(0, 6).Select(i => Sprite()).ToArray();
			shop.tabArray = new[] { "cashTab", "energyTab" }.Select(name =>
			{
				var tab = Child(shop.gameObject, name);
				tab.AddComponent<UnityEngine.UI.Image>();
				tab.AddComponent<UnityEngine.UI.Button>();
				NewChild<UnityEngine.UI.Text>(tab, "label");
				return tab;
			}).ToArray();
			shop.cashContent = Child(shop.gameObject, "cashContent");
			shop.energyContent = Child(shop.gameObject, "energyContent");
			shop.cashObjArray = Enumerable.Range(0, 6).Select(i => Child(shop.cashContent, "cash" + i)).ToArray();
			shop.energyObjArray = Enumerable.Range(0, 6).Select(i => Child(shop.energyContent, "energy" + i)).ToArray();
			Set(shop, "cashSpriteArray", pictures());
			Set(shop, "energySpriteArray", pictures());
			Set(iap, "iapSpriteArray", pictures());
		}

		// A field the inspector sets, declared on the object's type or one of its bases.
		static System.Reflection.FieldInfo Field(System.Type type, string field)
		{
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly;
			for (; type != null; type = type.BaseType)
			{
				var f = type.GetField(field, all);
				if (f != null) return f;
			}
			return null;
		}

		static object Get(object target, string field)
		{
			return Field(target.GetType(), field).GetValue(target);
		}

		// A scrolling list of the HUD as its prefab holds it: rows kept and shown, the row prefab with its item
		// script, and the pull bars' scroll view with its content.
		static void Rows(ListController list, int display, System.Type item)
		{
			Set(list, "_numDisplay", display);
			Set(list, "_numCache", display + 2);
			((UnityEngine.GameObject)Get(list, "_prefab")).GetComponent(item);
			foreach (var bar in new[] { list.updateHeaderObject, list.updateBottomObject })
			{
				if (bar == null) continue;
				var view = new UnityEngine.GameObject("scrollView", typeof(UnityEngine.RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.ScrollRect));
				view.transform.SetParent(bar.transform);
				var content = new UnityEngine.GameObject("content", typeof(UnityEngine.RectTransform));
				content.transform.SetParent(view.transform);
				view.GetComponent<UnityEngine.UI.ScrollRect>().content = (UnityEngine.RectTransform)content.transform;
				Set(bar, "_scrollRect", view.GetComponent<UnityEngine.UI.ScrollRect>());
				if (Get(bar, "_barObj") == null) Set(bar, "_barObj", Child(bar.gameObject, "bar"));
			}
		}

		// The dressing room's two screens (customizing, with its greeting dialog, and the photo booth) and their
		// way back to the room's controller.
		static void DressingRoom(UnityEngine.GameObject go)
		{
			var room = go.GetComponent<CustomizationSceneController>();
			var customize = go.GetComponentInChildren<CustomizeScreenController>(true);
			var booth = go.GetComponentInChildren<PhotoBoothScreenController>(true);
			Set(room, "customizationScreenController", customize);
			Set(room, "photoBoothScreenController", booth);
			customize.customizationSceneController = room;
			customize.greetingDialogController = go.GetComponentInChildren<GreetingDialogController>(true);
			booth.customizationSceneController = room;
		}

		// The photo booth and its shot share one camera-roll object; off the phone its album is the device's cache folder.
		static void PhotoBooth(UnityEngine.GameObject go)
		{
			var booth = go.GetComponent<PhotoBoothScreenController>();
			var album = (CameraRollAccessObject)Get(booth, "cameraRollAccessObject");
			((PhotoBGController)Get(booth, "photoBGController")).cameraRollAccessObject = album;
			album.savePath = UnityEngine.Application.temporaryCachePath;
		}

		// The avatar debug tool (debug builds): its controller's avatar (the player's avatar art, as the game
		// downloaded it), the scene camera, and the three scrollbars that the controller and the touch input share.
		static void DebugToolAvatar(UnityEngine.GameObject go)
		{
			var tool = go.GetComponent<veldeRex.DebugTool.DebugTool_AvatarController>();
			var input = go.GetComponentInChildren<veldeRex.DebugTool.DebugTool_AvatarInputController>(true);
			tool.avatar = go.GetComponentInChildren<pellaNo.Rendering.FlashScene>(true);
			tool.avatar.DataBytes = KwGameManager.GetInstance().Player_AvatarPrefab.GetComponent<pellaNo.Rendering.FlashScene>().DataBytes;
			tool.sceneCamera = UnityEngine.GameObject.FindWithTag("MainCamera").GetComponent<pellaNo.Objects.SceneCamera>();
			tool.slotContent = go.GetComponentInChildren<veldeRex.DebugTool.DebugTool_AvatarSlotContent>(true);
			tool.customizeContent = go.GetComponentInChildren<veldeRex.DebugTool.DebugTool_AvatarCustomizeContent>(true);
			input.lrScrollBar = tool.lrScrollBar = NewChild<UnityEngine.UI.Scrollbar>(go, "lrScrollBar");
			input.udScrollBar = tool.udScrollBar = NewChild<UnityEngine.UI.Scrollbar>(go, "udScrollBar");
			input.zoomScrollBar = tool.zoomScrollBar = NewChild<UnityEngine.UI.Scrollbar>(go, "zoomScrollBar");
		}

		// The tool's button prefab holds its label on a child (the controller colours the label's parent's image).
		static void DebugToolButtons(UnityEngine.GameObject go)
		{
			foreach (var list in go.GetComponentsInChildren<DeubgTool_AvatarContentBase>(true))
				NewChild<UnityEngine.UI.Text>(list.buttonPrefab.gameObject, "label");
		}

		static T NewChild<T>(UnityEngine.GameObject parent, string name) where T : UnityEngine.Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		// A new empty object under parent, as the prefab holds it.
		static UnityEngine.GameObject Child(UnityEngine.GameObject parent, string name)
		{
			var o = new UnityEngine.GameObject(name);
			o.transform.SetParent(parent.transform);
			return o;
		}

		// A blank picture, where an inspector lists art.
		static UnityEngine.Sprite Sprite()
		{
			return UnityEngine.Sprite.Create(new UnityEngine.Texture2D(2, 2), new UnityEngine.Rect(0f, 0f, 2f, 2f), new UnityEngine.Vector2(0.5f, 0.5f));
		}

		// The shop scene's screen and its confirmation message, which knows the screen.
		static void Shop(UnityEngine.GameObject go)
		{
			var screen = go.GetComponentInChildren<ShopScreenController>(true);
			Set(go.GetComponent<ShopSceneController>(), "shopScreenController", screen);
			screen.shopConfirmMessage = go.GetComponentInChildren<ShopConfirmMessage>(true);
			Set(screen.shopConfirmMessage, "shopScreenController", screen);
		}

		// The shop's item list, complete as its prefabs hold it: the screen looks for its button script on every
		// object under the list, where a placeholder would grow one.
		static void ShopList(UnityEngine.GameObject go)
		{
			var screen = go.GetComponent<ShopScreenController>();
			ItemList(screen, typeof(ShopContentButtonController));
			var list = screen.contentListController;
			foreach (var root in new[] { list.gameObject, (UnityEngine.GameObject)Get(list, "_prefab"), screen.buttonPrefab })
				foreach (var t in root.GetComponentsInChildren<UnityEngine.Transform>(true))
					Set(t.gameObject, "m_IsPlaceholder", false);
		}

		// A dressing screen's item categories and their one content list, which the screen also holds.
		static SceneObject ItemCategory()
		{
			return O("itemCategory", typeof(ItemCategoryController)).With(O("contentList", typeof(ItemCategoryContentListController)));
		}

		static void ItemCategory(UnityEngine.MonoBehaviour screen)
		{
			var category = screen.GetComponentInChildren<ItemCategoryController>(true);
			var list = category.GetComponentInChildren<ItemCategoryContentListController>(true);
			Set(category, "contentListController", list);
			Set(screen, "itemCategoryController", category);
			Set(screen, "contentListController", list);
		}

		// The item list of a dressing screen as its prefabs hold it: rows of cells, the row prefab, and the cell
		// prefab with the screen's button script.
		static void ItemList(UnityEngine.MonoBehaviour screen, System.Type button)
		{
			Rows(((ItemCategoryController)Get(screen, "itemCategoryController")).GetContentListController(), 4, typeof(ItemCategoryGroupListItemController));
			((UnityEngine.GameObject)Get(screen, "buttonPrefab")).GetComponent(button);
		}

		// The HUD's lists (feed, ...).
		static void HudLists(UnityEngine.GameObject go)
		{
			var feed = (FeedHudController)Get(go.GetComponent<HudController>(), "feedHudController");
			Rows((ListController)Get(feed, "_feedListCtrl"), 6, typeof(FeedContentController));
			var timeline = ((UnityEngine.GameObject)Get(feed, "_friendTimelinePrefab")).GetComponent<FeedFriendTimelineController>();
			Rows((ListController)Get(timeline, "_feedListCtrl"), 6, typeof(FeedContentController));
			var leaderboard = (LeaderboardController)Get(go.GetComponent<HudController>(), "leaderboardController");
			Rows((ListController)Get(leaderboard, "leaderboardListCtrl"), 6, typeof(LeaderboardItemController));
			var option = ((UnityEngine.GameObject)Get(go.GetComponent<HudController>().topHudController, "optionPopupPrefab")).GetComponent<OptionDialogController>();
			var help = ((UnityEngine.GameObject)Get(option, "helpDialogPrefab")).GetComponent<HelpDialogController>();
			Rows((ListController)Get(help, "_helpListCtrl"), 6, typeof(HelpListItemController));
			var helpSub = ((UnityEngine.GameObject)Get(help, "helpSubListPrefab")).GetComponent<HelpSubController>();
			Rows((ListController)Get(helpSub, "_subListCtrl"), 6, typeof(HelpListItemController));
			var contacts = (ContactsHudController)Get(go.GetComponent<HudController>(), "contactsHudController");
			Rows((ListController)Get(contacts, "contactListCtrl"), 6, typeof(ContactsContentController));
			var request = ((UnityEngine.GameObject)Get(contacts, "contactRequestPopupPrefab")).GetComponent<ContactRequestPopupController>();
			Rows(request, 6, typeof(ContactRequestFriendItemController));
			var selector = (ContactsSelectorHudController)Get(go.GetComponent<HudController>(), "contactsSelectorHudController");
			Rows((ListController)Get(selector, "contactListCtrl"), 6, typeof(ContactsContentController));
			var giftBox = ((UnityEngine.GameObject)Get(go.GetComponent<HudController>(), "giftBoxPrefab")).GetComponent<GiftBoxDialogController>();
			foreach (var owner in new UnityEngine.Component[] { contacts, giftBox })
			{
				var sendGift = ((UnityEngine.GameObject)Get(owner, "_sendGiftPrefab")).GetComponent<GiftSelectDialogController>();
				ItemCategory(sendGift);
				ItemList(sendGift, typeof(GiftSelectContentButtonController));
			}
			// The package draw's result popup: a thumbnail for each of a package's items (each image two levels
			// under the frame the popup shows).
			var top = ((UnityEngine.GameObject)Get(GachaDraw(go.GetComponent<HudController>()), "gachaAnimeTopPrefab")).GetComponent<GachaAnimeTopLayoutController>();
			var premium = ((UnityEngine.GameObject)Get(top, "gachaPremiumResultPopupPrefab")).GetComponent<GachaResultPopupController>();
			Set(premium, "premiumThumbImages", Enumerable.Range(0, 4).Select(i => NewChild<UnityEngine.UI.Image>(Child(Child(premium.gameObject, "thumb" + i), "frame"), "image")).ToArray());
		}

		// The gacha's draw: the prefab that the gacha HUD makes for each draw.
		static GachaController GachaDraw(HudController hud)
		{
			return ((UnityEngine.GameObject)Get(hud.gachaHudController, "gachaAnimationPrefab")).GetComponent<GachaController>();
		}

		// The clips of the HUD's effects whose events the scripts handle. The gacha's draw (its prefab): the draw
		// and the package draw, each ending the draw (EndAnimation, where a tap skips to) and then the effect (OnEnd);
		// the draw plays when the prefab is made. The quest clear popup's show clip (plays when shown); the level-up
		// popup's clip (played by its script): the ribbon, then the expand. The ranking's star, rank and fan clips
		// (animator states), their events reaching the ranking through the receiver on each animator's object.
		static void HudClips(UnityEngine.GameObject go)
		{
			var hud = go.GetComponent<HudController>();
			var gacha = ((GachaAnimationController)Get(GachaDraw(hud), "animationController")).GetComponent<UnityEngine.Animation>();
			Clips.Add(gacha, "gacha_anime", 11f, true, (10.25f, "EndAnimation"), (11f, "OnEnd"));
			Clips.Add(gacha, "gacha_Premium", 11f, false, (10.25f, "EndAnimation"), (11f, "OnEnd"));
			var clear = ((UnityEngine.GameObject)Get(hud, "questClearPopupPrefab")).GetComponent<UnityEngine.Animation>();
			Clips.Add(clear, "quest_clear_show", 0.5f, true, (0.5f, "OnCompleteShow"));
			var levelUp = ((UnityEngine.GameObject)Get(hud.topHudController, "levelPopupPrefab")).GetComponent<UnityEngine.Animation>();
			Clips.Add(levelUp, "level_up", 2f, false, (0.5f, "DidShowRibbon"), (2f, "OnCompleteExpand"));
			var ranking = (RankingController)Get(hud, "rankingController");
			foreach (var (effect, names) in new (UnityEngine.MonoBehaviour, string[])[]
			{
				(ranking.starAnimeCtrl, new[] { "Star", "AnimeEventStarUpChangeImageScaleLarge", "", "AnimeEventChangeStarText", "AnimeEventFinishStarUpDown" }),
				(ranking.rankAnimeCtrl, new[] { "Rank", "AnimeEventRankUpChangeColor", "AnimeEventRankDownChangeColor", "AnimeEventRankChangeText", "AnimeEventRankUpDownFinish" }),
				(ranking.fanAnimeCtrl, new[] { "Fan", "AnimeEventFanUpChangeColor", "AnimeEventFanDownChangeColor", "AnimeEventFanChangeText", "AnimeEventFanUpDownFinish" }),
			})
			{
				var animator = (UnityEngine.Animator)Get(effect, "_animator");
				animator.gameObject.AddComponent<AnimationEventReceiver>();
				foreach (var (clip, colour) in new[] { ("UpAnime", names[1]), ("DownAnime", names[2]) })
					Clips.Add(animator, names[0] + clip, 1f, new[] { (0.3f, colour), (0.5f, names[3]), (1f, names[4]) }.Where(e => e.Item2 != "").ToArray());
			}
		}

		// The mini-game HUD and the clear popup: a sprite set for each kind of project ("normal", "date", "party",
		// "feature") and five progress icons (each a fifth of the progress) on their backgrounds.
		static void MiniGames(UnityEngine.GameObject go)
		{
			var hud = go.GetComponent<HudController>();
			var miniGame = (MiniGameHudController)Get(hud, "miniGameHudController");
			var clear = ((UnityEngine.GameObject)Get(hud, "questClearPopupPrefab")).GetComponent<QuestClearPopupController>();
			System.Func<UnityEngine.Component, string, UnityEngine.UI.Image[]> icons = (owner, name) => Enumerable.Range(0, 5).Select(i =>
			{
				var icon = Child(owner.gameObject, name + i);
				icon.AddComponent<UnityEngine.UI.LayoutElement>();
				return icon.AddComponent<UnityEngine.UI.Image>();
			}).ToArray();
			miniGame.spriteStructs = clear.spriteStructs = new[] { "normal", "date", "party", "feature" }.Select(type =>
				new MiniGameHudController.MiniGameSprites { type = type, icon = Sprite(), flat = Sprite(), bg = Sprite() }).ToArray();
			miniGame.progressImages = icons(miniGame, "progress");
			miniGame.bgImages = icons(miniGame, "bg");
			clear.progressImages = icons(clear, "progress").Select(i => i.gameObject).ToArray();
		}

		// The phone window's bubble is a HUD object that the window starts by hand (not a prefab), and stays on while
		// the call hides the bottom HUD; so the option button prefab it copies is within the placeholders' depth. It
		// sits in "phone_chat_window", the only parent from which KwChatUIObject.OnClick takes a tap during a call.
		static void PhoneBubble(UnityEngine.GameObject go)
		{
			var phone = (KwPhoneChatWindow)Get(go.GetComponent<HudController>().bottomHudController, "phoneChatWindow");
			phone.chatPrefab = go.transform.Find("phone_chat_window/phoneBubble").GetComponent<KwChatUIObject>();
		}

		// The room HUD's badge pictures, one set for each rank (0 to 5), which it indexes by the owner's rank.
		static void MyRoomHud(UnityEngine.GameObject go)
		{
			var room = (MyRoomHudController)Get(go.GetComponent<HudController>(), "myRoomHudController");
			room.spriteSet = Enumerable.Range(0, 6).Select(i => new RankSpriteSet { bg = Sprite(), text = Sprite() }).ToArray();
		}

		// The player's room (tagged MyRoom where its owner edits it): a slot for each kind of interior, each with its
		// edit-mode icon and the marker that draws it, named as the room's save keys read them (slot "_icon_flooritem1_2"
		// draws with "room_flooritem1_2"; wall and floor slots end in "_wall", "_floor").
		static SceneObject Room(string tag)
		{
			var room = new SceneObject("Room", typeof(RoomInitializer)) { Tag = tag };
			foreach (string slot in new[] { "wall", "floor", "flooritem1_1", "flooritem1_2", "flooritem2_1", "wallitem1_1", "wallitem2_1" })
			{
				room.With(O(slot.Contains("_") ? "_icon_" + slot : "room_" + slot, typeof(InteriorSelectorMarker)).With(
					O("icon", typeof(InteriorIconController)),
					O("room_" + slot + (slot.Contains("_") ? "" : "_1"), typeof(InteriorMarker), typeof(pellaNo.Objects.Marker))));
			}
			return room;
		}

		// A holder of a panel prefab (its objectForSnsUI) that hands it to the panel's manager.
		static SceneObject PanelHolder(System.Type holder, string panel)
		{
			return new SceneObject(holder.Name, holder)
			{
				Setup = go => Set(go.GetComponent(holder), "objectForSnsUI", go.transform.Find(panel).gameObject),
			}.With(new SceneObject(panel) { Asset = true });
		}

		// A canvas of the quest panels (goals, hints) with the holder of the panel prefab, which hands it to the
		// canvas's manager.
		static SceneObject PanelCanvas(string name, System.Type holder, string panel, System.Type panelType)
		{
			return new SceneObject(name, typeof(pellaNo.UI.gtCanvas), holder)
			{
				Setup = go => Set(go.GetComponent(holder), "objectForQuestUI", go.transform.Find(panel).gameObject),
			}.With(new SceneObject(panel, panelType) { Asset = true });
		}

		public static void Register()
		{
			Player.RegisterScene("loadscene",
				Camera(),
				new SceneObject("GameManager", typeof(KwGameManager)) { Setup = go => { Atlases(go); Managers(go); }, Filled = AvatarBubbles }.With(
					new SceneObject("managers") { Asset = true }.With(
						O("networkManager", typeof(pellaNo.Manager.gtNetworkManager)),
						O("audioManager", typeof(pellaNo.Manager.AudioManager)),
						O("serializationManager", typeof(pellaNo.Manager.gtSerializationManager)),
						O("analyticsManager", typeof(pellaNo.Analytics.gtAnalyticsManager)),
						O("questImporter", typeof(QuestImporter)),
						O("taskManager", typeof(pellaNo.Manager.gtTaskManager)),
						O("projectManager", typeof(KwProjectManager)),
						O("rewardManager", typeof(ExampleRewardManager)),
						O("rewardObject", typeof(ExampleRewardObject)))),
				O("SystemManager", typeof(KwSystemManager)),
				O("AppInitializer", typeof(AppInitializer), typeof(KwProjectLoadScene)));
			Player.RegisterScene("AudioManager",
				O("AudioManager", typeof(KwAudioManager)));
			Player.RegisterScene("HudScene",
				new SceneObject("HudController", typeof(HudController)) { Setup = HudShops, Filled = go => { HudLists(go); MiniGames(go); MyRoomHud(go); PhoneBubble(go); HudClips(go); } }.With(
					O("gameCurrencyShopHudController", typeof(GameCurrencyShopHudController)).With(new SceneObject("gameCurrencyButton", typeof(GameCurrencyButton)) { Asset = true }),
					O("phone_chat_window").With(O("phoneBubble", typeof(KwChatUIObject))),
					O("iapHudController", typeof(IAPHudController)),
					// Kept with the HUD: the tweet panel's canvas and the holders of the SNS panels.
					O("twitterUI", typeof(pellaNo.UI.gtCanvas), typeof(TwitterUIManager)),
					PanelHolder(typeof(SnsUIPrefabHolder), "snsPanel"),
					PanelHolder(typeof(TwitterUIPrefabHolder), "tweetPanel"),
					// The HUD's sprite sets, kept with it: its screens read them in every scene.
					O("rankingSprites", typeof(RankingSpriteManager)),
					O("contactSprites", typeof(ContactSpriteManager)),
					O("gachaSpriteManager", typeof(GachaSpriteManager)),
					// The button to the avatar debug tool, shown in debug builds.
					new SceneObject("debugToolButton", typeof(DebugTool_HudButton)) { Setup = go => go.SetActive(UnityEngine.Debug.isDebugBuild) }),
				PanelCanvas("questUI", typeof(ExampleQuestUIPrefabHolder), "goalPanel", typeof(KWProject.ExampleGoalUIObject)),
				PanelCanvas("hintUI", typeof(ExampleHintUIPrefabHolder), "hintPanel", typeof(ExampleHintUIObject)),
				O("snsUI", typeof(pellaNo.UI.gtCanvas), typeof(SnsUIManager)));
			Player.RegisterScene("TopScene",
				// The avatar shown here is a FlashScene release map: it draws while the scene camera moves.
				Camera(typeof(pellaNo.Objects.SceneCamera)),
				new SceneObject("TopScene", typeof(TopSceneController)) { Setup = TopScene }.With(
					O("curtain", typeof(UnityEngine.Animation), typeof(CartenEventReceive)),
					O("curtainMesh", typeof(CartenController)),
					new SceneObject("clothChange", typeof(TopSceneCharacterMakerController))
					{
						Active = false,
						Setup = go => ItemCategory(go.GetComponent<TopSceneCharacterMakerController>()),
						Filled = go => ItemList(go.GetComponent<TopSceneCharacterMakerController>(), typeof(TopSceneCharacterMakerItemController)),
					}.With(ItemCategory())));
			Player.RegisterScene("customizeScreen",
				// The avatar shown here is a FlashScene release map: it draws while the scene camera moves.
				Camera(typeof(pellaNo.Objects.SceneCamera)),
				O("Location", typeof(pellaNo.GameSystems.Location)),
				new SceneObject("customizeScreen", typeof(CustomizationSceneController)) { Setup = DressingRoom }.With(
					new SceneObject("customize", typeof(CustomizeScreenController))
					{
						Setup = go => ItemCategory(go.GetComponent<CustomizeScreenController>()),
						Filled = go => ItemList(go.GetComponent<CustomizeScreenController>(), typeof(CustomizeContentButtonController)),
					}.With(O("greetingDialog", typeof(GreetingDialogController)), ItemCategory()),
					new SceneObject("photoBooth", typeof(PhotoBoothScreenController)) { Filled = PhotoBooth }));
			Player.RegisterScene("shopScene",
				Camera(typeof(pellaNo.Objects.SceneCamera)),
				// A location of its own (the game manager tells the shop by the current location's scene name), with
				// its picture: rewards landing here (a quest cleared by a purchase) have a scene to show in.
				O("Location", typeof(pellaNo.GameSystems.Location)),
				new SceneObject("shopScene", typeof(ShopSceneController), typeof(pellaNo.Rendering.FlashScene)) { Setup = Shop }.With(
					new SceneObject("shopScreen", typeof(ShopScreenController))
					{
						Setup = go => ItemCategory(go.GetComponent<ShopScreenController>()),
						Filled = ShopList,
					}.With(O("shopConfirmMessage", typeof(ShopConfirmMessage)), ItemCategory())));
			Player.RegisterScene("Shibuya_Building_3", Town("Shibuya_Building_3",
				// In a friend's room, the help game of a friend's party starts at the help spot.
				Room("MyRoom").With(new SceneObject("helpMarker", typeof(HelpMarker))
				{
					Setup = go =>
					{
						Set(go.GetComponent<HelpMarker>(), "roomInitializer", go.transform.parent.GetComponent<RoomInitializer>());
						go.GetComponent<HelpMarker>().projectID = "help_room";
					},
				}),
				EventSpot("party_room"),
				TaskSpot("task_host"),
				AvatarSpot("Shibuya_Building_3", "player01", false),
				AvatarSpot("Shibuya_Building_3", "npc01", true),
				TaskSpot("task_watering"),
				Entrance("toCafe", "Shibuya_Cafe_1")));
			Player.RegisterScene("TutMyRoom", Town("TutMyRoom",
				O("Room", typeof(RoomInitializer)),
				AvatarSpot("TutMyRoom", "player01", false),
				AvatarSpot("TutMyRoom", "npc01", true),
				Entrance("toRoom", "Shibuya_Building_3")));
			Player.RegisterScene("Shibuya_Cafe_1", Town("Shibuya_Cafe_1",
				AvatarSpot("Shibuya_Cafe_1", "player01", false),
				AvatarSpot("Shibuya_Cafe_1", "npc01", true),
				TaskSpot("task_serve"),
				EventSpot("date_cafe"),
				PartnerSpots(),
				Entrance("toRoom", "Shibuya_Building_3")));
			// The cafe during its regulars' event (entered from a walkway to the cafe while the event lets the
			// player in); its back button returns to the place before.
			Player.RegisterScene("Shibuya_Cafe_1_event", Town("Shibuya_Cafe_1_event",
				AvatarSpot("Shibuya_Cafe_1_event", "player01", false),
				AvatarSpot("Shibuya_Cafe_1_event", "npc01", true),
				TaskSpot("task_event_serve"),
				O("backButton", typeof(TransitionButtonController))));
			Player.RegisterScene("Seaside_Station_1", Town("Seaside_Station_1",
				AvatarSpot("Seaside_Station_1", "player01", false),
				AvatarSpot("Seaside_Station_1", "npc01", true),
				Entrance("toCafe", "Shibuya_Cafe_1")));
			Player.RegisterScene("Shibuya_Station_1", Town("Shibuya_Station_1",
				AvatarSpot("Shibuya_Station_1", "player01", false),
				Entrance("toCafe", "Shibuya_Cafe_1")));
			Player.RegisterScene("DebugTool_Avatar",
				Camera(typeof(pellaNo.Objects.SceneCamera)),
				new SceneObject("DebugTool_Avatar", typeof(veldeRex.DebugTool.DebugTool_AvatarController)) { Setup = DebugToolAvatar, Filled = DebugToolButtons }.With(
					O("avatar", typeof(pellaNo.Rendering.FlashScene)),
					O("slots", typeof(veldeRex.DebugTool.DebugTool_AvatarSlotContent)),
					O("customizations", typeof(veldeRex.DebugTool.DebugTool_AvatarCustomizeContent)),
					O("touchArea", typeof(UnityEngine.RectTransform), typeof(veldeRex.DebugTool.DebugTool_AvatarInputController)),
					// The tool's sign-in check with its connect button (shown once signed in), which runs its raw calls.
					new SceneObject("authButton", typeof(veldeRex.DebugTool.DebugTool_AhyaAuthButton))
					{
						Setup = go => go.GetComponent<veldeRex.DebugTool.DebugTool_AhyaAuthButton>().connectButton = go.transform.Find("connectButton").gameObject,
					}.With(new SceneObject("connectButton") { Active = false })));
		}
	}
}
