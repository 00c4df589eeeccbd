// Stand-in for NGUI's UIButtonMessage, written from the game's calls: on its trigger it sends functionName, with
// its own object as the argument, to target (or to its own object) by SendMessage.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnHover(bool isOver)
    {
        if (trigger == (isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut))
            Send();
    }

    void OnPress(bool isPressed)
    {
        if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease))
            Send();
    }

    void OnClick()
    {
        if (trigger == Trigger.OnClick)
            Send();
    }

    void OnDoubleClick()
    {
        if (trigger == Trigger.OnDoubleClick)
            Send();
    }

    void Send()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
            return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
