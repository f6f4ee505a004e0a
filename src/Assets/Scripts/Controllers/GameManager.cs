using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    public AudioClip ambientMusic;

    // the tilted ground that PositionAligner projects onto
    public Plane groundPlane = new Plane(new Vector3(0, Utils.cosA, -Utils.sinA), Vector3.zero);
}
