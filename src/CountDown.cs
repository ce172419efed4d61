/*
 * Shows a 3-2-1-GO countdown on a TextMesh, one string per second. During each step the text grows
 * and fades out. Time comes from realtimeSinceStartup, so the countdown runs even when
 * Time.timeScale is zero. CountdownIndex equal to the array length means idle. ResetCountDown
 * starts from the blank first entry, and OnStartGame jumps straight to the last entry.
 */
using UnityEngine;


public class CountDown : SingletonBehaviour<CountDown>
{
    public bool IsCounting = false;
    public TextMesh CounterMesh;
    int CountdownIndex;
    
    public int ToCameraDistance = 100;
    public int VerticalPossitionOffset = 1;

    /// <summary>
    /// Entry 0 is empty, so after a reset nothing shows for the first second before "3" appears.
    /// </summary>
    string[]    CountdownStrings = { string.Empty, "3", "2", "1", "GO!!!"};

    public float fCountDownTimer = 0;

    Vector3 vDefaultScale = Vector3.zero;
    Color TextMaterialColor;

    float _customDeltaTime = 0;
    float _prevRealTimeSinceStartup = 0;

    public bool DEBUG_StartCount = false;
    public bool DEBUG_StartGame = false;

    // Use this for initialization
    void Awake()
    {
        CounterMesh = GetComponent<TextMesh>();
        TextMaterialColor = CounterMesh.renderer.sharedMaterial.GetColor("_Color");
        vDefaultScale = CounterMesh.transform.localScale;
        CountdownIndex = CountdownStrings.Length;
    }

    void Start()
    {
        _prevRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // Delta measured in real time, independent of Time.deltaTime and timeScale.
        _customDeltaTime = Time.realtimeSinceStartup - _prevRealTimeSinceStartup;
        _prevRealTimeSinceStartup = Time.realtimeSinceStartup;

        if (DEBUG_StartCount)
        {
            ResetCountDown();
            DEBUG_StartCount = false;
        }
		else if(DEBUG_StartGame)
		{
			OnStartGame();
            DEBUG_StartGame = false;
		}

        if (CountdownIndex < CountdownStrings.Length)
        {
            UpdateCountDown();
			IsCounting = true;
        }
		else
		{
			IsCounting = false;
		}
    }

    void LateUpdate()
    {
    }

    void CleanCountDown()
    {
        CountdownIndex = CountdownStrings.Length;
        fCountDownTimer = 0;
        TextMaterialColor.a = 0.0f;
        CounterMesh.renderer.material.SetColor("_Color", TextMaterialColor);
    }

    void ResetCountDown()
    {
        CountdownIndex = 0;
        fCountDownTimer = 0;
        TextMaterialColor.a = 0.0f;
        CounterMesh.renderer.material.SetColor("_Color", TextMaterialColor);
    }

    bool UpdateCountDown()
    {
        fCountDownTimer += _customDeltaTime;

        // Once a full second has built up, the index moves on and the timer restarts at zero. Any
        // time past 1 s is dropped.
        if (fCountDownTimer >= 1f)
        {
            CountdownIndex++;
            fCountDownTimer = 0;
        }

        if (CountdownIndex < CountdownStrings.Length)
        {
            CounterMesh.text = CountdownStrings[CountdownIndex];
            // Example: 0.5 s into a step, the text is 1.5 times its default scale at alpha 0.5.
            // Near 1 s it approaches twice the scale and alpha 0.
            CounterMesh.transform.localScale = vDefaultScale + (vDefaultScale * (fCountDownTimer));
            TextMaterialColor.a = 1.0f - (Mathf.Clamp01(fCountDownTimer));
            CounterMesh.renderer.sharedMaterial.SetColor("_Color", TextMaterialColor);

            return true;
        }

        // After the last string, the text is hidden. Update then sees the index at the array
        // length and stops calling this.
        TextMaterialColor.a = 0.0f;
        CounterMesh.renderer.sharedMaterial.SetColor("_Color", TextMaterialColor);

        return false;
    }

    public void OnStartCountDown()
    {
        ResetCountDown();
    }
    
    public void OnStartGame()
    {
        ResetCountDown();
        // Only "GO!!!" is shown, for one second.
        CountdownIndex = CountdownStrings.Length -1;
    }
    
}
