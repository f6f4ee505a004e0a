/*
 * Plays the sprites as a flipbook at 0.05 seconds per frame, then clears the sprite. Calling Play
 * again stops the running animation and restarts it from the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickCursor : MonoBehaviour
{
    SpriteRenderer sr;

    const float spriteTime = 0.05f;
    public Sprite[] sprites;

    IEnumerator corutine;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void Play()
    {
        if (corutine != null) {
            StopCoroutine(corutine);
        }

        corutine = ChangeSprites();
        StartCoroutine(corutine);

        
    }

    IEnumerator ChangeSprites()
    {

        foreach (Sprite sprite in sprites)
        {
            sr.sprite = sprite;
            yield return new WaitForSeconds(spriteTime);
        }

        sr.sprite = null;
    }
}
