/*
 * Shows one required item for a decoration: its icon, how many the player owns against how many
 * are needed, and a label. The label lists monsters whose talent list names the item, or else the
 * item's translated name. Initialize and the four other setters each store the same three fields
 * and then redraw through UpdateDisplay. RenderRequirement draws the same way but special-cases a
 * different item id. Owned counts come from the shared MenuDataManager inventory and monster data
 * from MonsterDataLookup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BarDecorateRequireItem : MonoBehaviour
{
    public string require_item_id;
    /// <summary>
    /// Kept as text and shown as-is, but parsed with int.Parse on every redraw, so it must hold an
    /// integer string or the redraw throws.
    /// </summary>
    public string require_item_count;
    /// <summary>
    /// Stored by every setter but not read by either drawing method.
    /// </summary>
    public string decorate_id;
    public Image img_item;
    public TextMeshProUGUI t_item_current;
    public TextMeshProUGUI t_item_require;
    public TextMeshProUGUI t_monster_name;

    /// <summary>
    /// Redraws at once, so img_item and the three text fields must already be assigned.
    /// </summary>
    public void Initialize(string id, string count, string id_decorate)
    {
        this.require_item_id = id;
        this.require_item_count = count;
        this.decorate_id = id_decorate;
        this.UpdateDisplay();
    }
    /// <summary>
    /// Returns translated show names of monsters, in lookup order, whose '|'-separated talent list
    /// contains item_id after trimming; the break stops at the first match, so each monster appears
    /// at most once. Example: talent "a | b" with item_id "b" matches "b". Empty list when none
    /// match.
    /// </summary>
    private List<string> findWhatMonsterUseSkill(string item_id)
    {
        List<string> stringList = new List<string>();
        foreach (MonsterRecord monsterBaseBasicData in MonsterDataLookup.GetAllMonsterDatas())
        {
            // Monsters with a null or empty talent are skipped.
            if (!string.IsNullOrEmpty(monsterBaseBasicData.talent))
            {
                foreach (string str in monsterBaseBasicData.talent.Split('|'))
                {
                    if (str.Trim() == item_id)
                    {
                        stringList.Add(MainController.Instance.i18N_Controller.GetTranslate(monsterBaseBasicData.show_name));
                        break;
                    }
                }
            }
        }
        return stringList;
    }
    public void ApplyRequirement(string id, string count, string id_decorate)
    {
        this.require_item_id = id;
        this.require_item_count = count;
        this.decorate_id = id_decorate;
        this.UpdateDisplay();
    }
    public void RenderRequirement()
    {
        this.img_item.sprite = Resources.Load<Sprite>(CurrencyTable.GetItemBaseBasicData(require_item_id).image_path);
        int num;
        // An item missing from the inventory counts as 0 owned.
        if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(require_item_id))
            num = MenuDataManager.Instance.inventoryDataDict[require_item_id];
        else
            num = 0;
        List<string> monsterUseSkill = findWhatMonsterUseSkill(require_item_id);
        string str;
        // No matching monster shows the item name; more than one shows the first name with
        // trailing dots; exactly one shows that name.
        if (monsterUseSkill.Count == 0)
        {
            // This one id gets a fixed translation key instead of its item name.
            if (require_item_id == "monster_evolve_2_require_item_unknown_fossil...")
                str = MainController.Instance.i18N_Controller.Translate("item_unknown_fossil_upgrade_use");
            else
                str = MainController.Instance.i18N_Controller.GetTranslate(CurrencyTable.GetItemBaseBasicData(require_item_id).item_name);
        }
        else if (monsterUseSkill.Count > 1)
            str = monsterUseSkill[0] + "................";
        else
            str = monsterUseSkill[0];

        this.t_item_current.text = num.ToString();

        // Example: owning 3 with count "5" gives ClayRed; owning 5 or more gives OliveGreen.
        if (num >= int.Parse(this.require_item_count))
            this.t_item_current.color = ColorPalette.OliveGreen;
        else
            this.t_item_current.color = ColorPalette.ClayRed;
        
        this.t_item_require.text = this.require_item_count;
        this.t_monster_name.text = str;
    }
    public void AssignRequirement(string id, string count, string id_decorate)
    {
        this.require_item_id = id;
        this.require_item_count = count;
        this.decorate_id = id_decorate;
        this.UpdateDisplay();
    }

    public void BindRequirement(string id, string count, string id_decorate)
    {
        this.require_item_id = id;
        this.require_item_count = count;
        this.decorate_id = id_decorate;
        this.UpdateDisplay();
    }
    public void ConfigureRequirement(string id, string count, string id_decorate)
    {
        this.require_item_id = id;
        this.require_item_count = count;
        this.decorate_id = id_decorate;
        this.UpdateDisplay();
    }

    /// <summary>
    /// Same steps as RenderRequirement except for the special-cased id and translation key.
    /// </summary>
    public void UpdateDisplay()
    {
        this.img_item.sprite = Resources.Load<Sprite>(CurrencyTable.GetItemBaseBasicData(this.require_item_id).image_path);
        int num;
        if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(require_item_id))
            num = MenuDataManager.Instance.inventoryDataDict[require_item_id];
        else
            num = 0;
        List<string> monsterUseSkill = findWhatMonsterUseSkill(require_item_id);
        string str;
        if (monsterUseSkill.Count == 0)
        {
            // This id uses its own fixed key, unlike the id checked in RenderRequirement.
            if (require_item_id == "enhance_mode_require_item_mystical...")
                str = MainController.Instance.i18N_Controller.Translate("item_enhance_item_mystical_check");
            else
                str = MainController.Instance.i18N_Controller.GetTranslate(CurrencyTable.GetItemBaseBasicData(this.require_item_id).item_name);
        }
        else if (monsterUseSkill.Count > 1)
            str = monsterUseSkill[0] + "................";
        else
            str = monsterUseSkill[0];
        this.t_item_current.text = num.ToString();
        if (num >= int.Parse(this.require_item_count))
            this.t_item_current.color = ColorPalette.OliveGreen;
        else
            this.t_item_current.color = ColorPalette.ClayRed;
        this.t_item_require.text = this.require_item_count;
        this.t_monster_name.text = str;
    }
}
