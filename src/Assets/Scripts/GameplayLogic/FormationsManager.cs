/*
 * Three static lists of five offsets each, all on the XZ plane with y at zero; the first entry of
 * every list is the origin.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FormationsManager
{
    public static List<Vector3> trojkat = new List<Vector3>() { new Vector3(0f, 0f, 0f), new Vector3(-1.1f, 0f, .5f), new Vector3(-1.1f, 0f, -.5f), new Vector3(-2.2f, 0f, .5f), new Vector3(-2.2f, 0f, -.5f) };
    public static List<Vector3> prostokat = new List<Vector3>() { new Vector3(0f, 0f, 0f), new Vector3(1.1f, 0f, .5f), new Vector3(1.1f, 0f, -.5f), new Vector3(2.2f, 0f, .5f), new Vector3(2.2f, 0f, -.5f) };
    /// <summary>
    /// Unlike the other two lists, every offset here lies on one line along negative x, with a gap
    /// of about 1.35 units between neighbours.
    /// </summary>
    public static List<Vector3> kolo = new List<Vector3>() { new Vector3(0f, 0f, 0f), new Vector3(-1.37f, 0f, 0f), new Vector3(-2.7f, 0f, 0f), new Vector3(-4.05f, 0f, 0f), new Vector3(-5.4f, 0f, 0f) };
}
