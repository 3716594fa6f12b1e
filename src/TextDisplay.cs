/*
 * Types a string into a TextMeshPro label one character at a time, then destroys the parent
 * object. Each public method stores the string and starts the same coroutine, so calling them
 * again before it finishes runs several coroutines that write to one label.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro; // 引入TextMeshPro命名空间
using UnityEngine;

public class TextDisplay : MonoBehaviour
{
    public TextMeshProUGUI uiText; // 使用TextMeshProUGUI而不是Text
    public float delay = 0.1f; // 每个字符之间的延迟
    public float exitTime = 2f; // 完成后等待退出的时间
    private string message;

    public void ShowMessage(string a)
    {
        message = a;
        Debug.Log("TextDisplay:" + message);
        StartCoroutine(TypeOut(message));
    }
    public void DisplayMessage(string a)
    {
        message = a;
        Debug.Log("TextDisplay:" + message);
        StartCoroutine(TypeOut(message));
    }

    public void PrintMessage(string a)
    {
        message = a;
        Debug.Log("TextDisplay:" + message);
        StartCoroutine(TypeOut(message));
    }

    public void RevealText(string a)
    {
        message = a;
        Debug.Log("TextDisplay:" + message);
        StartCoroutine(TypeOut(message));
    }

    IEnumerator TypeOut(string message)
    {
        // The label is fetched from this GameObject, replacing any inspector assignment.
        uiText = GetComponent<TextMeshProUGUI>();
        uiText.text = "";
        for (int i = 0; i < message.Length; i++)
        {
            char letter = message[i];
            // Newlines skip the delay and the final-character check.
            if (letter == '\n')
            {
                uiText.text += "\n";
                continue;
            }
            uiText.text += letter.ToString();

            // After the last character it waits one second, not exitTime. Destroying the parent
            // also removes this object, ending the coroutine.
            if (i == message.Length - 1)
            {
                //判断如果是最后一个就停一会儿，再销毁对话
                yield return new WaitForSeconds(1f); // 等待1秒后退出
                if (transform.parent != null)
                {
                    Destroy(this.transform.parent.gameObject);

                    //整体对话框将被删除
                }
            }

            // Any "■" characters are stripped from the text shown so far.
            uiText.text = uiText.text.Replace("■", "");

            yield return new WaitForSeconds(delay);
        }
    }
}
