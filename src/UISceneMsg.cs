/*
 * Shows a short-lived popup message. It sets the localized font and text, hands the delay to
 * tweens keyed "1" on the text and background, and activates itself. It schedules its own removal,
 * then places itself above the mouse or relative to a target, and colors the text by message type.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISceneMsg : MonoBehaviour
{
    public GameObject t_msg;
    public GameObject bg;
    public Color red;
    public Color normal;
    public Color green;
    private void Start()
    {

    }
    // Update is called once per frame
    private void Update()
    {

    }
    public void SetMessageText(string msg)
    {
        MainController.Instance.i18N_Controller.ApplyFontToGameObject(t_msg);
        t_msg.GetComponent<TextMeshProUGUI>().text = msg;
    }
    public void ShowMessageAtPosition(string msg, string msg_type, Transform target = null, float _delay = 0)
    {
        SetMessageText(msg);
        TweenHelper.AddTweenDelay(t_msg, "1", _delay);
        TweenHelper.AddTweenDelay(bg, "1", _delay);
        this.gameObject.SetActive(true);
        // The string names the private parameterless Destroy below; with _delay 0.5 the object is
        // removed at 2.5 seconds.
        Invoke("Destroy", _delay + 2);
        if (target == null)
        {
            // The mouse screen point is mapped to world space by the UI camera and raised 30
            // units.
            this.transform.position = MainController.Instance.UICamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition) + new Vector3(0, 30, 0);
            // Local z is zeroed so the popup sits on the canvas plane.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0);
            CommonUtility.KeepRectInsideCanvas(this.GetComponent<RectTransform>());
        }
        else
        {
            this.transform.position = CommonUtility.ComputeOffsetPosition(this.transform, target, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0);
            CommonUtility.KeepRectInsideCanvas(this.GetComponent<RectTransform>());
        }

        // Any other msg_type leaves the text color unchanged.
        switch (msg_type)
        {
            case MessageColor.Red:
                t_msg.GetComponent<TextMeshProUGUI>().color = red;
                break;
            case MessageColor.Green:
                t_msg.GetComponent<TextMeshProUGUI>().color = green;
                break;
            case MessageColor.Normal:
                t_msg.GetComponent<TextMeshProUGUI>().color = normal;
                break;
        }
    }
    private void Destroy()
    {
        // Passing an argument resolves to Unity's Object.Destroy, not this method.
        Destroy(this.gameObject);
    }
}
