/*
 * Groups kills made close together in time into a multikill. Each counted kill restarts a
 * countdown of the falloff length. Update runs that countdown down, and when it expires it fires
 * OnSummary if two or more kills were counted, then resets the count, bonus points and list.
 * OnEach fires for the second kill and each later kill within the window.
 */
using System.Collections.Generic;

public class MultikillWatch
{
    public int KillCount { get; private set; }

    public GenericEvent<MultikillWatch> OnSummary = new GenericEvent<MultikillWatch>();

    public GenericEvent<MultikillWatch, ActorBrain> OnEach = new GenericEvent<MultikillWatch, ActorBrain>();

    private float _falloffTimer;
    private float _multikillTimer;		
    private int _multikillBonusPoints;

    private List<ActorBrain> _multikillList = new List<ActorBrain>(16);
    public List<ActorBrain> MultikillList
    {
        get { return _multikillList; }
    }

    public int BonusPoints
    {
        get { return _multikillBonusPoints; }
    }

    public MultikillWatch(Valkyrie owner, float falloffTimer)
    {

        _falloffTimer = falloffTimer;
    }	

    public void CountKillForMultikill(ActorBrain killed, int points)
    {
        var type = killed.ActorType;
        // Altars and players never count toward a multikill.
        if (type == ActorType.ALTAR || type == ActorType.PLAYER)
            return;

        // With a 2 s falloff, kills at 0 s and 1.5 s form one group, and its countdown ends at 3.5
        // s.
        _multikillTimer = _falloffTimer;
        KillCount++;
        _multikillBonusPoints += points;
        _multikillList.Add(killed);

        if (KillCount > 1)
        {
            OnEach.Invoke(this, killed);
        }
    }

    public void Update(float deltaTime)
    {
        if (_multikillTimer > 0)
        {
            _multikillTimer -= deltaTime;
            if (_multikillTimer <= 0)
            {
                if (KillCount > 1)
                {
                    OnSummary.Invoke(this);
                }
                _multikillList.Clear();
                KillCount = 0;
                _multikillBonusPoints = 0;
            }
        }
    }

    internal void Clear()
    {
        OnSummary.Clear();
        OnSummary = null;
        OnEach.Clear();
        OnEach = null;
        _multikillList.Clear();
        _multikillList = null;
    }
}
