/*
 * Empty NestedPrefab subclass, so all behaviour comes from the base class.
 */
using UnityEngine;
using Fenlemex;

public class NestedPrefabSharedLevelStuff : NestedPrefab
{

}
