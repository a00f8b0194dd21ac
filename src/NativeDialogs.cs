/*
 * Bridges native yes/no dialogs to NotificationSystem. PopupView remembers who asked and, on a YES
 * or NO answer, publishes a DialogPopupEvent that carries the answer and that sender.
 */
using UnityEngine;
using UnityEngine.Events;

public class IOSNative
{
    public static void showDialog(string title, string message, string yes, string no)
    {
    }
}

public class DialogPopupEvent
{
    public bool m_ok;
    public Object m_sender;

    public DialogPopupEvent(bool p_ok, Object p_sender)
    {
        m_sender = p_sender;
        m_ok = p_ok;
    }
};

public class PopupView : MonoBehaviour
{
    private Object _sender;

    void Awake()
    {
        // The last PopupView to wake becomes Instance, and CreateDialogPopup needs one to exist.
        Instance = this;
    }

    void OnEnable()
    {
        // Receives answers only while enabled.
        IOSDialog.onDialogPopupComplete += OnDialogPopupComplete;
    }

    void OnDisable()
    {
        IOSDialog.onDialogPopupComplete -= OnDialogPopupComplete;
    }


    public static void CreateDialogPopup(string p_title, string p_text, string p_ok, string p_cancel, GameObject p_sender)
    {
        // Only one sender is kept, so a second dialog opened before the first is answered takes
        // over the sender.
        Instance._sender = p_sender;
        IOSDialog.Create(p_title, p_text, p_ok , p_cancel);
    }

    private void OnDialogPopupComplete(MessageState state)
    {
        // States other than YES and NO publish nothing.
        switch (state)
        {
            case MessageState.YES:
                NotificationSystem.Publish(new DialogPopupEvent(true, _sender));
                break;

            case MessageState.NO:
                NotificationSystem.Publish(new DialogPopupEvent(false, _sender));
                break;
        }
    }

    static PopupView Instance;
}
