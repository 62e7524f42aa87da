/*
 * Runs a timed chat vote over Twitch IRC. After a one-second wait it posts poolText, then counts
 * messages containing each option's keyword for poolTime seconds. It then invokes the winning
 * option's UnityEvent and announces the winner. If IRC is not connected, the whole GameObject is
 * destroyed instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

public class TwitchPool : MonoBehaviour
{
    private bool poolIsOver = false;

    [SerializeField] List<PoolOption> poolOptions;

    public float poolTime = 30;
    public string poolText = "Chcesz właczyc New Game czy Options. Wpisz. Masz 30 sec";


    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.0f);

        if (!TwitchIrc.Instance.isConnected)
        {

            Destroy(this.gameObject);

        }
        else
        {
            TwitchIrc.Instance.OnChannelMessage += MessageRecived;
            TwitchIrc.Instance.Message(poolText);
            StartCoroutine(CheckResult());
        }
    }


    void MessageRecived(Irc.ChannelMessageEventArgs channelMessageArgs)
    {
        // Unsubscribing waits for the first message that arrives after the vote has ended.
        if (poolIsOver)
        {
            TwitchIrc.Instance.OnChannelMessage -= MessageRecived;
            return;
        }

        bool cont = false;

        // The match is a case-insensitive substring test. One message can count for several
        // options, and every matching message counts, including repeats from the same sender.
        foreach (var option in poolOptions)
        {
            if (channelMessageArgs.Message.ToLower().Contains(option.keyword.ToLower()))
            {
                option.voteCount++;
                cont = true;
            }

        }

        if (cont && !poolIsOver)
        {
            TwitchIrc.Instance.Message("Dzięki za głos: " + channelMessageArgs.From);

            var result = "Voting: ";

            foreach (var option in poolOptions)
            {
                result += string.Format("{0}: {1}, ", option.keyword, option.voteCount);
            }

            TwitchIrc.Instance.Message(result);
        }
    }

    IEnumerator CheckResult()
    {
        yield return new WaitForSeconds(poolTime);

        // Sorts highest count first. OrderBy is stable, so after Reverse the later-listed option
        // wins a tie: counts A 2, B 2, C 1 give B. This needs at least one option.
        var res = poolOptions.OrderBy(o => o.voteCount).Reverse().ToArray();

        res[0].optionAction.Invoke();

        TwitchIrc.Instance.Message("Głosowanie zakończone. Win: " + res[0].keyword);

        poolIsOver = true;
    }
}

[Serializable]
class PoolOption
{
    public string keyword;
    public int voteCount;
    public UnityEvent optionAction;
}
