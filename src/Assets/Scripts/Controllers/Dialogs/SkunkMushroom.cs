/*
 * Damageable mushroom that grows a child effect named SkunkVFX while the player is inside a box
 * around it, and shrinks it when the player leaves. Update detects entering and leaving, then
 * starts one coroutine and stops the opposite one, so only one changes the scale at a time. Both
 * work on the same skunkScale, so a reversal continues from the current size instead of jumping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkunkMushroom : DamagableUI
{
    private const float showTime = 0.2f;

    private Transform player;
    private bool insideVision;
    private GameObject skunkChild;
    private float skunkScale;

    private IEnumerator hideCorutine;
    private IEnumerator showCorutine;

    private void Awake()
    {
        skunkChild = transform.FindChild("SkunkVFX").gameObject;
        skunkChild.SetActive(false);
        // skunkScale is still 0 here, so the effect starts hidden at zero size.
        skunkChild.transform.localScale = new Vector3(skunkScale, skunkScale, 1f);
    }

    protected override void Start()
    {
        base.Start();
        player = Singleton<Player>.instance.transform;
    }

    protected override void Update()
    {
        base.Update();

        Vector3 dif = player.position - transform.position;
        // The box reaches 4 units either side on x and 3 on z.
        if (Mathf.Abs(dif.x) < 4f && Mathf.Abs(dif.z) < 3f)
        {
            if (!insideVision)
            {
                insideVision = true;
                if (hideCorutine != null)
                    StopCoroutine(hideCorutine);
                showCorutine = ShowFace();
                StartCoroutine(showCorutine);
            }
        }
        else if (insideVision)
        {
            insideVision = false;
            if (showCorutine != null)
                StopCoroutine(showCorutine);
            hideCorutine = HideFace();
            StartCoroutine(hideCorutine);
        }
    }

    private IEnumerator ShowFace()
    {
        skunkChild.SetActive(true);
        while (skunkScale < 1f)
        {
            // Each frame adds deltaTime/0.2, so growing from 0 to 1 takes about 0.2 s, and from
            // half size about 0.1 s.
            skunkScale = Mathf.Min(1f, skunkScale + Time.deltaTime / showTime);
            skunkChild.transform.localScale = new Vector3(skunkScale, skunkScale, 1f);
            yield return null;
        }
    }

    private IEnumerator HideFace()
    {
        while (skunkScale > 0f)
        {
            skunkScale = Mathf.Max(0f, skunkScale - Time.deltaTime / showTime);
            skunkChild.transform.localScale = new Vector3(skunkScale, skunkScale, 1f);
            yield return null;
        }
        // The effect is deactivated only once fully shrunk; a hide stopped midway leaves it
        // active.
        skunkChild.SetActive(false);
    }

    protected override void OnDeath()
    {
        // Only this component and the effect are destroyed, which stops the tracking; the mushroom
        // object itself stays.
        Destroy(this);
        Destroy(skunkChild);
    }
}
