/*
 * Keeps a level and progress points. Below the GameGlobals max level, reaching pointsForLevel
 * raises the level and discards any surplus; at the cap only losses apply. Going below zero drops
 * a level to pointsForLevel - 1, so with the default 2, level 3 losing 1 point becomes level 2
 * with 1.
 */
using UnityEngine;

public class experianceBrain : MonoBehaviour {

	public int currentPoint;
	public int level = 1;
	public int pointsForLevel = 2;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GainPoint(int point)
	{
		if (level < GameGlobals.Global.maxLevel)
		{
			this.currentPoint += point;

			if (currentPoint >= pointsForLevel)
			{
				this.level = this.level + 1;
				this.currentPoint = 0;
			}
		} 
		else if (point < 0) 
		{
			this.currentPoint += point;
		}
		
		if (currentPoint < 0) 
		{
			if (this.level > 1)
			{
				this.currentPoint = (pointsForLevel - 1);
				this.level = this.level - 1;
			}
			else
			{
				this.currentPoint = 0;
			}
		}
	}
}
