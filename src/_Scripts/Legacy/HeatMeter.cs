/*
 * Tracks a heat value that AddHeat raises and Update decays toward zero, clamping it to the 0–1.05
 * range after each decay and raising Changed on every change.
 */
using UnityEngine;

public class HeatMeter {
    public float Heat { get; protected set; }
    public bool Changed;

    float k = 0.4f;
    public bool AddHeat(float value)
    {
        Heat += value;
        Changed = true;

        // Returns true once heat exceeds 1; AddHeat itself does not clamp, so heat can exceed 1.05
        // until the next Update.
        return Heat > 1f;
    }

    public void Update(float deltaTime)
    {
        // Update heat
        if (Heat == 0)
            return;
        
        Changed = true;
        // Decay scales with heat but uses at least 0.25: heat 0.5 with deltaTime 0.1 loses
        // 0.4×0.5×0.1 = 0.02, while heat 0.1 still loses 0.01.
        Heat -= k * Mathf.Clamp(Heat, 0.25f, 1f) * deltaTime;

        Heat = Mathf.Clamp(Heat, 0f, 1.05f);
    }
}
