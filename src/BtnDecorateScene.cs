/*
 * Hover and click behaviour for a decoration's upgrade button. Awake subscribes nothing, so this
 * class itself wires none of these handlers to the Button or InfoMouseEvent. On hover, a cost-type
 * button whose decoration has reached its maximum level shows a localized max-level hint. In all
 * other cases the decoration level-up info panel is shown, and exit closes both panels. A click
 * clears the hover flag and asks UIController to close what it is showing.
 */
using System;
using DG.Tweening;
using Strings;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BtnDecorateScene : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public DecorateController building;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public string text;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool is_cost;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because the method might be a gui method.")]
    public void OnClick()
	{
		GetComponent<InfoMouseEvent>().IsPointerInside = false;
		UIController.instance._closeShowing();
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseEnter()
	{
		// Because of short-circuit evaluation, GetMaxLevel is parsed only when is_cost is true.
		// int.Parse throws if the string is not an integer. For example, "5" with lv 5 shows the
		// hint, while lv 4 shows the info panel.
		if (is_cost && building.data.lv >= int.Parse(building.data.GetMaxLevel()))
		{
			UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText(StringTable.DecorateMaxTitleKey(), null), StringTable.GetString114(), base.transform.position);
		}
		else
		{
			// The second argument is passed as null.
			UIController.instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().Show(building.data, null);
		}
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseExit()
	{
		// Both panels are closed because the hover may have opened either of them.
		UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
		UIController.instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().ClosePanel();
	}
}
