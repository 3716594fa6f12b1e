/// <summary>
/// Lets the player rename a hero through a text input field that hides itself once editing ends.
/// init stores the name object and hooks the field's end-edit and value-changed events, so it must
/// run before any editing. A ShowRename method then binds a hero and opens the field with that
/// hero's current custom name. While the player types, the text is cut to a width budget. When
/// editing ends, the name is written to the hero's unit, open views of that hero are refreshed, and
/// the component deactivates its GameObject.
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class RenameController : UnityEngine.MonoBehaviour
{
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
  public TMPro.TMP_InputField nameInputField;
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
  public HeroManager cur_hero;
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
  public int customLimit = 11;
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting \'Obfuscate Public unity fields\' is deactivated.")]
  public UnityEngine.GameObject heroName_obj;

  private void OnNameEditEnd(string value)
  {
    // Without a hero and unit there is nothing to rename, so the field just closes.
    if (this.cur_hero == null || this.cur_hero.heroUnit == null)
    {
      this.nameInputField.DeactivateInputField(false);
      this.gameObject.SetActive(false);
    }
    else
    {
      string newName = value;
      // Entering exactly this stored string resets the custom name to the translated default hero
      // name instead of storing the text.
      if (newName == Strings.StringTable.GetString114())
        this.cur_hero.heroUnit.custom_name = MainController.Instance.i18N_Controller.Translate(this.cur_hero.heroUnit.heroName);
      else
        this.cur_hero.heroUnit.custom_name = newName;
      if (UIController.Instance != null && UIController.Instance.pnHeroInfo != null)
      {
        PnHeroInfo component = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
        // The info panel is refreshed only when it shows this same hero.
        if (component != null && component.cur_hero == this.cur_hero)
          component.RequestRefresh();
      }
      if (PnHeroManager.Instance != null)
        PnHeroManager.Instance.RefreshHeroList();
      // Moves the name object back to x = 0 and keeps its y and z.
      this.heroName_obj.transform.localPosition = new UnityEngine.Vector3(0.0f, this.heroName_obj.transform.localPosition.y, this.heroName_obj.transform.localPosition.z);
      this.nameInputField.DeactivateInputField(false);
      this.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Binds the hero and opens the field filled with its custom name; hero and its heroUnit must be
  /// non-null.
  /// </summary>
  public void ShowRenameFor(HeroManager hero)
  {
    this.cur_hero = hero;
    this.nameInputField.interactable = true;
    this.nameInputField.text = hero.heroUnit.custom_name;
    this.nameInputField.ActivateInputField();
  }

  private void OnNameValueChanged(string value)
  {
    int width = 0;
    int count = 0;
    string str = value;
    // Widths are added while they still fit the limit, so count ends as the length of the longest
    // prefix that fits. With limit 11 and six wide characters the total runs 2, 4, 6, 8, 10; the
    // sixth would make 12, so count is 5.
    for (int index = 0; index < str.Length; ++index)
    {
      char ch = str[index];
      int charWidth = this.IsWideChar(ch) ? 2 : 1;
      if (width + charWidth <= this.customLimit)
      {
        width += charWidth;
        ++count;
      }
      else
        break;
    }
    // The text is rewritten only when something was cut, so text that fits is left untouched.
    if (count < value.Length)
      this.nameInputField.text = value.Substring(0, count);
    if (this.heroName_obj != null)
      this.heroName_obj.transform.localPosition = new UnityEngine.Vector3(0.0f, this.heroName_obj.transform.localPosition.y, this.heroName_obj.transform.localPosition.z);
  }

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void OnDisable()
  {
  }

  /// <summary>
  /// Does the same as ShowRenameFor.
  /// </summary>
  public void ShowRenameForHero(HeroManager hero)
  {
    this.cur_hero = hero;
    this.nameInputField.interactable = true;
    this.nameInputField.text = hero.heroUnit.custom_name;
    this.nameInputField.ActivateInputField();
  }

  public void ShowRenameForUnit(HeroManager hero)
  {
    this.cur_hero = hero;
    this.nameInputField.interactable = true;
    this.nameInputField.text = hero.heroUnit.custom_name;
    this.nameInputField.ActivateInputField();
  }

  private bool IsWideChar(char ch)
  {
    // Any character outside this inclusive range counts as width 1.
    return ch >= 19968 && ch <= 40959;
  }

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a gui method.")]
  public void init(UnityEngine.GameObject heroName)
  {
    this.heroName_obj = heroName;
    // Registering these handlers connects the field to this component; without init, input is
    // neither limited nor saved.
    this.nameInputField.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnNameEditEnd));
    this.nameInputField.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<string>(this.OnNameValueChanged));
  }

  public void ShowRenameForCard(HeroManager hero)
  {
    this.cur_hero = hero;
    this.nameInputField.interactable = true;
    this.nameInputField.text = hero.heroUnit.custom_name;
    this.nameInputField.ActivateInputField();
  }
}
