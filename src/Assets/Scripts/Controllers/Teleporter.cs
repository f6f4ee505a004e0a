/*
 * Interacting stores the spawn point in GlobalSaver and loads the named scene, where Player warps
 * to that point if the start override flag is set.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour, IInteractable
{
    public Vector3 position;
    public string scene;

    #region IInteractable implementation

    void IInteractable.Interact()
    {
        GlobalSaver.instance.playerStartPoint = position;
        GlobalSaver.instance.LoadeScene(scene);
	}

    #endregion
}
