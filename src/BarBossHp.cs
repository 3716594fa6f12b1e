/*
 * Keeps a health slider attached to a monster. SetMonster stores the monster and sets the starting
 * fill. Update then refreshes the fill each frame as the MonsterManager's monsterUnit hp divided
 * by maxHp. LateUpdate moves the bar to the monster's anchor child after that frame's movement has
 * happened. The bar destroys its own GameObject once the monster is gone or its hp is zero or
 * below, so SetMonster has to be called before the bar's first frame.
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
public class BarBossHp : MonoBehaviour
{
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject monster;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Slider slider;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	public void LateUpdate()
	{
		if (monster != null)
		{
			// The bar is positioned from the monster's anchor child together with the objects
			// camera and render texture transforms taken from MainController.
			base.transform.position = CommonUtility.ComputeOffsetPosition(base.transform, monster.transform.Find(Strings.StringTable.HealthBarAnchorName()), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Update()
	{
		RefreshHealthAndCheckDeath();
	}

	public void SetMonster(GameObject a)
	{
		monster = a;
		// The monster must have a MonsterManager. Setting the fill here means the bar is right on
		// its first frame.
		slider.value = a.GetComponent<MonsterManager>().monsterUnit.hp / a.GetComponent<MonsterManager>().monsterUnit.maxHp;
	}

	public void RefreshHealthAndCheckDeath()
	{
		if (monster != null)
		{
			slider.value = monster.GetComponent<MonsterManager>().monsterUnit.hp / monster.GetComponent<MonsterManager>().monsterUnit.maxHp;
		}
		// A monster at 0 hp gets its slider drawn at 0 and then has its bar destroyed in the same
		// Update.
		if (monster == null || monster.GetComponent<MonsterManager>().monsterUnit.hp <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
