/*
 * A placeable decoration component. LoadData must run first: it stores the data, caches the
 * sprite's material that the highlight methods use, and attaches an AnimatorUtil. PlaceBuilding
 * marks the data as built, registers the object with TownMng and calls the OnBuilt hook.
 * DestroySelf reverses that registration. Subclasses override OnBuilt and RemoveEffect to apply
 * and withdraw their effects, and RebuildState runs both in turn.
 */
using UnityEngine;
using Strings;

public class DecorateController : MonoBehaviour, IBuildingPlacer {
	public DecorateData data;
	public GameObject sprite;
	public AnimatorUtil animatorHelp;

	/// <summary>
	/// Set in LoadData, so HighlightOn and HighlightOff fail with a null reference if they run
	/// before it. Unity's Renderer.material returns a per-renderer instance, so highlighting
	/// changes only this decoration.
	/// </summary>
	private Material _material;

	public void ShowHighlight() {
		HighlightOn();
	}

	/// <summary>
	/// Unlike SetPreviewPosition, this also flags the data as built, adds the object to TownMng's
	/// lists, runs OnBuilt and passes the decoration id to the achievement check.
	/// </summary>
	public virtual void PlaceBuilding(Vector3 position) {
		transform.position = position;
		data.is_build = true;
		data.build_pos = position;

		TownMng.Instance.decorates.Add(gameObject);
		TownMng.Instance.RegisterObject(gameObject);
		OnBuilt();
		SteamAchievementMng.Instance.CheckDecorationPlaced(data.id.ToString());
	}

	public virtual void Update() {
	}

	public void HighlightOn() {
		_material.SetFloat(StringTable.GetString363(), 1f);
	}

	public BuildType GetBuildType() {
		return BuildType.Decorate;
	}

	/// <summary>
	/// Removes the object from TownMng before destroying it. It does not call RemoveEffect.
	/// </summary>
	public virtual void DestroySelf() {
		TownMng.Instance.UnregisterUnit2(gameObject);
		TownMng.Instance.decorates.Remove(gameObject);
		Object.Destroy(gameObject);
	}

	public void EnterPlacementMode() {
	}

	/// <summary>
	/// Passing notify as false loads a built decoration without running OnBuilt. With notify true,
	/// a saved built decoration reapplies its effect when it loads.
	/// </summary>
	public virtual void LoadData(DecorateData newData, bool notify = true) {
		data = newData;
		_material = sprite.GetComponent<SpriteRenderer>().material;
		animatorHelp = ComponentExtensions.GetOrAddComponent<AnimatorUtil>(gameObject);
		animatorHelp.animator = GetComponent<Animator>();

		if (newData.is_build && notify) {
			OnBuilt();
			Debug.Log(StringTable.ggw() + MainController.Instance.i18N_Controller.Translate(newData.Description, null) + StringTable.ggx());
		}
	}

	public void OnMouseEnter() {
		HighlightOn();
	}

	public void OnMouseExit() {
		HighlightOff();
	}

	public void HighlightOff() {
		_material.SetFloat(StringTable.GetString363(), 0f);
	}

	/// <summary>
	/// Levels 0 to 3 return the matching entry of the stats array, so lv 2 gives array[2]. Any
	/// other level returns a fixed table string.
	/// </summary>
	public string GetLabelText(int lv) {
		string[] array = data.ReadEntryStatsA();
		switch (lv) {
			case 0: {
				return array[0];
			}
			case 1: {
				return array[1];
			}
			case 2: {
				return array[2];
			}
			case 3: {
				return array[3];
			}

			default: {
				return StringTable.ggp();
			}
		}
	}

	/// <summary>
	/// Tints the sprite white, replacing any earlier colour, and changes only its alpha.
	/// </summary>
	public void SetAlpha(float alpha) {
		sprite.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
	}

	public virtual void OnBuilt() {
	}

	/// <summary>
	/// Calls RemoveEffect before OnBuilt so the effect is withdrawn before it is applied again.
	/// </summary>
	public virtual void RebuildState() {
		RemoveEffect();
		OnBuilt();
	}

	public void ShowDecorateMenu() {
		UIController.Instance.pnDecorateDefault.GetComponent<PnDecorateDefault>().ShowBuildingInfo(this);
	}

	public virtual void PlayShake() {
		TweenHelper.RewindAndPlayTween(gameObject, StringTable.wy());
	}

	public virtual void OnAttachChild(GameObject child) {
	}

	/// <summary>
	/// A removed child goes through the same handler as an attached one.
	/// </summary>
	public virtual void OnChildRemoved(GameObject child) => OnAttachChild(child);

	/// <summary>
	/// Moves the object and records the position without marking it built or registering it.
	/// </summary>
	public virtual void SetPreviewPosition(Vector3 position) {
		transform.position = position;
		data.build_pos = position;
	}

	public virtual void RecycleBuilding() {
		RemoveEffect();
	}

	public virtual void OnClickDecorate() {
		AudioManager.Instance.PlaySfx(StringTable.StringAt821(), 1f, null);
		PlayShake();
		ShowDecorateMenu();
	}

	public virtual void RemoveEffect() {
	}
}
