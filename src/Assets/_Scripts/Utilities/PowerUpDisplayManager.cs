/*
 * Shows a row of icons over an actor: its power-ups, or, for a champion or unique enemy, its
 * special skill icons. Start clears the icons, takes the ActorBrain from a parent and waits until
 * its power-up manager exists. It then subscribes so each new or used power-up refreshes the row.
 * Only a non-special actor goes on to wait for stats and subscribe to death, enable and state
 * changes. PowerUpImage wraps one icon slot and tracks whether it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpDisplayManager : MonoBehaviour
{
    //—————————————————————————————————————————————————————
    public PowerUpImage[] icons;
    private ActorBrain _actor;
    
    public bool distinct = true;

    //—————————————————————————————————————————————————————
    private System.Action<EnemyBrain> _turnedOutToBeSpecialAction = null;
    
    private System.Collections.IEnumerator Start()
    {
        Clean();

        ActorBrain brain = GetComponentInParent<ActorBrain>();
        if ( brain != null )
        {
            _actor = brain;
            yield return StartCoroutine(CouroutineInit());
            
            // A special enemy stops here, so this component gives it no death, enable or state
            // handlers.
            if ( !CheckIfEnemyIsSpecial() )
            {
                yield return StartCoroutine(CheckIfPossessed());
            }
        }
    }
    
    private IEnumerator CheckIfPossessed()
    {
        while ( _actor.AffectedStats == null )
        {
            yield return null;
        }

        _actor.Died.Add(OnDied);
        _actor.OnActorEnabled.Add(OnActorEnabled);
        ActorState state = _actor.AffectedStats.ActorState;
        if ( state == ActorState.Possessed )
        {
        }
        // observe future changes
        _actor.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
    }
    
    private void OnActorEnabled(ActorBrain actor)
    {
        Show();
    }
    
    /// <summary>
    /// The special-type subscription is made even when the enemy is not yet special. A later
    /// promotion then shows its skill icons, and a change back to Normal hides the row. The
    /// delegate is created once and reused.
    /// </summary>
    public bool CheckIfEnemyIsSpecial()
    {
        EnemyBrain enemy = _actor as EnemyBrain;
        if ( enemy != null )
        {
            if ( _turnedOutToBeSpecialAction == null )
            {
                _turnedOutToBeSpecialAction = _turnedOutToBeSpecial;
            }
            enemy.SpecialTypeChanged.Add( _turnedOutToBeSpecialAction);
            if ( enemy.IsSpecial == SpecialType.Champion ||  enemy.IsSpecial == SpecialType.Unique )
            { 
                MakeSpecialEnemy(enemy.specialSkillsIcons);
                return true;
            }
        }

        return false;
    }

    private void _turnedOutToBeSpecial(EnemyBrain e)
    {
        if ( e.IsSpecial == SpecialType.Champion ||  e.IsSpecial == SpecialType.Unique )
        {
            MakeSpecialEnemy(e.specialSkillsIcons);
        } 
        else if ( e.IsSpecial == SpecialType.Normal )
        {
            Hide();
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].Deactivate();
            }
        }
    }

    
    /// <summary>
    /// Slots are filled in order and any beyond the sprite count are turned off; sprites beyond the
    /// slot count are not shown.
    /// </summary>
    public void MakeSpecialEnemy(List<Sprite> sprites)
    {
        Show();
        for (int i = 0; i < icons.Length; i++)
        {
            if ( i < sprites.Count )
            {
                icons[i].Activate(sprites[i]);
            }
            else
            {
                icons[i].Deactivate();
            }
        }
        
    }

    protected void OnDied(ActorBrain actor, DeathHandler died)
    {
        Hide();
    }

    protected virtual void OnVikingStateChanged(Stats stats, ActorState state)
    {
    }

    protected void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The this == null test uses Unity's overloaded equality, which is true for a destroyed
    /// object, so a death event arriving after destruction does nothing.
    /// </summary>
    protected virtual void Hide()
    {
        if ( this == null )
        {
            return;
        }
        if ( gameObject == null )
        {
            return;
        }
        gameObject.SetActive(false);
    }

    //—————————————————————————————————————————————————————
    public void Init(ActorBrain brain)
    {
        // Unlike the Start path, this only subscribes to power-up events, not to special type,
        // death or enable changes.
        _actor = brain;
        StartCoroutine(CouroutineInit());
    }
    
    private IEnumerator CouroutineInit()
    {
        if ( _actor == null )
        {
            Debug.LogError( "Actor is null at PowerUpDisplayManager.CouroutineInit, Inited With a null brain." );
            yield break;
        }
        while ( _actor.powerUpManager == null )
        {
            yield return null;
        }
        _actor.powerUpManager.OnNewPowerUp += PowerUpManager_newPowerUp;
        _actor.powerUpManager.OnUsePowerUp += PowerUpManager_usePowerUp;
    }

    /// <summary>
    /// With three icon slots and two power-ups from GetListOfStats, slots 0 and 1 show those icons
    /// and slot 2 is turned off; distinct is passed through to that query.
    /// </summary>
    public void Refresh()
    {
        List<PowerUp> PowerUps = _actor.powerUpManager.GetListOfStats(distinct);
        
        for (int i = 0; i < icons.Length; i++)
        {
            if ( i < PowerUps.Count )
            {
                icons[i].Activate(PowerUps[i].icon);
            }
            else
            {
                icons[i].Deactivate();
            }
        }
    }

    public void Clean()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].Deactivate();
        }
    }

    private void PowerUpManager_usePowerUp(object sender, System.EventArgs e)
    {
        Refresh();
    }

    private void PowerUpManager_newPowerUp(object sender, System.EventArgs e)
    {
        Refresh();
    }
}

[System.Serializable]
public class PowerUpImage
{
    public Image image;
    [HideInInspector] public bool isActive;

    /// <summary>
    /// Sets the sprite every time but switches the object on only when it is off; isActive records
    /// the last call.
    /// </summary>
    public void Activate(Sprite icon)
    {
        image.sprite = icon;
        if ( !image.gameObject.activeSelf )
        {
            image.gameObject.SetActive(true);

        }
        isActive = true;
    }

    public void Deactivate()
    {
        if ( image.gameObject.activeSelf )
        {
                image.gameObject.SetActive(false);
        }
        isActive = false;
        
    }
    
}
