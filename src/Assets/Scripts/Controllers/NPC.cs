/*
 * Interacting opens the dialog named by startDialog and shows the avatar sprite.
 */
using UnityEngine;

public class NPC : MonoBehaviour, IInteractable
{
    public Sprite avatar;
    public string startDialog;

    void IInteractable.Interact()
    {
        Singleton<DialogController>.instance.StartDialog(startDialog, avatar);
    }
}
