// The combat part of the scene: the magic manager and the GameScene child that spells land in, the magic tower's
// cast UI (UIMagic: the arrow that follows the mouse and the range circle) and the DPS panel.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildCombat()
        {
            // MagicManager loads the six spell prefabs and casts them into GameScene/Magic, at the monsters' height.
            Add<MagicManager>("MagicManager");
            Obj("Magic", town, 0f, 0f);

            // UIMagic: the arrow (its child "arrow" turns red out of the tower's reach) and the range circle.
            var magic = ui.UIMagic.GetComponent<UIMagic>();
            magic.magic_arrow = Ui("magic_arrow", magic.transform);
            Ui("arrow", magic.magic_arrow.transform).AddComponent<Image>();
            magic.magic_arrow.SetActive(false);
            magic.magic_range = Ui("magic_range", magic.transform);
            magic.magic_range.AddComponent<UICircleRenderer>();
            magic.magic_range.SetActive(false);
            UnityEngine.Host.Player.KeepNull(magic, "decorate_magic_tower", "fx_mouse_follow_obj", "fxUIMagicField");

            // The DPS panel: current, average, total and max DPS, fight time, the bar chart and its two buttons.
            var dps = Panel<DPSDisplay>("DPSDisplay", sceneUI).GetComponent<DPSDisplay>();
            dps.text_current_dps = Ui("text_current_dps", dps.transform).AddComponent<TextMeshProUGUI>();
            dps.text_average_dps = Ui("text_average_dps", dps.transform).AddComponent<TextMeshProUGUI>();
            dps.text_total_damage = Ui("text_total_damage", dps.transform).AddComponent<TextMeshProUGUI>();
            dps.text_max_dps = Ui("text_max_dps", dps.transform).AddComponent<TextMeshProUGUI>();
            dps.text_fight_time = Ui("text_fight_time", dps.transform).AddComponent<TextMeshProUGUI>();
            dps.chartContainer = (RectTransform)Ui("chartContainer", dps.transform).transform;
            dps.chartContainer.sizeDelta = new Vector2(300f, 100f);
            dps.chartBarPrefab = Resources.Load<GameObject>("Prefabs/UI/DPSChartBar");
            dps.btn_reset_stats = Ui("btn_reset_stats", dps.transform).AddComponent<Button>();
            dps.btn_toggle_display = Ui("btn_toggle_display", dps.transform).AddComponent<Button>();
        }
    }
}
