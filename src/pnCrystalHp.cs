/*
 * Keeps a health slider over a crystal object that has a HeroManager. SetCrystal stores the
 * crystal and sets the starting fill. Update refreshes the fill each frame as heroUnit hp divided
 * by a stat read through GetStat, and LateUpdate moves the bar to the crystal's anchor child. The
 * bar destroys its own GameObject when the crystal is missing or its hp is zero or below.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class pnCrystalHp : MonoBehaviour
{
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject crystal;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Slider slider;

	public void RefreshCrystalHealth()
	{
		// The fill is only updated when the crystal, its HeroManager and heroUnit all exist.
		// Otherwise the slider keeps its last value.
		if (crystal != null && crystal.GetComponent<HeroManager>() != null && crystal.GetComponent<HeroManager>().heroUnit != null)
		{
			slider.value = crystal.GetComponent<HeroManager>().heroUnit.hp / crystal.GetComponent<HeroManager>().heroUnit.GetStat(Strings.StringTable.StringAt761());
		}
		// This check runs after the fill update. For example, a crystal at 0 hp first has its
		// slider set to 0, then loses its bar in the same call.
		if (crystal == null || crystal.GetComponent<HeroManager>().heroUnit.hp <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void SetCrystal(GameObject a)
	{
		crystal = a;
		// The crystal must have a HeroManager with a heroUnit. Setting the fill here avoids
		// waiting for the first Update.
		slider.value = a.GetComponent<HeroManager>().heroUnit.hp / a.GetComponent<HeroManager>().heroUnit.GetStat(Strings.StringTable.StringAt761());
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	public void LateUpdate()
	{
		if (crystal != null)
		{
			// Runs in LateUpdate so the bar follows the crystal's anchor child after that frame's
			// movement. A missing crystal removes the bar instead.
			base.transform.position = CommonUtility.ComputeOffsetPosition(base.transform, crystal.transform.Find(Strings.StringTable.HealthBarAnchorName()), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Update()
	{
		RefreshCrystalHealth();
	}
}
