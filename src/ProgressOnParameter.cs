/*
 * Drives several visual effects from one parameter t between 0 and 1, so whatever writes t
 * controls them all. Every frame, each enabled effect recomputes its state from t. Scale and
 * expand lerp localScale, color and alpha lerp the sprite's color, and switch shows the sprite
 * only at one end of the range. Start caches the sprite renderer and its starting color and sets
 * the switch's first visibility. The two switch flags then let SwitchChange touch the renderer
 * only when t crosses the threshold.
 */
using UnityEngine;

public class ProgressOnParameter : MonoBehaviour {

    public enum ExpandAxis { X, Y, Z};
    public ExpandAxis expandAxis;

    public enum SwitchType { OnAtOne, OnAtZero };

    public bool expandProgress;
    public bool scaleProgress;
    public bool colorProgress;
    public bool alphaProgress;
    public bool switchProgress;

    /// <summary>
    /// Vector3.Lerp and Color.Lerp clamp t, so any value outside 0 to 1 acts as the nearest end.
    /// </summary>
    [Range(0, 1)]
    public float t;

    public Vector3 startScale;
    public Vector3 endScale;

    public float expandStart;
    public float expandEnd;

    /// <summary>
    /// spriteRenderer is fetched only when this is true; without it the color and alpha effects do
    /// nothing, and the switch effect needs it set.
    /// </summary>
    public bool hasSprite;
    SpriteRenderer spriteRenderer;

    public Color startColor = Color.white;
    public Color endColor = Color.white;
    /// <summary>
    /// RGB is captured at Start; AlphaChange keeps these channels and lerps only alpha, so color
    /// written by other code is overwritten each frame.
    /// </summary>
    Color startAlphaColor;

    public float startAlpha;
    public float endAlpha;

    public SwitchType switchType;
    /// <summary>
    /// Start sets exactly one of these when switching is on, and SwitchChange flips them together,
    /// so the renderer is written only on a crossing.
    /// </summary>
    bool isSwitchedOn;
    bool isSwitchedOff;

    void Start()
    {
        if(hasSprite)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        
        if(alphaProgress)
        {
            if(spriteRenderer)
            {
                startAlphaColor = spriteRenderer.color;
            }
        }

        if(switchProgress)
        {
            switch(switchType)
            {
                case SwitchType.OnAtOne:

                    // OnAtOne shows the sprite only once t has reached 1, e.g. t = 0.99 keeps it
                    // hidden.
                    if(t >= 1)
                    {
                        spriteRenderer.enabled = true;
                        isSwitchedOn = true;
                    }
                    else
                    {
                        spriteRenderer.enabled = false;
                        isSwitchedOff = true;
                    }

                    break;

                case SwitchType.OnAtZero:

                    if (t <= 0)
                    {
                        spriteRenderer.enabled = true;
                        isSwitchedOn = true;
                    }
                    else
                    {
                        spriteRenderer.enabled = false;
                        isSwitchedOff = true;
                    }

                    break;
            }

        }
        
    }

    private void Scale()
    {
        transform.localScale = Vector3.Lerp(startScale, endScale, t);
    }

    private void Expand()
    {
        Vector3 start = new Vector3();
        Vector3 end = new Vector3();
        
        // Only the chosen axis is lerped, and the other two keep their current values; Scale runs
        // first, so its value for this axis is replaced, e.g. expandStart 1, expandEnd 3, t 0.25
        // gives 1.5.
        switch (expandAxis)
        {
            case ExpandAxis.X:
                start = new Vector3(expandStart, transform.localScale.y, transform.localScale.z);
                end = new Vector3(expandEnd, transform.localScale.y, transform.localScale.z);
                transform.localScale = Vector3.Lerp(start, end, t);
                break;

            case ExpandAxis.Y:
                start = new Vector3(transform.localScale.x, expandStart, transform.localScale.z);
                end = new Vector3(transform.localScale.x, expandEnd, transform.localScale.z);
                transform.localScale = Vector3.Lerp(start, end, t);
                break;

            case ExpandAxis.Z:
                start = new Vector3(transform.localScale.x, transform.localScale.y, expandStart);
                end = new Vector3(transform.localScale.x, transform.localScale.y, expandEnd);
                transform.localScale = Vector3.Lerp(start, end, t);
                break;
        }
    }

    private void ColorShift()
    {
        if(spriteRenderer)
        {
            spriteRenderer.color = Color.Lerp(startColor, endColor, t);
        }
    }

    private void AlphaChange()
    {
        if (spriteRenderer)
        {
            spriteRenderer.color = Color.Lerp(new Color(startAlphaColor.r, startAlphaColor.g, startAlphaColor.b, startAlpha),
                new Color(startAlphaColor.r, startAlphaColor.g, startAlphaColor.b, endAlpha), t);
        }
    }

    private void SwitchChange()
    {
        switch(switchType)
        {
            case SwitchType.OnAtOne:

                // The flag is checked as well as t, so enabled is set once per crossing: with t
                // going 0.9, 1, 1, the renderer is enabled on the second frame only.
                if (t >= 1.0f && isSwitchedOff)
                {
                    isSwitchedOff = false;
                    isSwitchedOn = true;

                    spriteRenderer.enabled = true;
                }
                else if(t < 1 && isSwitchedOn)
                {
                    isSwitchedOff = true;
                    isSwitchedOn = false;

                    spriteRenderer.enabled = false;
                }

                break;

            case SwitchType.OnAtZero:

                if (t <= 0.0f && isSwitchedOff)
                {
                    isSwitchedOff = false;
                    isSwitchedOn = true;

                    spriteRenderer.enabled = true;
                }
                else if (t > 0 && isSwitchedOn)
                {
                    isSwitchedOff = true;
                    isSwitchedOn = false;

                    spriteRenderer.enabled = false;
                }

                break;
        }
           
    }

    /// <summary>
    /// Effects run in a fixed order. Color and alpha both write spriteRenderer.color, so with both
    /// on, the alpha result wins and its RGB comes from the Start snapshot.
    /// </summary>
    private void ProgressObject()
    {
        if(scaleProgress)
        {
            Scale();
        }

        if(expandProgress)
        {
            Expand();
        }

        if(colorProgress)
        {
            ColorShift();
        }

        if(alphaProgress)
        {
            AlphaChange();
        }

        if(switchProgress)
        {
            SwitchChange();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        ProgressObject();
	}
}
