/*
 * Copies the Twitch username, OAuth token and channel from the global profile into the TwitchIrc
 * instance, then connects, after those values are set, only if auto-connect is enabled.
 */
using UnityEngine;

public class TwitchSettings : MonoBehaviour
{
    void Start()
    {
        TwitchIrc.Instance.Username = GameProfileManager.Instance.globalProfile.TwitchUsername;
        TwitchIrc.Instance.OauthToken = GameProfileManager.Instance.globalProfile.TwitchOAuth;
        TwitchIrc.Instance.Channel = GameProfileManager.Instance.globalProfile.TwitchChannel;

        if (GameProfileManager.Instance.globalProfile.TwitchAutoConnect)
        {
            TwitchIrc.Instance.Connect();
        }
    }
}
