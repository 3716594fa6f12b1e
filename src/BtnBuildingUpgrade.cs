/*
 * Hover, exit and click handling for the upgrade button of the building assigned in `building`.
 * Awake wires the handlers the same way as the altar button. On hover, a building whose level has
 * reached its level count shows a localized general hint in demo mode. In every other case the
 * building info panel opens. On exit both panels are closed, because either may be open, and a
 * click opens the building upgrade panel.
 */
using System;
using DG.Tweening;
using Strings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[OPS.Obfuscator.Attribute.NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BtnBuildingUpgrade : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public BuildingController building;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        GetComponent<InfoMouseEvent>().OnEnterChanged += delegate
        {
            this.OnMouseEnter();
        };
        GetComponent<InfoMouseEvent>().OnExitChanged += delegate
        {
            this.OnMouseExit();
        };
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseEnter()
	{
		// For example, levels.Count 3 and level 3 counts as maxed, while level 2 goes to the info
		// panel. The BuildingController is fetched again from building's GameObject for each side
		// of the comparison.
		if (building.GetComponent<BuildingController>().buildingUnit.level >= building.GetComponent<BuildingController>().buildingUnit.levels.Count)
		{
			if (MainController.Instance.isDemo)
			{
				UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText(StringTable.UpgradeMaxDemoTitleKey(), null), StringTable.GetString114(), base.transform.position);
			}
			else
			{
				// Outside demo mode, a maxed building opens the same info panel as one below the
				// maximum.
				UIController.instance.pnBuildingInfo.GetComponent<PnBuildingInfo>().ShowPanelInfo(building);
			}
		}
		else
		{
			UIController.instance.pnBuildingInfo.GetComponent<PnBuildingInfo>().ShowPanelInfo(building);
		}
	}

	[OPS.Obfuscator.Attribute.NotObfuscatedCause("Because the method might be a gui method.")]
	public void OnClick()
	{
		UIController.instance.pnBuilding.GetComponent<PnBuildingDefault>().ShowPanelUpgrade();
		// Clears the hover flag once the upgrade panel is requested.
		GetComponent<InfoMouseEvent>().IsPointerInside = false;
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseExit()
	{
		// Both panels are closed here because OnMouseEnter may have opened either of them.
		UIController.instance.pnBuildingInfo.GetComponent<PnBuildingInfo>().ClosePanel();
		UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
	}
}
