/*
 * Times out an uncollected power-up orb. After time seconds the sprite starts blinking every
 * blinkTime seconds. Once blinkTimeOut more seconds have passed, the orb is returned to the pool
 * unless it has already been collected.
 */
using System.Collections;
using UnityEngine;

public class ReturnOrbToPool : MonoBehaviour
{
    private PickupEffectOrbBrain orbBrain;
    public float time;
    public float blinkTimeOut;
    public float blinkTime;
    private float timeCounter;
    private float blinkCounter;
    public SpriteRenderer sprite;
    private bool isBlinking;

    void OnEnable()
    {
        orbBrain = gameObject.GetComponent<PickupEffectOrbBrain>();
        // Resets the counters and the sprite each time the object is enabled, so a reused orb
        // starts its timeout afresh.
        timeCounter = 0;
        blinkCounter = 0;
        isBlinking = false;
        sprite.enabled = true;
    }

    void Update()
    {
        if (!isBlinking)
        {
            timeCounter += Time.deltaTime;
        }

        if (timeCounter > time)
        {
            StartCoroutine(Blink());
            isBlinking = true;
            // Zeroing the counter while isBlinking stays true keeps this branch from starting a
            // second coroutine.
            timeCounter = 0;
        }

        if (isBlinking)
        {
            blinkCounter += Time.deltaTime;
            if (blinkCounter > blinkTimeOut && !orbBrain.Collected)
            {
                orbBrain.ReturnToPool();
            }
        }
    }

    IEnumerator Blink()
    {
        while (gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(blinkTime);
            sprite.enabled = !sprite.enabled;
        }
        sprite.enabled = true;
    }
}
