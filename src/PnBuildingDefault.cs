/*
 * Panel for a finished building. getPanel binds the BuildingController to itself and to its
 * upgrade and replace buttons. Update then redraws level, residents and tax every frame until the
 * building reference turns null, which closes the panel. Upgrading checks the limits, calls
 * StartUpgrade and treats an unchanged level as failure; on success it reopens through the
 * building's own panel. Replacing spawns a copy of the building's prefab and hands it, with the
 * original, to the build controller's edit mode.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 建筑面板（点击建成的建筑）：等级、居民、税收，升级按钮（BtnBuildingUpgrade）与搬迁按钮（BtnBuildingReplace）
/// </summary>
public class PnBuildingDefault : MonoBehaviour
{
    public BuildingController building;
    public BtnBuildingUpgrade btn_upgrade;
    public BtnBuildingReplace btn_replace;
    public TextMeshProUGUI t_level;
    public TextMeshProUGUI t_residents;
    public TextMeshProUGUI t_tax;

    public void getPanel(BuildingController buildingController)
    {
        building = buildingController;
        btn_upgrade.building = buildingController;
        btn_replace.building = buildingController;
        gameObject.SetActive(true);
        RefreshData();
    }

    void Update()
    {
        // A destroyed building compares equal to null under Unity's object rules, so the panel
        // closes itself instead of reading a dead object.
        if (building == null)
        {
            ClosePanel();
            return;
        }
        RefreshData();
    }

    public void RefreshData()
    {
        BuildingUnit unit = building.buildingUnit;
        t_level.text = "Lv." + unit.level;
        // Residents read as count over current capacity, for example "3/5"; tax reads as collected
        // over cap in the same form.
        t_residents.text = unit.residents.Count + "/" + unit.CurrentCapacity;
        t_tax.text = unit.tax + "/" + unit.TaxCap;
    }

    /// <summary>
    /// 升级：满级或建造中不能升级，资源不足提示
    /// </summary>
    public void ShowPanelUpgrade()
    {
        BuildingUnit unit = building.buildingUnit;
        // A level equal to or above levels.Count is treated as the top level. A unit whose isBuild
        // flag is set is refused as well.
        if (unit.level >= unit.levels.Count || unit.isBuild)
        {
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.building_upgrate_fail_has_max, null), UIController.tiptexttype.WARNING, null, 0f);
            return;
        }
        int level = unit.level;
        building.StartUpgrade();
        // StartUpgrade gives no result here, so an unchanged level is taken as a lack of
        // resources, which matches the warning shown.
        if (unit.level == level)
        {
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.resources_not_enough, null), UIController.tiptexttype.WARNING, null, 0f);
            return;
        }
        // The reference is copied because ClosePanel clears building before the building's own
        // panel is reopened.
        BuildingController upgraded = building;
        ClosePanel();
        upgraded.OpenBuildPanel();
    }

    /// <summary>
    /// 搬迁：建筑跟随鼠标，点击放下
    /// </summary>
    public void ShowPanelReplace()
    {
        // The target is taken before ClosePanel sets building to null.
        BuildingController target = building;
        ClosePanel();
        GameObject ghost = Instantiate(Resources.Load<GameObject>(BuildingDataTable.GetById(target.buildingUnit.id.ToString()).GetPrefabAddress()), MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt1018()));
        Transform blueprint = ghost.transform.Find(Strings.StringTable.mie());
        // The child looked up on the copy is switched on only if it exists; a prefab without it is
        // still handed to edit mode.
        if (blueprint != null)
        {
            blueprint.gameObject.SetActive(true);
        }
        MainController.Instance.buildController.EnterBuildingEditMode(target.gameObject, ghost, true);
    }

    public void ClosePanel()
    {
        building = null;
        gameObject.SetActive(false);
    }
}
