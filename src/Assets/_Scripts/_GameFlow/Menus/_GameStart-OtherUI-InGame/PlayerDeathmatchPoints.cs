/*
 * Shows one marker per point needed to win a deathmatch, lighting the first N markers for N points
 * and, when inGamePoints is set, reading N each frame from the player's Valkyrie kill count.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerDeathmatchPoints : MonoBehaviour
{
	public GameObject pointGo;
	public Transform pointGoParrent;
	public TextMeshProUGUI nameLabel;
	private List<DeathmatchSinglePoint> _pointsGo;

	/// <summary>
	/// Starts at -1 so the first assignment always updates the markers.
	/// </summary>
	private int _point = -1;

	private bool _inited;

	private VikingPlayer vikingPlayer;

	public bool inGamePoints;

	public void Update()
	{
		if (_inited && inGamePoints)
		{
			points = vikingPlayer.Valkyrie.CountVikingsKilled;
		}
	}

	public void Clean()
	{
		_inited = false;
		foreach (var pointGo in _pointsGo)
		{
			Destroy(pointGo.gameObject);
		}

		vikingPlayer = null;
		gameObject.SetActive(false);
		points = 0;
	}

	/// <summary>
	/// Does nothing once initialized until Clean runs. For playToPoints 5 and basePoints 2, five
	/// markers are made and the first two set passive; _point is set before points, so the setter
	/// sees no change and leaves them passive.
	/// </summary>
	public void Init(int playToPoints, VikingPlayer vikingPlayer, int basePoints = 0)
	{
		if (_inited)
		{
			return;
		}

		this.vikingPlayer = vikingPlayer;

		gameObject.SetActive(true);

		_pointsGo = new List<DeathmatchSinglePoint>();

		for (int i = 0; i < playToPoints; i++)
		{
			GameObject pointGoInstance = Instantiate(pointGo);
			pointGoInstance.transform.SetParent(pointGoParrent, false);
			DeathmatchSinglePoint dmPoint = pointGoInstance.GetComponent<DeathmatchSinglePoint>();

			dmPoint.SetColor(vikingPlayer._player.profile.playerColor);

			if(i < basePoints){
				dmPoint.SetActivePassive();
			}

			_pointsGo.Add(dmPoint);
		}

		_point = basePoints;
		points = basePoints;
		nameLabel.text = vikingPlayer._player.profile.profileName;

		_inited = true;
	}

	public int points
	{
		get { return _point; }
		set
		{
			// For value 3 with five markers, indexes 0 to 2 are switched on if not already active
			// and 3 to 4 switched off.
			if(_point != value){
				for (int i = 0; i < _pointsGo.Count; i++)
				{
					if (i < value)
					{
						if (!_pointsGo[i].isActive)
						{
							_pointsGo[i].SetActive();
						}
					}
					else
					{
						_pointsGo[i].SetInactive();
					}
				}

				_point = value;
			}
		}
	}
}
