// Builds the scene that Unity would load for this game: the objects and components that the scene file lists,
// wired as the inspector wires them. Registered with the host so that SceneManager.LoadScene builds it again.
// Engine-typed fields left unset get blank placeholders from the engine stand-in; fields that hold the game's own
// components, and runtime references that the scene leaves None, are set here.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        public const string SceneName = "GameScene";

        // What the area parts of the builder (SceneBuilder.*.cs) wire into.
        static MainController main;
        static UIController ui;
        static Transform town, sceneUI, canvasUI;

        // The area parts: each adds and wires what its classes need.
        static partial void BuildTown();
        static partial void BuildHeroes();
        static partial void BuildMonsters();
        static partial void BuildBuildings();
        static partial void BuildCombat();
        static partial void BuildSaveAndTutorial();
        static partial void BuildItemsAndAudio();

        // Registers the scene and loads it, as the player does at launch.
        public static void Start()
        {
            Player.RegisterScene(SceneName, Build);
            Player.LoadScene(SceneName);
        }

        static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component =>
            Obj(name, parent, x, y).AddComponent<T>();

        static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject Panel<T>(string name, Transform parent) where T : Component
        {
            var go = Ui(name, parent);
            go.AddComponent<T>();
            return go;
        }

        // A DOTweenAnimation that the code plays by id on this object: a short bounce of its scale.
        static DG.Tweening.DOTweenAnimation Tween(GameObject go, string id)
        {
            var t = go.AddComponent<DG.Tweening.DOTweenAnimation>();
            t.id = id;
            t.animationType = DG.Tweening.Core.DOTweenAnimationType.Scale;
            t.endValueV3 = new Vector3(1.1f, 1.1f, 1f);
            t.duration = 0.1f;
            t.loops = 2;
            t.loopType = DG.Tweening.LoopType.Yoyo;
            t.autoPlay = t.autoKill = false;
            return t;
        }

        static T Button<T>(string name, Transform parent) where T : Component
        {
            var go = Ui(name, parent);
            go.AddComponent<Button>();
            go.AddComponent<InfoMouseEvent>();
            return go.AddComponent<T>();
        }

        public static void Build()
        {
            // The project's physics setting: the world is measured in pixels.
            Physics.gravity = new Vector3(0f, -1000f, 0f);

            // The window position the game saves when the player moves its view or changes the resolution: a run
            // without it, or with the view saved at (0,0), places the view at the Windows taskbar through user32,
            // which this machine lacks.
            if (PlayerPrefs.GetFloat("GameViewPosX") == 0f && PlayerPrefs.GetFloat("GameViewPosY") == 0f) { PlayerPrefs.SetFloat("GameViewPosX", 0f); PlayerPrefs.SetFloat("GameViewPosY", 1f); }

            // Cameras: the UI camera and the camera that renders the town into the render texture.
            var uiCamera = Add<Camera>("UICamera");
            uiCamera.transform.position = new Vector3(0f, 0f, -10f);
            uiCamera.orthographicSize = Screen.height / 2f;
            uiCamera.gameObject.AddComponent<PixelPerfectCamera>();
            var objectsCamera = Obj("ObjectsCamera");
            objectsCamera.tag = "MainCamera";
            objectsCamera.transform.position = new Vector3(0f, 0f, -10f);
            objectsCamera.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
            var pixel = objectsCamera.AddComponent<PixelPerfectCamera>();
            pixel.refResolutionX = Screen.width;
            pixel.refResolutionY = Screen.height;
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The UI canvas.
            var canvasGo = Ui("Canvas", null);
            var canvas = canvasGo.AddComponent<Canvas>();
            ((RectTransform)canvasGo.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvasGo.AddComponent<GraphicRaycaster>();
            var renderTexture = Ui("RenderTexture", canvasGo.transform);
            renderTexture.AddComponent<RawImage>();
            canvasUI = canvasGo.transform;
            sceneUI = Ui("SceneUI", canvasGo.transform).transform;
            var sceneHandle = Ui("SceneHandle", canvasGo.transform);

            // The town.
            var gameScene = Obj("GameScene");
            town = gameScene.transform;
            // The ground's position is its surface, where units stand (a unit held by the mouse is kept above it).
            var ground = Obj("Ground", town);
            ground.tag = "Ground";
            var groundBox = ground.AddComponent<BoxCollider>();
            // It reaches far past the walls: a unit thrown out lands on it, and WallAutoAdapter brings it back in.
            groundBox.size = new Vector3(20000f, 40f, 200f);
            groundBox.center = new Vector3(0f, -20f, 0f);
            var plots = Obj("Buildings", town).transform;
            for (int i = 2; i <= 29; i++) Obj("plot_" + i, plots, -900f + i * 60f, 0f);
            foreach (var name in new[] { "Arch", "Heros", "character", "monsters", "decorate", "EggContainer", "EggSpawnZone", "BulletPool", "BulletContainer", "Canvas" })
                Obj(name, town);
            Obj("building", Obj("Vfx", town).transform);
            Obj("decorates", town.Find("Vfx"));
            Obj("anchor", town.Find("Vfx"));
            var genMonsterPos = Obj("genMonsterPos", town).transform;
            Obj("left", genMonsterPos, -800f, 0f);
            Obj("right", genMonsterPos, 800f, 0f);
            var walls = Add<WallAutoAdapter>("Walls", town);
            walls.Wall_L = Obj("Wall_L", walls.transform, -950f, 0f);
            walls.Wall_R = Obj("Wall_R", walls.transform, 950f, 0f);
            var patrolMark = Obj("patrolMark", town);
            patrolMark.AddComponent<SpriteRenderer>();

            // The altar, in the middle of the town.
            var altarGo = Obj("Altar", town, 0f, 0f);
            // Heroes and monsters walk past the altar: its collider only catches the mouse and what is dropped on it.
            var altarBox = altarGo.AddComponent<BoxCollider>();
            altarBox.size = new Vector3(120f, 160f, 50f);
            altarBox.isTrigger = true;
            var altar = altarGo.AddComponent<AltarController>();
            var altarTrans = Obj("altarTrans", altarGo.transform);
            altarTrans.AddComponent<Animator>();
            var altarImg = Obj("AltarImg", altarTrans.transform);
            altarImg.AddComponent<SpriteRenderer>();
            // The click's smoke bounce (wired in the inspector): when it ends, the altar panel shows the altar's state anew.
            Tween(altarImg, "fx_smoke").onComplete.AddListener(altar.OnClickAltar_Animation_Complete);
            Tween(altarImg, "fx_gout_blackdragondemon_gather");
            Obj("faction_3_lv2_skin_img", altarTrans.transform).AddComponent<SpriteRenderer>();
            Obj("faction_3_lv2_img", altarGo.transform).AddComponent<SpriteRenderer>();
            altar.altarTrans = altarTrans.transform;
            altar.current_altar_animator = altarTrans.GetComponent<Animator>();
            altar.summon_anchor = Obj("summon_anchor", altarGo.transform, 0f, 40f);
            altar.spawn_point = Obj("spawn_point", altarGo.transform, 0f, 0f);
            altar.h1_anchor = Obj("h1_anchor", altarGo.transform, -30f, 60f);
            altar.h2_anchor = Obj("h2_anchor", altarGo.transform, 30f, 60f);
            foreach (var bell in new[] { "fx_lightning_l", "fx_lightning_r", "bellLeft", "bellRight" })
                Obj(bell, altarGo.transform).AddComponent<Animator>();
            altar.fx_lightning_l = altarGo.transform.Find("fx_lightning_l").gameObject;
            altar.fx_lightning_r = altarGo.transform.Find("fx_lightning_r").gameObject;
            altar.bellLeft = altarGo.transform.Find("bellLeft").gameObject;
            altar.bellRight = altarGo.transform.Find("bellRight").gameObject;
            altar.boss_summon_progress = Obj("boss_summon_progress", altarGo.transform);
            altar.boss_summon_progress.AddComponent<SpriteRenderer>();
            Player.KeepNull(altar, "hero1", "hero2");

            // The DLC check and the game clock start before MainController, which asks the one and restores the saved
            // play time into the other while resolving the save slot (the project's script execution order).
            var dlcChecker = Add<DLCChecker>("DLCChecker");
            Add<GameTime>("GameTime");

            // MainController's object, with the managers that its Start fetches and never adds.
            var mainGo = Obj("MainController");
            ui = mainGo.AddComponent<UIController>();
            var townMng = mainGo.AddComponent<TownMng>();
            townMng.altar = altarGo;
            townMng.genMonsterPos = genMonsterPos;
            foreach (var popup in new[] { "add_honor_prefab", "add_coin_prefab", "add_gem_prefab" })
                Ui(popup, sceneUI).AddComponent<TMPro.TextMeshProUGUI>();
            townMng.add_honor_prefab = sceneUI.Find("add_honor_prefab").gameObject;
            townMng.add_coin_prefab = sceneUI.Find("add_coin_prefab").gameObject;
            townMng.add_gem_prefab = sceneUI.Find("add_gem_prefab").gameObject;
            Player.KeepNull(townMng, "crystal", "goblinThief", "foxMerchant");
            var fx = mainGo.AddComponent<FXController>();
            fx.FXTransform = Obj("FX", town);
            main = mainGo.AddComponent<MainController>();
            // The inspector's debug checkboxes, ticked in a developer's build: the setting GAME_DEBUG_MODE=1 (README).
            main.isDebugMode = main.isOpenDebugMode = System.Environment.GetEnvironmentVariable("GAME_DEBUG_MODE") == "1";
            main.UICamera = uiCamera.gameObject;
            main.ObjectsCamera = objectsCamera;
            main.RenderTexture = renderTexture;
            main.canvas = canvas;
            main.GameScene = gameScene;
            main.sceneCameraGobj = objectsCamera;
            main.patrolMark = patrolMark;
            main.wallAutoAdapter = walls;
            main.weaponPoolGobj = Obj("WeaponPool");
            main.activityEventGobj = Obj("ActivityEvent");
            main.titleGobj = Ui("Title", canvasGo.transform);
            var resolution = Add<ResolutionChange>("ResolutionChange");
            resolution.gameObject.AddComponent<TaskbarHeight>();
            resolution.UICamera = uiCamera.gameObject;
            resolution.ObjectsCamera = objectsCamera;
            resolution.Canvas = canvasGo;
            resolution.rawImage = renderTexture;
            main.resolutionChange = resolution;
            var sun = Ui("BtnSun", canvasGo.transform).AddComponent<BtnSun>();
            sun.gameObject.AddComponent<Image>();
            sun.RawImage = renderTexture;
            sun.SceneHandle = sceneHandle;
            sun.btn_coin = Ui("btn_coin", sun.transform);
            sun.btn_coin.AddComponent<Button>();
            sun.btn_coin.AddComponent<InfoMouseEvent>();
            main.btnSun = sun;
            main.dLC_Checker = dlcChecker;

            // The UI panels that UIController hands out.
            ui.SceneUI = sceneUI.gameObject;
            ui.SceneHandle = sceneHandle;
            ui.uISceneTop = Panel<UISceneTop>("uISceneTop", sceneUI);
            ui.pnResource = Panel<PnResource>("pnResource", sceneUI);
            ui.uIMainMenu = Panel<UIMainMenu>("uIMainMenu", sceneUI);
            var menu = ui.uIMainMenu.GetComponent<UIMainMenu>();
            Tween(ui.uIMainMenu, "menu_open");
            menu.t_title = Ui("t_title", menu.transform);
            menu.t_title.AddComponent<TMPro.TextMeshProUGUI>();
            ui.pnAltarTalk = Panel<PnAltarTalk>("pnAltarTalk", sceneUI);
            ui.ScreenGuidArrow = Panel<SceneGuidArrow>("ScreenGuidArrow", sceneUI);
            ui.UIMagic = Panel<UIMagic>("UIMagic", sceneUI);
            ui.pnMonster = Panel<PnMonster>("pnMonster", sceneUI);
            ui.pnCodex = Panel<PnCodex>("pnCodex", sceneUI);
            ui.pnCodex.GetComponent<PnCodex>().codexUnitPrefab = Resources.Load<GameObject>("Prefabs/UI/BarCodexUnit").GetComponent<BarCodexUnit>();
            ui.pnSetting = Panel<PnSetting>("pnSetting", sceneUI);
            ui.pnGuild = Panel<PnGuild>("pnGuild", sceneUI);
            ui.pnStats = Panel<PnStats>("pnStats", sceneUI);
            ui.pnDecorate = Panel<PnDecorate>("pnDecorate", sceneUI);
            ui.pnInventory = Panel<PnInventory>("pnInventory", sceneUI);
            ui.pnInventory.GetComponent<PnInventory>().inventory_item_prefab = Resources.Load<GameObject>("Prefabs/UI/BarInventoryItem");
            ui.pnDebug = Panel<DebugController>("pnDebug", sceneUI);
            ui.pnPopupComfirm = Panel<PnPopupComfirm>("pnPopupComfirm", sceneUI);
            var icon = Ui("icon", ui.pnPopupComfirm.transform);
            icon.AddComponent<Image>();
            ui.pnPopupComfirm.GetComponent<PnPopupComfirm>().icon = icon;
            ui.pnGeneralInfo = Panel<PnGeneralInfo>("pnGeneralInfo", sceneUI);
            ui.pnHeroInfo = Panel<PnHeroInfo>("pnHeroInfo", sceneUI);
            ui.pnAltar = Panel<PnAltarDefault>("pnAltar", sceneUI);
            var altarPanel = ui.pnAltar.GetComponent<PnAltarDefault>();
            altarPanel.LevelUp_Button = Button<BtnAltarUpgrade>("LevelUp_Button", ui.pnAltar.transform).gameObject;
            altarPanel.HeroJoin_Button = Button<BtnAltarHeroJoin>("HeroJoin_Button", ui.pnAltar.transform).gameObject;
            altarPanel.HeroSettle_Button = Button<BtnAltarHeroSettle>("HeroSettle_Button", ui.pnAltar.transform).gameObject;
            ui.pnAltarRite = Panel<PnAltarRite>("pnAltarRite", sceneUI);
            ui.pnAltarVisitInfo = Panel<PnAltarVisitInfo>("pnAltarVisitInfo", sceneUI);
            ui.pnAltarLvupInfo = Panel<PnAltarLvupInfo>("pnAltarLvupInfo", sceneUI);
            ui.pnAltarJoinInfo = Panel<PnAltarJoinInfo>("pnAltarJoinInfo", sceneUI);
            ui.pnCreateEggInfo = Panel<PnCreateEggInfo>("pnCreateEggInfo", sceneUI);
            ui.pnEggInfo = Panel<PnEggInfo>("pnEggInfo", sceneUI);
            ui.pnEggInfo.GetComponent<PnEggInfo>().btn_hatch = Button<BtnEggHatch>("btn_hatch", ui.pnEggInfo.transform);
            ui.pnEggHatchInfo = Panel<PnEggHatchInfo>("pnEggHatchInfo", sceneUI);
            ui.pnBuilding = Panel<PnBuildingDefault>("pnBuilding", sceneUI);
            var buildingPanel = ui.pnBuilding.GetComponent<PnBuildingDefault>();
            buildingPanel.btn_upgrade = Button<BtnBuildingUpgrade>("btn_upgrade", ui.pnBuilding.transform);
            buildingPanel.btn_replace = Button<BtnBuildingReplace>("btn_replace", ui.pnBuilding.transform);
            ui.pnBuild = Panel<PnBuild>("pnBuild", sceneUI);
            ui.pnBuildingInfo = Panel<PnBuildingInfo>("pnBuildingInfo", sceneUI);
            ui.pnBuildingPortrait = Panel<PnBuildingPortrait>("pnBuildingPortrait", sceneUI);
            var portrait = ui.pnBuildingPortrait.GetComponent<PnBuildingPortrait>();
            portrait.Resident_prefab = Ui("Resident_prefab", portrait.transform);
            portrait.Resident_prefab.AddComponent<BtnPortrait>();
            portrait.Resident_prefab.SetActive(false);
            ui.pnBuildingPortrait.SetActive(false);
            ui.pnDecorateDefault = Panel<PnDecorateDefault>("pnDecorateDefault", sceneUI);
            ui.pnDecorateInfo = Panel<PnDecorateInfo>("pnDecorateInfo", sceneUI);
            ui.pnDecorateLvupInfo = Panel<PnDecorateLvupInfo>("pnDecorateLvupInfo", sceneUI);
            ui.pnTownBuffCard = Panel<PnTownBuffCard>("pnTownBuffCard", sceneUI);
            ui.pnTombInfo = Panel<PnTombInfo>("pnTombInfo", sceneUI);
            ui.pnItemInfo = Panel<PnItemInfo>("pnItemInfo", sceneUI);
            ui.pnLockInfo = Panel<PnLockInfo>("pnLockInfo", sceneUI);
            ui.pnDropInfo = Panel<PnDropInfo>("pnDropInfo", sceneUI);
            ui.pnMonsterInfo = Panel<PnMonsterInfo>("pnMonsterInfo", sceneUI);
            ui.pnCostInfo = Panel<PnCostInfo>("pnCostInfo", sceneUI);
            ui.pnCodexInfo = Panel<PnCodexInfo>("pnCodexInfo", sceneUI);

            // The settings panel's volume sliders, save slots, language list and altar-skin row.
            var setting = ui.pnSetting.GetComponent<PnSetting>();
            setting.sliderMusic = Ui("sliderMusic", ui.pnSetting.transform).AddComponent<Slider>();
            Ui("t_music", setting.sliderMusic.transform).AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<I18N_Text>().id = "setting_music";
            setting.sliderSFX = Ui("sliderSFX", ui.pnSetting.transform).AddComponent<Slider>();
            Ui("t_sfx", setting.sliderSFX.transform).AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<I18N_Text>().id = "setting_sfx";
            setting.PnSaveData = Panel<PnSaveData>("PnSaveData", ui.pnSetting.transform);
            for (int slot = 0; slot < 3; slot++) Panel<BtnSave>("BtnSave" + slot, setting.PnSaveData.transform);
            setting.languageDropdown = Panel<DropDown_I18N>("languageDropdown", ui.pnSetting.transform);
            var languages = setting.languageDropdown.AddComponent<TMPro.TMP_Dropdown>();
            foreach (var language in System.Enum.GetNames(typeof(Language))) languages.options.Add(new TMPro.TMP_Dropdown.OptionData(language));
            setting.languageDropdown.GetComponent<DropDown_I18N>().dropdown = languages;
            Ui("t_language", ui.pnSetting.transform).AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<I18N_Text>().id = "setting_language";
            setting.toggleDevSupportAltarSkin = Ui("toggleDevSupportAltarSkin", Ui("AltarSkinRow", ui.pnSetting.transform).transform).AddComponent<Toggle>();

            // Scene-level managers that others find.
            Add<AudioManager>("AudioManager").sfxRegistry = Resources.Load<SFXRegistry>("Audio/SFXRegistry");
            Add<AudioSourcePool>("AudioSourcePool");
            Add<UIButtonClickSoundInjector>("UIButtonClickSoundInjector");
            var steam = Obj("SteamAchievementMng");
            steam.AddComponent<SteamAch>();
            steam.AddComponent<SteamAchievementTracker>();
            steam.AddComponent<SteamAchievementMng>();
            Add<UpdateManager>("UpdateManager");
            Add<ObjectPoolManager>("ObjectPoolManager");
            Add<DPSManager>("DPSManager");
            Add<DamageTextManager>("DamageTextManager");
            Add<UnlockConditionMng>("UnlockConditionMng");
            Add<RedDotManager>("RedDotManager");
            Add<ResourceCacheManager>("ResourceCacheManager");
            Add<HeroFormationManager>("HeroFormationManager");
            Panel<PnHeroManager>("pnHeroManager", sceneUI);
            var tutorial = Add<TutorialInitializer>("Tutorial");
            tutorial.altarTalkPanel = ui.pnAltarTalk.GetComponent<PnAltarTalk>();
            main.tutorialGobj = tutorial.gameObject;

            BuildTown();
            BuildHeroes();
            BuildMonsters();
            BuildBuildings();
            BuildCombat();
            BuildSaveAndTutorial();
            BuildItemsAndAudio();

            // Panels start hidden, as in the scene file; the game opens them. The resource bar and the rite board over the
            // altar (which shows its parts itself) stay.
            foreach (Transform panel in sceneUI)
                if (panel.name.StartsWith("pn") && panel.name != "pnResource" && panel.name != "pnAltarRite") panel.gameObject.SetActive(false);
        }
    }
}
