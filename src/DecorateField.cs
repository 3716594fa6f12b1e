/*
 * A harvestable field decoration. Update counts data.cd_current down every frame. While it is
 * positive, the harvest button is hidden and one animation plays. At zero, the button shows and
 * another animation plays. SpawnSmallHarvestDrops drops items and restarts the cooldown from
 * AbilityTable through ReloadCooldownDefault. A loaded cooldown of -1 means no cooldown has been
 * stored yet, so it is reloaded.
 */
using System.Collections;
using UnityEngine;
using Strings;

public class DecorateField : DecorateController {
	public bool is_cd;
	/// <summary>
	/// The opposite of is_cd, which Update refreshes each frame.
	/// </summary>
	public bool is_produce => !is_cd;
	public GameObject btn_harvest;
	public Sprite sprite_harvest;
	public Sprite sprite_harvest_cd;

	private bool _isBigger;

	public override void LoadData(DecorateData newData, bool notify = true) {
		base.LoadData(newData, notify);
		Debug.Log(StringTable.gdw());

		if (newData.cd_current == -1f) {
			ReloadCooldownDefault();
		}
	}

	public override void Update() {
		base.Update();
		if (data.cd_current > 0) {
			is_cd = true;
			data.cd_current -= Time.deltaTime;
			btn_harvest.SetActive(false);
			animatorHelp.Play(StringTable.ghw());
		}

		// This check is separate from the one above, so in the frame the countdown passes zero,
		// the value is clamped and the button appears. For example, 0.01 minus a deltaTime of
		// 0.016 gives -0.006, which then becomes 0.
		if (data.cd_current <= 0) {
			is_cd = false;
			data.cd_current = 0;
			btn_harvest.SetActive(true);
			animatorHelp.Play(StringTable.ghx());
		}

		if (_isBigger) {
			btn_harvest.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			return;
		}

		btn_harvest.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public IEnumerator CooldownRoutineAlt() {
		yield return new WaitForSeconds(0.1f);
		btn_harvest.SetActive(true);
	}

	public void SpawnSmallHarvestDrops() {
		// If the parameter rate is positive, two extra drops are added, for four in all instead of
		// two. Each pair lands up to 20 units to the left and up to 20 units to the right.
		if (TownMng.Instance.GetParamRate(StringTable.fpp()) > 0f) {
			TownMng.Instance.SpawnItem(StringTable.ggk(), 1, transform.position + new Vector3(Random.Range(-20f, 0f), 0f, 0f), null, StringTable.GetString114());
			TownMng.Instance.SpawnItem(StringTable.ggk(), 1, transform.position + new Vector3(Random.Range(0f, 20f), 0f, 0f), null, StringTable.GetString114());
		}
		TownMng.Instance.SpawnItem(StringTable.ggk(), 1, transform.position + new Vector3(Random.Range(-20f, 0f), 0f, 0f), null, StringTable.GetString114());
		TownMng.Instance.SpawnItem(StringTable.ggk(), 1, transform.position + new Vector3(Random.Range(0f, 20f), 0f, 0f), null, StringTable.GetString114());
		ReloadCooldownDefault();
	}

	/// <summary>
	/// CancelInvoke runs first, so a repeated call restarts the 0.1 second delay instead of queuing
	/// another call. Update keeps the button at 1.2 scale while _isBigger is set.
	/// </summary>
	public void ScheduleLightBiggerReset() {
		_isBigger = true;
		CancelInvoke(StringTable.gik());
		Invoke(StringTable.gik(), 0.1f);
	}

	/// <summary>
	/// The record is looked up by id and level, and its second parameter is parsed as seconds,
	/// since Update subtracts deltaTime. A missing record or an empty parameter logs an error and
	/// sets the cooldown to 0, so the field can be harvested at once.
	/// </summary>
	public void ReloadCooldownDefault() {
		string entryKey = data.GetEntryKey(data.id, data.lv);
		AbilityRecord record = AbilityTable.Get(entryKey);
		if (record == null) {
			Debug.LogError(string.Format(StringTable.gin(), entryKey, data.id, data.lv));
			data.cd_current = 0;
			return;
		}

		if (string.IsNullOrEmpty(record.GetParam2())) {
			Debug.LogError(string.Format(StringTable.gio(), entryKey, data.id, data.lv));
			data.cd_current = 0;
			return;
		}

		data.cd_current = float.Parse(record.GetParam2());
	}

	public void SetLightBiggerFalse() {
		_isBigger = false;
	}

	/// <summary>
	/// Hides the button while the field is being previewed, and the coroutine shows it again after
	/// 0.1 seconds.
	/// </summary>
	public override void SetPreviewPosition(Vector3 position) {
		base.SetPreviewPosition(position);
		btn_harvest.SetActive(false);
		StartCoroutine(CooldownRoutineAlt());
	}

	public override void RecycleBuilding() {
		base.RecycleBuilding();
	}
}
