// The monsters' part of the scene: the monster shop panel (generator, auto slots, difficulty, the purchase cards and
// the panels a card opens on hover), the main menu's ticket counter, and the HP-bar templates that the code
// instantiates for a boss and for the crystal.
using TMPro;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        // The monsters the shop sells, one purchase bar each.
        static readonly string[] ShopMonsters = { "GreenSlime", "Goblin", "Skeleton", "Wolf", "13" };

        static partial void BuildMonsters()
        {
            // In Unity these fields reference prefab assets: the code instantiates them under SceneUI.
            ui.barBossHp = Resources.Load<GameObject>("Prefabs/UI/BarBossHp");
            ui.barCrystalHp = Resources.Load<GameObject>("Prefabs/UI/BarCrystalHp");

            // The main menu's ticket counter that follows the mouse while a bought monster waits to be placed.
            var menu = ui.uIMainMenu.GetComponent<UIMainMenu>();
            menu.summon_num = Ui("summon_num", menu.transform);
            Player.KeepNull(menu.summon_num.AddComponent<SummomNum>(), "fx_mouse_follow_obj");
            menu.summon_num.SetActive(false);

            var shop = ui.pnMonster.GetComponent<PnMonster>();
            var t = shop.transform;
            shop.Content = Ui("Content", t).transform;
            foreach (var id in ShopMonsters) PurchaseBar(id, shop.Content);
            shop.GenProgress = Ui("GenProgress", t).AddComponent<Slider>();
            shop.GenCountTotal = Ui("GenCountTotal", t);
            shop.GenCountTotal.AddComponent<TextMeshProUGUI>();
            shop.GenCountRemain = Ui("GenCountRemain", t);
            shop.GenCountRemain.AddComponent<TextMeshProUGUI>();
            shop.btnLevelUp = Ui("btnLevelUp", t).AddComponent<Button>();
            shop.btnLevelUp.gameObject.AddComponent<InfoMouseEvent>();
            shop.toggle_auto = Ui("toggle_auto", t).AddComponent<Toggle>();
            shop.toggle_auto.gameObject.AddComponent<InfoMouseEvent>();
            Ui("Img_On", shop.toggle_auto.transform).AddComponent<Image>();
            shop.slots = Ui("slots", t);
            shop.GenSlots = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                var slot = Ui("GenSlot" + i, shop.slots.transform);
                Ui("monster", Ui("Mask", slot.transform).transform).AddComponent<Image>();
                Ui("Img_Bg_OutRing", slot.transform).AddComponent<Image>();
                int index = i;    // a click on a filled slot empties it (the slot button's persistent listener)
                slot.AddComponent<Button>().onClick.AddListener(() => shop.RemoveMonsterFromSlot(index));
                shop.GenSlots[i] = slot;
            }
            shop.gen_manual = Ui("gen_manual", t);
            shop.gen_manual.AddComponent<InfoMouseEvent>();
            shop.btn_clear = Ui("btn_clear", t).AddComponent<Button>();
            shop.btn_dif_up = Ui("btn_dif_up", t).AddComponent<Button>();
            shop.btn_dif_down = Ui("btn_dif_down", t).AddComponent<Button>();
            shop.txt_dif_level = Ui("txt_dif_level", t).AddComponent<TextMeshProUGUI>();
            shop.bg_dif = Ui("bg_dif", t);
            shop.bg_dif.AddComponent<InfoMouseEvent>();
            shop.debug_gen_add_btn = Ui("debug_gen_add_btn", t);
            shop.debug_gen_add_btn.AddComponent<Button>();
            CardInfoPanels();
        }

        // The panels that a card opens while the mouse is on it: its unlock condition, or its drops.
        static void CardInfoPanels()
        {
            var lockInfo = ui.pnLockInfo.GetComponent<PnLockInfo>();
            lockInfo.t_desc = Ui("t_desc", lockInfo.transform);
            lockInfo.t_desc.AddComponent<TextMeshProUGUI>();
            lockInfo.slider = Ui("slider", lockInfo.transform);
            lockInfo.slider.AddComponent<Slider>();
            var dropInfo = ui.pnDropInfo.GetComponent<PnDropInfo>();
            dropInfo.t_monster_name = Ui("t_monster_name", dropInfo.transform);
            dropInfo.t_monster_name.AddComponent<TextMeshProUGUI>();
            dropInfo.t_drop_coin = Ui("t_drop_coin", dropInfo.transform);
            dropInfo.t_drop_coin.AddComponent<TextMeshProUGUI>();
            dropInfo.maincontent = dropInfo.transform;
            dropInfo.content = Ui("content", dropInfo.transform).transform;
            // the row template (a prefab asset in Unity): kept under an inactive holder, its copies go into content
            var templates = Ui("templates", dropInfo.transform);
            templates.SetActive(false);
            dropInfo.iteminfo_prefab = Ui("iteminfo", templates.transform);
            Ui("Item_title", dropInfo.iteminfo_prefab.transform).AddComponent<TextMeshProUGUI>();
            Ui("Item_icon", dropInfo.iteminfo_prefab.transform).AddComponent<Image>();
            Ui("item_drop", dropInfo.iteminfo_prefab.transform).AddComponent<TextMeshProUGUI>();
        }

        // A monster card: clicking it (the Button's persistent listener) unlocks, buys or slots the monster.
        static void PurchaseBar(string monsterId, Transform parent)
        {
            var go = Ui("bar_" + monsterId, parent);
            var button = go.AddComponent<Button>();
            go.AddComponent<InfoMouseEvent>();
            var bar = go.AddComponent<BarMonsterPurchase>();
            bar.monster_id = monsterId;
            bar.img_monster = Ui("img_monster", go.transform);
            bar.img_monster.AddComponent<Image>();
            foreach (var name in new[] { "tps_lock_icon", "img_monsterMask", "img_mark" }) Ui(name, bar.img_monster.transform);
            bar.monster_cost = Ui("monster_cost", go.transform);
            bar.monster_cost.AddComponent<TextMeshProUGUI>();
            bar.red_point = Ui("red_point", go.transform);
            button.onClick.AddListener(bar.OnClick);
        }
    }
}
