/*
 * On start, collects the colliders of every object tagged Blocks. It registers them as trigger
 * colliders on this object's particle system, in the order the tag search returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlocksAsTriggers : MonoBehaviour
{
    private List<Collider> _triggers = new List<Collider>();

    void Start()
    {
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("Blocks");
        for (int i = 0; i < blocks.Length; i++)
        {
            Collider blockCollider = blocks[i].GetComponent<Collider>();
            _triggers.Add(blockCollider);
        }

        var trigger = particleSystem.trigger;
        // If the trigger module allows fewer colliders than were found, it logs and registers none
        // of them.
        if (trigger.maxColliderCount < _triggers.Count)
        {
            Debug.LogErrorFormat("maxColliderCount is less than the number of Blocks triggers loaded");
            return;
        }

        for (int i = 0; i < _triggers.Count; i++)
        {
            trigger.SetCollider(i, _triggers[i]);
        }
    }
}
