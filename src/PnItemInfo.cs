/*
 * Shows a hover panel for one currency-table entry. It looks the entry up by id, fills the icon,
 * translated name and price, then moves the panel to the mouse. ClosePanel hides it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The tooltip of an inventory item (BarInventoryItem hover): its icon, name and sell price, beside the mouse.
public class PnItemInfo : MonoBehaviour
{
    public Image img_item;
    public TextMeshProUGUI t_name;
    public TextMeshProUGUI t_price;

    public void ShowItemInfo(string itemId)
    {
        CurrencyEntry item = CurrencyTable.GetDataById(itemId);
        // An unknown id returns before activation, so the panel keeps its previous state and
        // contents.
        if (item == null)
        {
            return;
        }
        gameObject.SetActive(true);
        img_item.sprite = Resources.Load<Sprite>(item.GetIconPath());
        t_name.text = MainController.Instance.i18N_Controller.Translate(item.GetName(), t_name.gameObject);
        t_price.text = item.GetPrice();
        transform.position = Input.mousePosition;
        // This runs after the move to the mouse, so it shifts the panel back inside the canvas
        // when it would overflow.
        CommonUtility.KeepRectInsideCanvas(GetComponent<RectTransform>());
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
