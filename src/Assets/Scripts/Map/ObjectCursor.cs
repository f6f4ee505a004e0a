/*
 * Highlights a box collider by sizing the sprite to the collider size scaled by its object's local
 * scale, and follows it each frame. The sprite shows full white for 0.4 seconds, fades out over
 * 0.2 seconds, then hides and detaches. Calling Play again restarts the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectCursor : MonoBehaviour {

    SpriteRenderer sr;
    IEnumerator fade;

    const float onTime = 0.4f;
    const float fadeTime = 0.2f;

    BoxCollider2D attachedCollider;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void Play(Collider2D collider)
    {
        // The collider must be a BoxCollider2D. For any other type the as cast yields null and
        // reading size below throws.
        attachedCollider = collider as BoxCollider2D;

        Vector2 size = attachedCollider.size;
        size.Scale(attachedCollider.transform.localScale);
        sr.size = size;
        UpdatePosition();

        if (fade != null)
        {
            StopCoroutine(fade);
        }

        fade = Fade();
        StartCoroutine(fade);

    }

    void Update()
    {
        if (attachedCollider != null)
        {
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        transform.position = attachedCollider.transform.position;
        transform.Translate(attachedCollider.offset.x, attachedCollider.offset.y, 0);
    }

    IEnumerator Fade()
    {
        sr.enabled = true;

        Color color = Color.white;
        sr.color = color;

        yield return new WaitForSeconds(onTime);

        while (color.a > 0)
        {
            yield return null;

            // Alpha falls by deltaTime / 0.2 each frame, so it reaches zero about 0.2 seconds
            // after the hold ends.
            color.a -= Time.deltaTime / fadeTime;
            sr.color = color;
        }

        sr.enabled = false;
        attachedCollider = null;
    }

}
