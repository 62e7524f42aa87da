/*
 * Only holds a TextAsset reference in xo_manifest and has no behaviour.
 */
using UnityEngine;

public class XboxManagers : MonoBehaviour
{
    public TextAsset xo_manifest;
}
