using TMPro;
using UnityEngine;

// The language dropdown of the settings panel: its index is a Language value.
public class DropDown_I18N : MonoBehaviour
{
    public TMP_Dropdown dropdown;

    void Start()
    {
        dropdown.onValueChanged.AddListener(OnChangeLanguage);
    }

    public void OnChangeLanguage(int index)
    {
        MainController.Instance.i18N_Controller.ChangeLanguage((Language)index);
    }
}
