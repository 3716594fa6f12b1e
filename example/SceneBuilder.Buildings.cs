// The buildings part of the scene: what buildings, decorations, the altar and eggs need beyond the core scene.
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildBuildings()
        {
            // The construction panel over a building: its progress bar and the time left.
            var build = ui.pnBuild.GetComponent<PnBuild>();
            build.Slider = Ui("Slider", build.transform);
            build.Slider.AddComponent<Slider>();
            build.Text = Ui("Text", build.transform);
            build.Text.AddComponent<TMPro.TextMeshProUGUI>();

            // The tomb's info panel: its two tinted backgrounds, the hero's texts and the gene icons.
            var tombInfo = ui.pnTombInfo.GetComponent<PnTombInfo>();
            tombInfo.child_bg = Ui("child_bg", tombInfo.transform);
            Ui("Bg上", tombInfo.child_bg.transform).AddComponent<Image>();
            Ui("Bg下", tombInfo.child_bg.transform).AddComponent<Image>();
            tombInfo.heroName = Ui("heroName", tombInfo.transform);
            tombInfo.heroAge = Ui("heroAge", tombInfo.transform);
            tombInfo.heroLevel = Ui("heroLevel", tombInfo.transform);
            tombInfo.heroAtk = Ui("heroAtk", tombInfo.transform);
            foreach (var text in new[] { tombInfo.heroName, tombInfo.heroAge, tombInfo.heroLevel, tombInfo.heroAtk }) text.AddComponent<TMPro.TextMeshProUGUI>();
            tombInfo.gene_icon_prefab = Resources.Load<GameObject>("Prefabs/UI/HeroGeneIcon");

            // The portrait panel is a template: each building gets its own copy, bound to it at run time.
            Player.KeepNull(ui.pnBuildingPortrait.GetComponent<PnBuildingPortrait>(), "building");

            // A resident's portrait over a building: the picture (hover, press), its level and its hp.
            var resident = ui.pnBuildingPortrait.GetComponent<PnBuildingPortrait>().Resident_prefab.GetComponent<BtnPortrait>();
            resident.img = Ui("img", resident.transform);
            resident.img.AddComponent<Image>();
            resident.img.AddComponent<InfoMouseEvent>();
            resident.quality_frame = Ui("quality_frame", resident.transform);
            resident.quality_frame.AddComponent<Image>();
            resident.lv = Ui("lv", resident.transform);
            resident.lv.AddComponent<TMPro.TextMeshProUGUI>();
            resident.hp_slider_gobj = Ui("hp_slider", resident.transform);
            resident.hp_slider_gobj.AddComponent<Slider>();

            // The altar menu's build button (wired in the inspector): a new building follows the mouse until a click places it.
            var altar = town.Find("Altar").GetComponent<AltarController>();
            Ui("BuildNewBuilding_Button", ui.pnAltar.transform).AddComponent<Button>().onClick.AddListener(altar.OnClickBuildNewBuilding);

            // The decoration list (a menu tab): a bar per decoration from its prefab, the capacity upgrade and its use.
            var decorate = ui.pnDecorate.GetComponent<PnDecorate>();
            decorate.barDecoratePrefab = Resources.Load<GameObject>("Prefabs/UI/BarDecorate");
            decorate.content = Ui("content", decorate.transform).transform;
            decorate.lvup_btn = BButton("lvup_btn", decorate.transform);
            decorate.t_consume = BText("t_consume", decorate.transform).GetComponent<TMPro.TextMeshProUGUI>();
            decorate.t_consume.gameObject.AddComponent<InfoMouseEvent>();

            // The menu over a placed decoration: level up, move, recycle, its info, the tax station's goblin, the timer,
            // the bar's residents and the backpack's egg toggle.
            var menu = ui.pnDecorateDefault.GetComponent<PnDecorateDefault>();
            var mt = menu.transform;
            menu.LevelUp_Button = BButton("LevelUp_Button", mt);
            menu.Replace_Button = BButton("Replace_Button", mt);
            menu.Recycle_Button = BButton("Recycle_Button", mt);
            menu.btn_info = BButton("btn_info", mt).GetComponent<Button>();
            menu.t_name = BText("t_name", mt);
            menu.timer_text = BText("timer_text", Ui("timer", mt).transform).GetComponent<TMPro.TextMeshProUGUI>();
            menu.img_goblin = Ui("img_goblin", mt);
            menu.img_goblin.AddComponent<Image>();
            menu.coin_slider = Ui("coin_slider", mt);
            menu.coin_slider.AddComponent<Slider>();
            menu.egg_join = Ui("egg_join", mt);
            menu.toggle_egg_join = Ui("toggle_egg_join", menu.egg_join.transform).AddComponent<Toggle>();
            menu.egg_hint = Ui("egg_hint", mt);
            menu.img_egg_hint = Ui("img_egg_hint", menu.egg_hint.transform);
            menu.img_egg_hint.AddComponent<InfoMouseEvent>();
            menu.init();    // its hover texts and the egg toggle, as the scene wires them
            menu.Resident_ScrollVeiw = Ui("Resident_ScrollVeiw", mt);
            menu.Resident_Content = Ui("Resident_Content", menu.Resident_ScrollVeiw.transform);
            menu.Resident_prefab = Ui("Resident_prefab", mt);
            var seat = menu.Resident_prefab.AddComponent<BtnPortraitBar>();
            seat.img = Ui("img", seat.transform);
            seat.img.AddComponent<Image>();
            seat.img.AddComponent<InfoMouseEvent>();
            seat.quality_frame = Ui("quality_frame", seat.transform);
            seat.quality_frame.AddComponent<Image>();
            seat.levelLabelObject = BText("lv", seat.transform);
            menu.Resident_prefab.SetActive(false);
            menu.btn_debug_cd_finish = BButton("btn_debug_cd_finish", mt);
            menu.btn_debug_cd_finish.GetComponent<Button>().onClick.AddListener(menu.OnBtnDebugCDFinish);
            Player.KeepNull(menu, "building");

            // The town-buff card panel (a card hovered): each buff's name and description, the duration in its frame.
            var card = ui.pnTownBuffCard.GetComponent<PnTownBuffCard>();
            TMPro.TextMeshProUGUI CardText(string name, Transform parent) => BText(name, parent).GetComponent<TMPro.TextMeshProUGUI>();
            card.t_name1 = CardText("t_name1", card.transform);
            card.t_desc1 = CardText("t_desc1", card.transform);
            card.t_name2 = CardText("t_name2", card.transform);
            card.t_desc2 = CardText("t_desc2", card.transform);
            card.duration_obj = Ui("duration_obj", card.transform);
            card.t_duration = CardText("t_duration", card.duration_obj.transform);

            // The tooltips: a decoration's info and its level-up cost, each with its required items.
            var info = ui.pnDecorateInfo.GetComponent<PnDecorateInfo>();
            foreach (var name in new[] { "t_desc", "t_lock_desc", "t_name", "t_titlename", "LevelLabel", "t_coin_require", "t_coin_current" })
                typeof(PnDecorateInfo).GetField(name).SetValue(info, BText(name, info.transform));
            info.require_item_prefab = Ui("require_item_prefab", info.transform);
            info.require_item_prefab.AddComponent<BarDecorateRequireItem>();
            info.require_item_prefab.SetActive(false);
            var lvup = ui.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>();
            lvup.LevelUpText = BText("LevelUpText", lvup.transform);
            lvup.t_coin_require = BText("t_coin_require", lvup.transform);
            lvup.t_coin_current = BText("t_coin_current", lvup.transform);
            lvup.require_item_prefab = info.require_item_prefab;


            // The rite button over the altar, shown while two heroes stand on it.
            ui.BtnCreateEgg = Button<BtnCreateEgg>("BtnCreateEgg", sceneUI).gameObject;
            ui.BtnCreateEgg.SetActive(false);

            // The rite board over the altar (it shows and hides its parts itself): the rites left inside ritecount, the
            // cooldown's time inside timecount, and the debug button that ends the cooldown.
            var rite = ui.pnAltarRite.GetComponent<PnAltarRite>();
            rite.ritecount = Ui("ritecount", rite.transform);
            rite.ritecount_text = BText("ritecount_text", rite.ritecount.transform).GetComponent<TMPro.TextMeshProUGUI>();
            rite.timecount = Ui("timecount", rite.transform);
            rite.time_text = BText("time_text", rite.timecount.transform);
            rite.btn_debug_cd_finish = Ui("btn_debug_cd_finish", rite.transform);
            rite.btn_debug_cd_finish.AddComponent<Button>().onClick.AddListener(rite.CDFinish);
        }

        static GameObject BText(string name, Transform parent)
        {
            var go = Ui(name, parent);
            go.AddComponent<TMPro.TextMeshProUGUI>();
            return go;
        }

        // A button with its hover events.
        static GameObject BButton(string name, Transform parent)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<InfoMouseEvent>();
            return go;
        }
    }
}
