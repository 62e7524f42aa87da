/// <summary>
/// Fires Callback once per wave: the first wave fires when Delay runs out, and later waves follow
/// at even spacing so the last one lands Duration after the first. Start must run before Update,
/// and Update does nothing once all waves have fired.
/// </summary>
public class ReinforcementsCallerBlackBox
{
    public float Duration = -1f;

    public float Delay = -1f;

    public int Waves = 1;

    private float _waveCounterDuration;

    private float _waveCounter;

    private float _delayCounter;

    private int _wavesLeft;

    public System.Action Callback;

    public void Start()
    {
        _delayCounter = Delay;
        // Starting at zero makes the first wave fire on the first Update when Delay is not
        // positive.
        _waveCounter = 0;
        if (Waves > 1 && Duration > 0)
        {
            // Duration 10 and Waves 3 give a spacing of 5. Otherwise the spacing keeps its old
            // value, which is zero on a new instance, so the remaining waves fire in one Update.
            _waveCounterDuration = Duration / (Waves - 1);
        }
        _wavesLeft = Waves;
    }

    public void Update(float deltaTime)
    {
        if (_wavesLeft <= 0)
        {
            return;
        }
        if (_delayCounter > 0)
        {
            _delayCounter -= deltaTime;
            if (_delayCounter <= 0)
            {
                Callback?.Invoke();
                _wavesLeft--;
                _waveCounter = _waveCounterDuration;
                return;
            }
        }
        if (_delayCounter > 0)
        {
            return;
        }
        _waveCounter -= deltaTime;
        while (_waveCounter <= 0 && _wavesLeft > 0)
        {
            Callback?.Invoke();
            _wavesLeft--;
            _waveCounter += _waveCounterDuration;
        }
    }
}
