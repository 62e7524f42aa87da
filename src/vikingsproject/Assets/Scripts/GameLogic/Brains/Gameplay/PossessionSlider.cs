/*
 * Drives one possession gauge on the HUD. Value stays in 0..1, rises through Add scaled by an
 * influence factor, and decays in Update at a fixed rate per second. CheckValue turns the current
 * Value into image fill and visibility and reports when the gauge is full. A mastery band inside
 * the range is drawn as a separate arc, and Update swaps between the standard and mastery buttons
 * while Value is inside that band. Init must run first, because it sets the rates and resets
 * Value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents slider for single possession on HUD
/// </summary>
[System.Serializable]
public class PossessionSlider
{
	public bool CheckMastery()
	{
		return MasteryRange.IsWithin(Value);
	}

    /// <summary>
    /// Represents slider's image
    /// </summary>
    public Image Image;
    public Image masteringImage;

    public Image standardButton;
    public Image masteringButton;

    public AnimatePositionStupidUnity AnimatePosition;
    public GenericEvent<PossessionSlider, int> Added = new GenericEvent<PossessionSlider, int>();
    public Color BaseColor = Color.white;

    /// <summary>
    /// Mastery band as a fraction of the gauge, 0.33 to 0.4 by default. SetMastering draws it, and
    /// CheckMastery tests Value against it.
    /// </summary>
    public Range MasteryRange = new Range(0.33f, 0.4f);
    #region private members
    private Color _currentColor;
    /// <summary>
    /// Represents visibility state
    /// </summary>
    private bool _visible = true;
    /// <summary>
    /// Represents previous slider's bonus
    /// </summary>
    private float _previousValue = -100;
    #endregion private members
    #region properties
    public float Value { get; private set; }
    #endregion properties

    #region public methods
    /// <summary>
    /// Check for limit and reset
    /// </summary>
    /// <param name="influence"></param>
    public bool Add(float influence)
    {
        // The influence is scaled and the result clamped. Influence 0.2 with factor 0.5 adds 0.1,
        // and a sum above 1 stops at 1.
        influence *= _influenceFactor;
        Value += influence;
        Value = Mathf.Clamp(Value, 0, 1f);

        bool change = CheckValue();

        if (change)
        {
            // Listeners get a step count from 0 to 5. A full gauge reports 5, otherwise
            // floor(5·Value), so 0.45 reports 2.
            Added.Invoke(this, 5);
        }
        else
        {
            Added.Invoke(this, Mathf.FloorToInt(5*Value));
        }

        return change;
    }

    public void Fail()
    {
        // Sets the gauge to the small threshold value, so CheckValue keeps it visible with a
        // nearly empty fill.
        Value = _threshold;
        CheckValue();
    }
    
    /// <summary>
    /// Update state
    /// </summary>
    /// <param name="deltaTime"></param>
    /// <returns>True when finished possession</returns>
    public bool Update(float deltaTime)
	{
		float val = Value;
        // An empty gauge does not decay and returns false without refreshing the buttons or
        // visuals.
        if (val == 0)
            return false;
        int sign = -1;
        // Always decreases. A step of 0.1 per second over 0.5 s removes 0.05.
        val += _possessionStep * deltaTime * sign;
        val = Mathf.Clamp(val, 0f, 1f);

        Value = val;

        // The mastery and standard buttons swap only when both images are assigned, and only when
        // crossing the band's edge.
        if (standardButton != null && masteringButton != null)
        {
            if (!_masteryButtonVisible && CheckMastery())
            {
                ShowMasteryButton();
            }
            else if (_masteryButtonVisible && !CheckMastery())
            {
                ShowStandardButton();
            }
        }

		return CheckValue();
    }

    void ShowMasteryButton()
    {
        standardButton.gameObject.SetActive(false);
        masteringButton.gameObject.SetActive(true);
        _masteryButtonVisible = true;
    }

    void ShowStandardButton()
    {
        standardButton.gameObject.SetActive(true);
        masteringButton.gameObject.SetActive(false);
        _masteryButtonVisible = false;
    }

    private bool CheckValue()
    {
		// At full, the gauge is hidden and true is returned. The fill is not updated on this path.
		if (Value >= 1f)
		{
			SetVisibility(false);
			
			return true;
		}
        if (Value <= 0)
        {
            // Values at or below 0 are pinned to 0 and the gauge is hidden.
            Value = 0f;
            SetPercentage(Value);
            SetVisibility(false);
            
            return false;
        }
        if (Value > 0f)
        {
            SetPercentage(Value);
            SetVisibility(true);
        }

		return false;
    }

    /// <summary>
    /// Turn on/off visibility. Handles animation.
    /// </summary>
    /// <param name="visible">New state</param>
    /// <returns>True if state was changed</returns>
    public bool SetVisibility(bool visible)
    {
        // Returns early when the state does not change. The fill set below is therefore written
        // only when the gauge turns visible.
        if (_visible == visible)
            return false;

        _visible = visible;
        if (visible)
        {
            Image.gameObject.SetActive(true);
            Image.fillAmount = Value;
            if (AnimatePosition != null)
            {
                AnimatePosition.enabled = true;
            }
        }
        else
        {
            Image.gameObject.SetActive(false);
            if (AnimatePosition != null)
            {
                AnimatePosition.enabled = false;
            }
        }

        return true;
    }

    /// <summary>
    /// Initializes state
    /// </summary>
    /// <param name="possessionStep">Represents slider consumption per second</param>
    public void Init(float possessionStep, float influenceFactor)
    {
        _possessionStep = possessionStep;
        _influenceFactor = influenceFactor;
        Value = 0f;
        SetVisibility(false);

        SetColor(BaseColor);
        SetMastering();
    }

    public void ResetColor()
    {
        SetColor(BaseColor);
    }

    void SetMastering()
    {
        if (masteringImage != null)
        {
            // Rotates the mastery arc so that it starts at Min of a full turn and fills Max − Min.
            // The defaults give −118.8° and a fill of 0.07.
            masteringImage.transform.localEulerAngles = new UnityEngine.Vector3(0, 0, -360 * MasteryRange.Min);
            masteringImage.fillAmount = MasteryRange.Max - MasteryRange.Min;
        }
    }

    /// <summary>
    /// Change color of image
    /// </summary>
    /// <param name="color">New color</param>
    public void SetColor(Color color)
    {
        _currentColor = color;
        Image.color = _currentColor;
    }

    public void MultiplyColor(Color color)
    {
        // Component-wise multiplication builds on the current tint, so repeated calls darken
        // further until ResetColor or SetColor.
        _currentColor = _currentColor * color;
        Image.color = _currentColor;
    }

    /// <summary>
    /// Set fill amount
    /// </summary>
    /// <param name="percentage">New percentage</param>
    /// <param name="force">If true force update</param>
    public void SetPercentage(float percentage, bool force = false)
    {
        // While hidden, only the value and baseline are stored. SetVisibility copies Value into
        // the fill when the gauge is shown.
        if (!_visible)
        {
            Value = percentage;
            _previousValue = percentage;
            return;
        }

        // Changes of 0.01 or less are not drawn unless force is set, but Value still changes. A
        // baseline of 0.50 and a new value of 0.505 leave the fill at 0.50.
        if (force || (Mathf.Abs(_previousValue - percentage) > _threshold))
        {
            _previousValue = percentage;
            Image.fillAmount = percentage;
            
        }
        Value = percentage;
    }
    #endregion public methods

    #region private methods
    private void OnDestroy()
    {
        Added.Clear();
        Added = null;
    }
    #endregion private methods
    #region private members
    /// <summary>
    /// Represents a threshold for updating the slider
    /// </summary>
    private const float _threshold = 0.01f;
    /// <summary>
    /// Represents a possession consumption per second
    /// </summary>
    private float _possessionStep;
    private float _influenceFactor;
    private bool _masteryButtonVisible = false;
    #endregion private members
}
