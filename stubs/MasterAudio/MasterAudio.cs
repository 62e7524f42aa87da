// Stand-in for Master Audio (DarkTonic.MasterAudio): the namespace only. src imports it (EffectBehaviour, lifeBrain) but calls nothing from it.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio : UnityEngine.MonoBehaviour { }
}
