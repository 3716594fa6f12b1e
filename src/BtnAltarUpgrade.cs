/*
 * Routes the altar upgrade button's pointer and click events to altar panels reached through the
 * UIController singleton. Awake subscribes the handlers to the Button's onClick and to the enter
 * and exit events of InfoMouseEvent. Hovering shows the level-up info panel, leaving closes it,
 * and a click opens the altar upgrade panel. A Button and an InfoMouseEvent must sit on the same
 * GameObject.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[OPS.Obfuscator.Attribute.NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BtnAltarUpgrade : MonoBehaviour
{
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseEnter()
	{
		UIController.instance.pnAltarLvupInfo.GetComponent<PnAltarLvupInfo>().ShowPanel();
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseExit()
	{
		UIController.instance.pnAltarLvupInfo.GetComponent<PnAltarLvupInfo>().ClosePanel();
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because the method might be a gui method.")]
    public void OnClick()
	{
		UIController.instance.pnAltar.GetComponent<PnAltarDefault>().ShowPanelUpgrade();
		// After opening the upgrade panel, the click clears InfoMouseEvent's pointer-inside flag;
		// the hover info panel is not closed here.
		GetComponent<InfoMouseEvent>().IsPointerInside = false;
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        // The handlers are anonymous delegates, so they cannot be unsubscribed later and stay
        // attached as long as the InfoMouseEvent exists.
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
}
