using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen game log: every message GamePanelLog prints becomes a button under content, and a
/// message with a callback runs it when clicked. The newest message is first in messages.
/// </summary>
public class IGameLog : MonoBehaviour
{
    [SerializeField]
    protected Button messagePrefab;

    [SerializeField]
    protected Transform content;

    protected LinkedList<Button> messages = new LinkedList<Button>();

    protected virtual void Awake()
    {
        GamePanelLog.Instance.OnPrintMessage += this.Print;
    }

    protected virtual void OnDestroy()
    {
        GamePanelLog.Instance.OnPrintMessage -= this.Print;
    }

    private void Print(GameLogMessage message)
    {
        Button button = Instantiate(this.messagePrefab);
        button.SetParent(this.content);
        button.transform.localScale = Vector3.one;
        button.GetComponentInChildren<Text>().text = message.Text;
        if (message.Callback != null)
        {
            button.onClick.AddListener(() => message.Callback());
        }
        this.messages.AddFirst(button);
        this.PostPrintCallback();
    }

    protected virtual void PostPrintCallback()
    {
    }
}
