/*
 * Cycles the scene between configured worlds, each with background layers, a grid foreground and a
 * ground material. Start copies Worlds into a linked list that begins at the first entry. Half a
 * second later, every world's BackgroundManager is cached and the layers of all worlds except the
 * first are hidden. Foregrounds and the ground renderer are registered by other components, and
 * JumpToNextWorld then swaps layers, foreground and ground material to the next node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldJumpManager : MonoBehaviour
{
    /// <summary>
    /// Entries are classes shared by reference between Worlds and the linked list, so registrations
    /// made through Worlds also reach the list nodes.
    /// </summary>
    [Serializable]
    public class WorldJumpDestination
    {
        public string Name;
        public GameObject Background;

        public BackgroundManager BackgroundManager { get; set; }

        public Material GroundMaterial;

        public GameObject GridForeground { get; set; }
    }

    public List<WorldJumpDestination> Worlds;

    private LinkedList<WorldJumpDestination> _list;
    private LinkedListNode<WorldJumpDestination> _currentNode;

    public static WorldJumpManager I { get; private set; }

    public MeshRenderer GroundRenderer { get; set; }

    /// <summary>
    /// Updates only the first world whose Name equals n.
    /// </summary>
    public void RegisterGridForegroundToDestination(string n, GameObject foreground)
    {
        var w = Worlds.Find(w1 => w1.Name == n);
        w.GridForeground = foreground;
    }

    public void RegisterGroundRenderer(MeshRenderer renderer)
    {
        GroundRenderer = renderer;
    }

    void Awake()
    {
        I = this;
    }

	void Start ()
	{
	    _list = new LinkedList<WorldJumpDestination>(Worlds);
	    _currentNode = _list.First;

	    StartCoroutine(_hideBackgrounds());
	}

	void Update () 
	{
		
	}

    private IEnumerator _hideBackgrounds()
    {
        yield return new WaitForSeconds(.5f);
        var w = Worlds[0];
        var bgm = w.Background.GetComponentInChildren<BackgroundManager>();
        w.BackgroundManager = bgm;

        for (int i = 1; i < Worlds.Count; i++)
        {
            w = Worlds[i];

            bgm = w.Background.GetComponentInChildren<BackgroundManager>();
            w.BackgroundManager = bgm;

            foreach (var layer in w.BackgroundManager.Layers)
            {
                if (layer.BackgroundsParent == null) continue;

                layer.BackgroundsParent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs the background caching to have run, and both worlds' foregrounds and the ground
    /// renderer to be registered, because each is used without a null check.
    /// </summary>
    public void JumpToNextWorld()
    {
        var next = _currentNode.NextOrFirst();

        var cur = _currentNode.Value;
        var nex = next.Value;

        foreach (var layer in cur.BackgroundManager.Layers)
        {
            if (layer.BackgroundsParent == null) continue;

            layer.BackgroundsParent.SetActive(false);
        }

        foreach (var layer in nex.BackgroundManager.Layers)
        {
            if (layer.BackgroundsParent == null) continue;

            layer.BackgroundsParent.SetActive(true);
        }

        cur.GridForeground.SetActive(false);
        nex.GridForeground.SetActive(true);

        GroundRenderer.sharedMaterial = nex.GroundMaterial;

        _currentNode = next;
    }
}
