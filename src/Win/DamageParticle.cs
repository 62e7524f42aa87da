/*
 * A pooled floating number. SetValues places it, sets its text and colour, and starts its
 * lifetime. Update then lifts it each frame. Once the time is up, it goes back to the pool under
 * the key "DamageParticle", or is destroyed if there is no pool.
 */
using System.Collections;
using UnityEngine;

/// <summary>A floating damage (or heal) number, taken from the "DamageParticle" pool and returned after its lifetime.</summary>
public class DamageParticle : MonoBehaviour
{
    public TextMesh Text;
    public Color DamageColor = Color.red;
    public Color HealColor = Color.green;
    public float LifeTime = 1f;
    public float RiseSpeed = 1f;

    public string Value { get; private set; }
    public bool IsDamage { get; private set; }

    private float _timeLeft;

    protected void Awake()
    {
        if (Text == null)
        {
            Text = GetComponentInChildren<TextMesh>();
        }
    }

    /// <summary>
    /// Must be called on every reuse. Until then _timeLeft is zero and Update does nothing.
    /// </summary>
    public void SetValues(Vector3 position, string text, bool isDamage)
    {
        transform.position = position;
        Value = text;
        IsDamage = isDamage;
        if (Text != null)
        {
            Text.text = text;
            Text.color = isDamage ? DamageColor : HealColor;
        }
        _timeLeft = LifeTime;
    }

    protected void Update()
    {
        // After the hand-back _timeLeft is at or below zero, so a pooled instance stays idle until
        // the next SetValues.
        if (_timeLeft <= 0)
        {
            return;
        }
        // Example: with RiseSpeed 1 and LifeTime 1, it rises about one unit before it is pooled.
        transform.position += Vector3.up * RiseSpeed * Time.deltaTime;
        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0)
        {
            if (GameObjectPool.I != null)
            {
                GameObjectPool.I.PoolObject("DamageParticle", gameObject, null);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
