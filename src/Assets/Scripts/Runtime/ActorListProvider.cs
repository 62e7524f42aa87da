/*
 * Keeps an inspector-editable list of ActorBrain references as a component on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorListProvider : MonoBehaviour
{
    public List<ActorBrain> List = new List<ActorBrain>();
}
