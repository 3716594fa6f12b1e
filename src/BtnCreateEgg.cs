/*
 * Drives the altar's rite button. Each frame, Update places the button at the altar's rite anchor.
 * Hovering toggles the create-egg info panel. A click runs one of two rites on the two heroes held
 * by AltarController. If at least one hero is blessed, the rite calls BlessWithSacrifice and
 * raises the rite, bless-rite and blessed-hero counters. If neither is blessed, both heroes get a
 * spirit effect and are shifted upward, the altar effects are hidden and an egg is created. Both
 * paths raise the rite count and then call the achievement check.
 */
using System;
using DG.Tweening;
using Strings;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BtnCreateEgg : MonoBehaviour
{
	/// <summary>
	/// Refilled from AltarController at the start of every click and read only within that click.
	/// </summary>
	private GameObject hero_1;

	private GameObject hero_2;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseEnter()
	{
		UIController.instance.pnCreateEggInfo.GetComponent<PnCreateEggInfo>().ShowPanel();
	}

    public void RefreshRiteButtonPosition()
    {
        // Recomputed every frame from the anchor, the objects camera and the render texture
        // transforms, so the button keeps following the anchor when any of them moves.
        transform.position = CommonUtility.ComputeOffsetPosition(transform, TownMng.Instance.altar.GetComponent<AltarController>().riteBtn_anchor, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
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
    private void Update()
    {
        RefreshRiteButtonPosition();
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public void OnMouseExit()
	{
		UIController.instance.pnCreateEggInfo.GetComponent<PnCreateEggInfo>().ClosePanel();
	}

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because the method might be a gui method.")]
    public void OnClick()
	{
		// Closes the confirm popup before either rite runs.
		UIController.instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Close();
		AltarController component = TownMng.Instance.altar.GetComponent<AltarController>();
		hero_1 = component.hero1;
		hero_2 = component.hero2;
		// Case table: if both heroes are blessed, no effect branch runs and only
		// BlessWithSacrifice follows. If only hero1 is unblessed, it gets the spirit effect and
		// the left lightning goes off. If only hero2 is unblessed, the same happens on the right
		// side.
		if (hero_1.GetComponent<HeroManager>().heroUnit.isBlessed || hero_2.GetComponent<HeroManager>().heroUnit.isBlessed)
		{
			Debug.Log((object)(StringTable.FirstHeroLogLabel() + component.hero1.GetComponent<HeroManager>().heroUnit.id + StringTable.BlessedLogSeparator() + component.hero1.GetComponent<HeroManager>().heroUnit.isBlessed + StringTable.SecondHeroLogLabel() + component.hero2.GetComponent<HeroManager>().heroUnit.id + StringTable.BlessedLogSeparator() + component.hero2.GetComponent<HeroManager>().heroUnit.isBlessed));
			// The else-if means at most one side is cleared, even though the outer test already
			// ensured one hero is blessed.
			if (!component.hero1.GetComponent<HeroManager>().heroUnit.isBlessed)
			{
				FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, component.hero1.transform, 15f);
				component.fx_lightning_l.SetActive(value: false);
			}
			else if (!component.hero2.GetComponent<HeroManager>().heroUnit.isBlessed)
			{
				FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, component.hero2.transform, 15f);
				component.fx_lightning_r.SetActive(value: false);
			}
			component.BlessWithSacrifice();
			// CheckRiteCount is called after IncrementRiteCount in both branches.
			TownMng.Instance.townData.IncrementRiteCount();
			SteamAchievementMng.Instance.CheckRiteCount();
			TownMng.Instance.townData.IncrementBlessRiteCount();
			TownMng.Instance.townData.IncrementBlessedHeroCount();
			GetComponent<InfoMouseEvent>().IsPointerInside = false;
		}
		else
		{
			Debug.Log((object)StringTable.NoBlessedHeroLogMessage());
			FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, component.hero1.transform, 15f);
			FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_spirite, component.hero2.transform, 15f);
			// Both heroes are moved 9999 units up on y rather than deactivated, so their
			// GameObjects stay active.
			component.hero1.transform.position += new Vector3(0f, 9999f, 0f);
			component.hero2.transform.position += new Vector3(0f, 9999f, 0f);
			component.fx_lightning_l.SetActive(value: false);
			component.fx_lightning_r.SetActive(value: false);
			component.fx_book.SetActive(value: false);
			// The egg is created after the lightning and book effects are switched off, and
			// UpdateLightningBook runs after creation.
			component.OnClickAltarCreateEgg();
			component.UpdateLightningBook();
			TownMng.Instance.townData.IncrementRiteCount();
			SteamAchievementMng.Instance.CheckRiteCount();
			GetComponent<InfoMouseEvent>().IsPointerInside = false;
		}
	}
}
