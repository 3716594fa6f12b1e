// The heroes' part of the scene: the hero info panel that follows a selected hero, the hero list with its sort
// dropdown and the top-bar button that opens it.
using TMPro;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        // The sort options in the order of PnHeroManager's sort cases (mood, attack, quality, level, race, health, speed,
        // crit), in the texts the scene's designer typed: the table's Chinese, which the panel translates back by it.
        static readonly string[] HeroSortOptions = { "心情", "攻击", "品质", "等级", "种族", "生命", "速度", "暴击" };

        static partial void BuildHeroes()
        {

            // The hero info panel: PnHeroInfo.init wires its buttons and pointer events and hides it by its CanvasGroup.
            var info = ui.pnHeroInfo.GetComponent<PnHeroInfo>();
            var t = info.transform;
            info.adult_bg = InfoBackground("adult_bg", t);
            info.child_bg = InfoBackground("child_bg", t);
            info.adult_content = Ui("adult_content", t);
            info.heroName = Tmp("heroName", t);
            info.heroAge = Tmp("heroAge", t);
            info.heroLevel = Tmp("heroLevel", t);
            info.heroAtk = Tmp("heroAtk", t);
            info.t_heroHp = Tmp("t_heroHp", t);
            info.heroHp = Ui("heroHp", t);
            info.heroHp.AddComponent<Slider>();
            info.heroSp = Ui("heroSp", t);
            info.heroSp.AddComponent<Slider>();
            info.heroCoin = Ui("heroCoin", t);
            info.heroCoin.AddComponent<Slider>();
            info.btn_bless = Ui("btn_bless", t).AddComponent<Button>();
            info.btn_bless.gameObject.AddComponent<Image>();
            Ui("Bg_count", info.btn_bless.transform).AddComponent<Image>();
            info.rename_input = RenameInput(t);
            info.interact_circle = Ui("interact_circle", t);
            Ui("content_interactiveArea", info.interact_circle.transform).AddComponent<Image>();
            Ui(Strings.StringTable.vqf(), info.interact_circle.transform);
            info.specialAbilityIcon_prefab = Resources.Load<GameObject>("Prefabs/UI/HeroAbilityIcon");
            info.gene_icon_prefab = Resources.Load<GameObject>("Prefabs/UI/HeroGeneIcon");
            Player.KeepNull(info, "cur_hero", "debug_hero", "uiElement");

            // The hero list: its rows come from the BarHeroManager prefab; the top bar's button opens and closes it.
            var list = sceneUI.Find("pnHeroManager").GetComponent<PnHeroManager>();
            list.pn_heroManager = list.gameObject;
            list.item = Resources.Load<GameObject>("Prefabs/UI/BarHeroManager");
            list.main_bg = Ui("main_bg", list.transform).transform;
            list.dropdown_sort = Ui("dropdown_sort", list.transform).AddComponent<TMP_Dropdown>();
            foreach (var option in HeroSortOptions) list.dropdown_sort.options.Add(new TMP_Dropdown.OptionData(option));
            Tmp("Label", list.dropdown_sort.transform);
            list.btn_sort = Ui("btn_sort", list.transform).AddComponent<Button>();
            Ui("image_icon", list.btn_sort.transform).AddComponent<Image>();
            var open = Ui("btn_heroList", ui.uISceneTop.transform).AddComponent<Button>();
            open.gameObject.AddComponent<InfoMouseEvent>();
            open.onClick.AddListener(list.TogglePanel);
        }

        static GameObject Tmp(string name, Transform parent)
        {
            var go = Ui(name, parent);
            go.AddComponent<TextMeshProUGUI>();
            return go;
        }

        // The info panel's background: hovered and pressed (to grab the hero), tinted by the hero's quality.
        static GameObject InfoBackground(string name, Transform parent)
        {
            var bg = Ui(name, parent);
            bg.AddComponent<InfoMouseEvent>();
            foreach (var child in new[] { "Image_NodeBG", "Image_bg", Strings.StringTable.vny() }) Ui(child, bg.transform).AddComponent<Image>();
            return bg;
        }

        // The name field that the rename button shows: the new name is taken when the edit ends.
        static GameObject RenameInput(Transform parent)
        {
            var go = Ui("rename_input", parent);
            go.AddComponent<RenameController>().nameInputField = Ui("nameInputField", go.transform).AddComponent<TMP_InputField>();
            go.SetActive(false);
            return go;
        }
    }
}
