/*
 * Fills a decoration details panel from a DecorateData entry, and shows or hides it. The show
 * methods stop any running coroutine and activate the panel. They then pick one of three
 * backgrounds from the entry's is_unlock and is_created flags, fill the texts through
 * PopulateDetailsB, and place the panel either relative to an anchor or back at the local position
 * saved in Awake. In the unlocked-but-not-created state they also build one requirement row per
 * material. Every show path and the row builder set layoutDirty, and LateUpdate turns that flag
 * into one forced layout rebuild; the hide methods and ClosePanel destroy the rows, deactivate the
 * panel and drop the current entry.
 */
using System;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable disable
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class PnDecorateInfo : MonoBehaviour
{
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_desc;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_lock_desc;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_name;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_titlename;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject LevelLabel;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_coin_require;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject t_coin_current;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject bg_blueprint;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject bg_intro;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject bg_lock;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject require_item_prefab;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public Transform require_item_content;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public Transform main_content;
  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public DecorateData data;
  private Coroutine activeCoroutine;
  /// <summary>
  /// Set by the show methods and BuildRequireItems, and consumed by LateUpdate, so several changes
  /// in one frame share a single layout rebuild that runs after all of them are applied.
  /// </summary>
  private bool layoutDirty;
  /// <summary>
  /// Captured in Awake before any show call moves the panel, and restored whenever a show method is
  /// called without an anchor.
  /// </summary>
  private Vector3 defaultLocalPosition;

  /// <summary>
  /// Writes every label for one entry. ReadEntryStatsA must return at least five elements or the
  /// indexing below throws. Empty stat entries are dropped rather than kept as blanks, so later
  /// arguments shift down: with stats ["", "1500", "", "3", ""] the format string receives two
  /// arguments, the formatted 1500 as argument 0 and the formatted 3 as argument 1.
  /// </summary>
  public void PopulateDetailsA(DecorateData decorateData)
  {
    this.data = decorateData;
    this.t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    this.t_titlename.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    // Element 0 is passed through as it is; elements 1 to 4 each go through
    // FormatAbbreviatedNumber with their own second argument.
    string[] strArray = decorateData.ReadEntryStatsA();
    List<object> objectList = new List<object>();
    if (!string.IsNullOrEmpty(strArray[0]))
      objectList.Add((object) strArray[0]);
    if (!string.IsNullOrEmpty(strArray[1]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[1], Strings.StringTable.vim()));
    if (!string.IsNullOrEmpty(strArray[2]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[2], Strings.StringTable.vin()));
    if (!string.IsNullOrEmpty(strArray[3]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[3], Strings.StringTable.vio()));
    if (!string.IsNullOrEmpty(strArray[4]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[4], Strings.StringTable.vip()));
    // The description is looked up for the entry's current lv, so the same entry shows different
    // text after its level changes.
    this.t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.TranslateFormat(decorateData.GetEntryDescription(decorateData.lv), objectList.ToArray());
    // One specific id gets its own lock text; every other id shares the second string.
    if (decorateData.id == 66)
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.viq());
    else
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vir());
    // The level label is the table prefix joined directly to lv; no separator is added here.
    this.LevelLabel.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.vis() + decorateData.lv.ToString();
    // The cost string is parsed to an int and printed again, so a stored "0100" is shown from 100.
    // A non-numeric cost throws FormatException here, before either coin label is written.
    this.t_coin_require.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()).ToString(), Strings.StringTable.vit());
    this.t_coin_current.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), Strings.StringTable.viu());
    // The cost is fetched and parsed a second time for this comparison. The current coin label
    // turns red only when coins are strictly below the cost: 499 against 500 is red, and 500
    // against 500 is green.
    if (TownMng.Instance.CoinCount < int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()))
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
    else
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
  }

  /// <summary>
  /// Same steps as PopulateDetailsA, but one shared format argument is used for all four numeric
  /// stats and both coin labels. Both show methods fill the panel through this variant.
  /// </summary>
  public void PopulateDetailsB(DecorateData decorateData)
  {
    this.data = decorateData;
    this.t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    this.t_titlename.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    string[] strArray = decorateData.ReadEntryStatsA();
    List<object> objectList = new List<object>();
    if (!string.IsNullOrEmpty(strArray[0]))
      objectList.Add((object) strArray[0]);
    if (!string.IsNullOrEmpty(strArray[1]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[1], Strings.StringTable.srg()));
    if (!string.IsNullOrEmpty(strArray[2]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[2], Strings.StringTable.srg()));
    if (!string.IsNullOrEmpty(strArray[3]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[3], Strings.StringTable.srg()));
    if (!string.IsNullOrEmpty(strArray[4]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[4], Strings.StringTable.srg()));
    this.t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.TranslateFormat(decorateData.GetEntryDescription(decorateData.lv), objectList.ToArray());
    // This id matches the one ShowAtAnchorAbove tests in its locked branch, so that branch writes
    // the same text again. ShowAtAnchorLarge tests a different id with different strings and can
    // replace this text.
    if (decorateData.id == 20039)
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.viv());
    else
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.viw());
    this.LevelLabel.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.vix() + decorateData.lv.ToString();
    this.t_coin_require.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()).ToString(), Strings.StringTable.srg());
    this.t_coin_current.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), Strings.StringTable.srg());
    if (TownMng.Instance.CoinCount < int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()))
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
    else
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
  }

  /// <summary>
  /// Same steps as PopulateDetailsA, with its own format arguments, lock-text id and strings.
  /// </summary>
  public void PopulateDetailsC(DecorateData decorateData)
  {
    this.data = decorateData;
    this.t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    this.t_titlename.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    string[] strArray = decorateData.ReadEntryStatsA();
    List<object> objectList = new List<object>();
    if (!string.IsNullOrEmpty(strArray[0]))
      objectList.Add((object) strArray[0]);
    if (!string.IsNullOrEmpty(strArray[1]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[1], Strings.StringTable.viy()));
    if (!string.IsNullOrEmpty(strArray[2]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[2], Strings.StringTable.viz()));
    if (!string.IsNullOrEmpty(strArray[3]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[3], Strings.StringTable.vja()));
    if (!string.IsNullOrEmpty(strArray[4]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[4], Strings.StringTable.vjb()));
    this.t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.TranslateFormat(decorateData.GetEntryDescription(decorateData.lv), objectList.ToArray());
    if (decorateData.id == -18)
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjc());
    else
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjd());
    this.LevelLabel.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.vje() + decorateData.lv.ToString();
    this.t_coin_require.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()).ToString(), Strings.StringTable.vjf());
    this.t_coin_current.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), Strings.StringTable.vjg());
    if (TownMng.Instance.CoinCount < int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()))
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
    else
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
  }

  /// <summary>
  /// Destroy takes effect at the end of the frame, so destroying inside the loop does not skip
  /// children, but they still count under require_item_content until then.
  /// </summary>
  public void HideAndClearItemsA()
  {
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    // LateUpdate does not run while the object is inactive, so a pending layoutDirty stays set
    // until the panel is shown again.
    this.gameObject.SetActive(false);
    // After this, code that reads data while the panel is hidden gets null.
    this.data = (DecorateData) null;
  }

  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void Awake()
  {
    this.defaultLocalPosition = this.transform.localPosition;
  }

  /// <summary>
  /// Same clearing as HideAndClearItemsA: destroys the rows, deactivates the panel and clears data.
  /// </summary>
  public void HideAndClearItemsB()
  {
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    this.gameObject.SetActive(false);
    this.data = (DecorateData) null;
  }

  /// <summary>
  /// Chooses one of three display states. is_unlock without is_created shows the blueprint
  /// background with requirement rows. is_unlock with is_created shows the intro background. An
  /// entry with is_unlock false shows the lock background, whatever is_created says.
  /// </summary>
  public void ShowAtAnchorLarge(DecorateData decorateData, Transform anchor = null)
  {
    if (this.activeCoroutine != null)
    {
      this.StopCoroutine(this.activeCoroutine);
      this.activeCoroutine = (Coroutine) null;
    }
    this.gameObject.SetActive(true);
    if (decorateData.is_unlock && !decorateData.is_created)
    {
      this.bg_intro.SetActive(false);
      this.bg_blueprint.SetActive(true);
      this.bg_lock.SetActive(false);
      // Only this branch rebuilds the requirement rows; the other two branches leave
      // require_item_content as it is.
      this.BuildRequireItems(decorateData);
      this.PopulateDetailsB(decorateData);
    }
    else if (decorateData.is_unlock && decorateData.is_created)
    {
      this.PopulateDetailsB(decorateData);
      this.bg_intro.SetActive(true);
      this.bg_lock.SetActive(false);
      this.bg_blueprint.SetActive(false);
    }
    else
    {
      // The texts are filled first, so the lock text set just below replaces the one
      // PopulateDetailsB wrote.
      this.PopulateDetailsB(decorateData);
      this.bg_intro.SetActive(false);
      this.bg_lock.SetActive(true);
      if (decorateData.id == -19)
        this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjh());
      else
        this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vji());
      this.bg_blueprint.SetActive(false);
    }
    // The comparison goes through UnityEngine.Object, so a destroyed anchor counts as null and the
    // saved local position is used. With an anchor, the offset is added in world space: an anchor
    // at (100, 200, 0) puts the panel at (-1286, 9973, 4749).
    if ((UnityEngine.Object) anchor != (UnityEngine.Object) null)
      this.transform.position = anchor.position + new Vector3(-1386f, 9773f, 4749f);
    else
      this.transform.localPosition = this.defaultLocalPosition;
    // The text and row changes above alter preferred sizes; the rebuild for them happens in
    // LateUpdate of this frame.
    this.layoutDirty = true;
  }

  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void LateUpdate()
  {
    if (!this.layoutDirty)
      return;
    this.layoutDirty = false;
    Canvas.ForceUpdateCanvases();
    // The requirement list is rebuilt before main_content, so if the list sits inside main_content
    // the outer rebuild sees the list's new size. Either transform is skipped if it has no
    // RectTransform.
    if ((UnityEngine.Object) this.require_item_content.GetComponent<RectTransform>() != (UnityEngine.Object) null)
      LayoutRebuilder.ForceRebuildLayoutImmediate(this.require_item_content.GetComponent<RectTransform>());
    if ((UnityEngine.Object) this.main_content.GetComponent<RectTransform>() != (UnityEngine.Object) null)
      LayoutRebuilder.ForceRebuildLayoutImmediate(this.main_content.GetComponent<RectTransform>());
  }

  public void ReservedHookA()
  {
  }

  /// <summary>
  /// Same steps as PopulateDetailsA, with its own format arguments, lock-text id and strings.
  /// </summary>
  public void PopulateDetailsD(DecorateData decorateData)
  {
    this.data = decorateData;
    this.t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    this.t_titlename.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    string[] strArray = decorateData.ReadEntryStatsA();
    List<object> objectList = new List<object>();
    if (!string.IsNullOrEmpty(strArray[0]))
      objectList.Add((object) strArray[0]);
    if (!string.IsNullOrEmpty(strArray[1]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[1], Strings.StringTable.vjj()));
    if (!string.IsNullOrEmpty(strArray[2]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[2], Strings.StringTable.vjk()));
    if (!string.IsNullOrEmpty(strArray[3]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[3], Strings.StringTable.vjl()));
    if (!string.IsNullOrEmpty(strArray[4]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[4], Strings.StringTable.vjm()));
    this.t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.TranslateFormat(decorateData.GetEntryDescription(decorateData.lv), objectList.ToArray());
    if (decorateData.id == 90)
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjn());
    else
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjo());
    this.LevelLabel.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.vjp() + decorateData.lv.ToString();
    this.t_coin_require.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()).ToString(), Strings.StringTable.vjq());
    this.t_coin_current.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), Strings.StringTable.vjr());
    if (TownMng.Instance.CoinCount < int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()))
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
    else
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
  }

  /// <summary>
  /// Same steps as PopulateDetailsA, with its own format arguments, lock-text id and strings.
  /// </summary>
  public void PopulateDetailsE(DecorateData decorateData)
  {
    this.data = decorateData;
    this.t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    this.t_titlename.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(decorateData.Description);
    string[] strArray = decorateData.ReadEntryStatsA();
    List<object> objectList = new List<object>();
    if (!string.IsNullOrEmpty(strArray[0]))
      objectList.Add((object) strArray[0]);
    if (!string.IsNullOrEmpty(strArray[1]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[1], Strings.StringTable.vjs()));
    if (!string.IsNullOrEmpty(strArray[2]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[2], Strings.StringTable.vjt()));
    if (!string.IsNullOrEmpty(strArray[3]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[3], Strings.StringTable.vju()));
    if (!string.IsNullOrEmpty(strArray[4]))
      objectList.Add((object) CommonUtility.FormatAbbreviatedNumber(strArray[4], Strings.StringTable.vjv()));
    this.t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.TranslateFormat(decorateData.GetEntryDescription(decorateData.lv), objectList.ToArray());
    if (decorateData.id == 36)
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjw());
    else
      this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vjx());
    this.LevelLabel.GetComponent<TextMeshProUGUI>().text = Strings.StringTable.vjy() + decorateData.lv.ToString();
    this.t_coin_require.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()).ToString(), Strings.StringTable.vjz());
    this.t_coin_current.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), Strings.StringTable.vka());
    if (TownMng.Instance.CoinCount < int.Parse(BuildDataTable.Get(decorateData.id.ToString()).GetCoinCost()))
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
    else
      this.t_coin_current.GetComponent<TextMeshProUGUI>().color = ColorPalette.OliveGreen;
  }

  /// <summary>
  /// Performs the same clearing as the hide methods: destroys the requirement rows, deactivates the
  /// panel and sets data to null.
  /// </summary>
  [NotObfuscatedCause("Because the method might be a gui method.")]
  [NotObfuscatedCause("Because the method might be a method called through reflection.")]
  public void ClosePanel()
  {
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    this.gameObject.SetActive(false);
    this.data = (DecorateData) null;
  }

  public void ReservedHookB()
  {
  }

  /// <summary>
  /// Creates one row per material pair from the entry's build definition. Materials and counts are
  /// '|'-separated lists paired by index up to the shorter list: materials "a|b|c" with counts
  /// "2|5" give two rows, a with 2 and b with 5.
  /// </summary>
  private void BuildRequireItems(DecorateData decorateData)
  {
    // Old rows are only destroyed at the end of the frame, so for the rest of this frame they sit
    // beside the new rows in require_item_content.
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    BuildDefinition buildDefinition = BuildDataTable.Get(decorateData.id.ToString());
    // If either list is empty, no rows are created, but the old rows are still removed above.
    if (!string.IsNullOrEmpty(buildDefinition.GetMaterials()) && !string.IsNullOrEmpty(buildDefinition.GetMaterialCounts()))
    {
      string[] strArray1 = buildDefinition.GetMaterials().Split('|', StringSplitOptions.None);
      string[] strArray2 = buildDefinition.GetMaterialCounts().Split('|', StringSplitOptions.None);
      int num = Mathf.Min(strArray1.Length, strArray2.Length);
      for (int index = 0; index < num; ++index)
      {
        // An empty material slot is skipped without shifting the pairing: "a||c" with counts
        // "1|2|3" gives rows a with 1 and c with 3.
        if (!string.IsNullOrEmpty(strArray1[index]))
        {
          // Instantiate parents the row directly under require_item_content. A prefab without
          // BarDecorateRequireItem still adds a row, which stays unfilled.
          BarDecorateRequireItem component = UnityEngine.Object.Instantiate<GameObject>(this.require_item_prefab, this.require_item_content).GetComponent<BarDecorateRequireItem>();
          if ((UnityEngine.Object) component != (UnityEngine.Object) null)
            component.AssignRequirement(strArray1[index], strArray2[index], decorateData.id.ToString());
        }
      }
    }
    // Set even when no rows were created, so the list area is laid out again after the clearing.
    this.layoutDirty = true;
  }

  [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  public void Update()
  {
  }

  /// <summary>
  /// Same clearing as the other hide methods: destroys the rows, deactivates the panel and clears
  /// data.
  /// </summary>
  public void HideAndClearItemsC()
  {
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    this.gameObject.SetActive(false);
    this.data = (DecorateData) null;
  }

  /// <summary>
  /// Same state handling as ShowAtAnchorLarge. In the locked branch it repeats the id check
  /// PopulateDetailsB already made, so the lock text comes out the same. With an anchor at (100,
  /// 200, 0), the panel lands at (100, 310, 0), 110 world units above the anchor.
  /// </summary>
  public void ShowAtAnchorAbove(DecorateData decorateData, Transform anchor = null)
  {
    if (this.activeCoroutine != null)
    {
      this.StopCoroutine(this.activeCoroutine);
      this.activeCoroutine = (Coroutine) null;
    }
    this.gameObject.SetActive(true);
    if (decorateData.is_unlock && !decorateData.is_created)
    {
      this.bg_intro.SetActive(false);
      this.bg_blueprint.SetActive(true);
      this.bg_lock.SetActive(false);
      this.BuildRequireItems(decorateData);
      this.PopulateDetailsB(decorateData);
    }
    else if (decorateData.is_unlock && decorateData.is_created)
    {
      this.PopulateDetailsB(decorateData);
      this.bg_intro.SetActive(true);
      this.bg_lock.SetActive(false);
      this.bg_blueprint.SetActive(false);
    }
    else
    {
      this.PopulateDetailsB(decorateData);
      this.bg_intro.SetActive(false);
      this.bg_lock.SetActive(true);
      if (decorateData.id == 20039)
        this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.viv());
      else
        this.t_lock_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(Strings.StringTable.viw());
      this.bg_blueprint.SetActive(false);
    }
    if ((UnityEngine.Object) anchor != (UnityEngine.Object) null)
      this.transform.position = anchor.position + new Vector3(0.0f, 110f, 0.0f);
    else
      this.transform.localPosition = this.defaultLocalPosition;
    this.layoutDirty = true;
  }

  public void ReservedHookC()
  {
  }

  /// <summary>
  /// Same clearing as the other hide methods: destroys the rows, deactivates the panel and clears
  /// data.
  /// </summary>
  public void HideAndClearItemsD()
  {
    foreach (Transform t in this.require_item_content)
      UnityEngine.Object.Destroy((UnityEngine.Object) t.gameObject);
    this.gameObject.SetActive(false);
    this.data = (DecorateData) null;
  }
}
