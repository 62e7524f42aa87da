/*
 * Keeps an inspector-set list of named background layers, each pointing at the parent object
 * holding that layer's backgrounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The parallax background layers of a world.</summary>
public class BackgroundManager : MonoBehaviour
{
    [Serializable]
    public class BackgroundLayer
    {
        public string Name;
        public GameObject BackgroundsParent;
    }

    public List<BackgroundLayer> Layers = new List<BackgroundLayer>();
}
