using UnityEngine;

/// <summary>
/// Manages the UI of magic. Handles skill level selection and casting.
/// </summary>
public class UIMagic : MonoBehaviour {
	/// <summary>
	/// Name of current magic spell
	/// </summary>
	public string current_magic = null;
	/// <summary>
	/// Reference to DecorateMagicTower of current selected tower
	/// </summary>
	public DecorateMagicTower decorate_magic_tower;
	/// <summary>
	/// Arrow that goes from spell selection screen to world coordinates
	/// </summary>
	public GameObject magic_arrow = null;
	/// <summary>
	/// UI image that represents the area of effect of current spell
	/// </summary>
	public GameObject magic_range;
	/// <summary>
	/// Sprite of magic arrow in selection screen
	/// </summary>
	public Sprite magic_arrow_sprite;
	/// <summary>
	/// Sprite of magic arrow in selection screen when cast is outside range
	/// </summary>
	public Sprite magic_arrow_out_of_cast_range_sprite;
	public bool is_cast_ready = false;
	public GameObject fx_mouse_follow_obj;
	/// <summary>
	/// Checks if the magic cast position has exceeded range of tower
	/// </summary>
	public bool is_out_of_cast_range = false;
	public GameObject fxUIMagicField;
	public int skills_level = 1;

	#region Setup
	/// <summary>
	/// Called when scene and other game objects are created.
	/// </summary>
	public void Initialize(){
	}

	#endregion
	#region Handling of UI

	/// <summary>
	/// Lowers the skill level, down to a minimum of 1.
	/// </summary>
	public void SkillLevelDown(){
		if (skills_level > 1) {
			skills_level--;
		}
	}

	/// <summary>
	/// Raises the skill level, up to a maximum of 5.
	/// </summary>
	public void SkillLevelUp(){
		if (skills_level < 5) {
			skills_level++;
		}
	}

	/// <summary>
	/// Draws the range of the selected tower in the editor.
	/// </summary>
	void OnDrawGizmosSelected() {
		if (decorate_magic_tower != null) {
			// Draw a blue sphere at the transform's position
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(decorate_magic_tower.transform.position, decorate_magic_tower.data.range);
		}
	}
		

	/// <summary>
	/// Handles the user input and user interface changes.
	/// </summary>
	void Update() {
		if (is_cast_ready) {
			UpdateMagicArrow ();
			UpdateRangeFieldFx ();
			ShowMouseFollowFx ();
		} else {
			if (fx_mouse_follow_obj != null) {
				Destroy (fx_mouse_follow_obj);
			}

			if (fxUIMagicField != null) {
				Destroy (fxUIMagicField);
			}
		}
	}

	public void ResetCastState(){
		is_cast_ready = false;
		magic_arrow.SetActive (false);
		current_magic = null;
		if(magic_range != null) {
			magic_range.SetActive (false);
		}
	}

	public void BeginCast(string mag_name, DecorateMagicTower dec_mag_tower){
		is_cast_ready = true;
		current_magic = mag_name;
		Debug.Log ("SetState magic name:" + current_magic);
		decorate_magic_tower = dec_mag_tower;
	}

	public void CancelCast(){
		is_cast_ready = false;
		magic_arrow.SetActive (false);
		current_magic = null;
		if (magic_range != null) {
			magic_range.SetActive (false);
		}
	}

	public void CastMagicGroundLane(){
		if (current_magic != null) {
			if (is_out_of_cast_range) {
				Debug.Log ("The magic position is out of range.");
				CancelCast ();
				return;
			}

			MagicManager.instance.CastMagicAt (current_magic, decorate_magic_tower.data.lv.ToString (), new Vector3(MainController.Instance.playerController.mousePosition.x, 0, -10));

		}

		TownMng.Instance.townData.RecordMagicUse ();

		is_cast_ready = false;
		magic_arrow.SetActive (false);
		current_magic = null;
		decorate_magic_tower.LoadCooldownFromData ();
		if (magic_range != null) {
			magic_range.SetActive (false);
		}
	}

	public float GetCastRange(){
		return decorate_magic_tower.data.ReadScaledValueC ();
	}

	public void UpdateMagicArrow(){
		magic_arrow.SetActive (true);

		magic_arrow.transform.position = new Vector3(MainController.Instance.UICamera.GetComponent<Camera> ().ScreenToWorldPoint (Input.mousePosition).x, magic_arrow.transform.position.y, magic_arrow.transform.position.z);

		//is out of range
		if (decorate_magic_tower.data.range < Mathf.Abs(decorate_magic_tower.transform.position.x - MainController.Instance.playerController.mousePosition.x)) {
			is_out_of_cast_range = true;
			magic_arrow.transform.Find ("arrow").GetComponent<UnityEngine.UI.Image> ().sprite = magic_arrow_out_of_cast_range_sprite;
		} else {
			is_out_of_cast_range = false;
			magic_arrow.transform.Find ("arrow").GetComponent<UnityEngine.UI.Image> ().sprite = magic_arrow_sprite;
		}

		if (magic_range != null && !magic_range.activeSelf) {
			UICircleRenderer visual = magic_range.GetComponent<UICircleRenderer> ();
			if (visual == null) {
				visual = magic_range.AddComponent<UICircleRenderer> ();
			}

			visual.ApplyColor (new Color (1f, 1f, 1f, 0.25f));
			float buffer = GetCastRange ();
			visual.SetRadius (buffer);
			magic_range.SetActive (true);
		}
	}

	public void UpdateRangeFieldFx(){
		if (fxUIMagicField == null) {
			fxUIMagicField = FXController.Instance.SpawnAtTransformWithDepth (FXController.Instance.fx_ui_magic_field, decorate_magic_tower.gameObject.transform, 15f);
			fxUIMagicField.transform.position += new Vector3 (0, -0.5f);
		}

		fxUIMagicField.GetComponent<FXUIMagicField> ().SetMagicFieldWidth (decorate_magic_tower.data.range);
	}

	public void ShowMouseFollowFx(){
		if (fx_mouse_follow_obj == null) {
			fx_mouse_follow_obj = FXController.Instance.SpawnAtSelfWithDepth (FXController.Instance.fx_mouse_follow_light, 0);
		}
	}
	#endregion
}
