using System;

/// <summary>
/// Serializable so Unity stores the public fields with the containing asset or component.
/// </summary>
[Serializable]
public class Achievement
{
    /// <summary>
    /// Name of achivement to display in editor
    /// </summary>
    [UnityEngine.HideInInspector]
    public string Name;
    /// <summary>
    /// Description of achivement to show to user
    /// </summary>
    public string Description;
    /// <summary>
    /// Is the achivement done(by us or user)
    /// </summary>
    public bool Done;
    /// <summary>
    /// Is the achivement done and done by user
    /// </summary>
    public bool Used;
    /// <summary>
    /// Is achievement global to complete
    /// </summary>
    public bool Global;
    /// <summary>
    /// Maximum Value required to complete an achivement
    /// </summary>
    public int MaxValue;
    /// <summary>
    /// Public constructor for convenience
    /// </summary>
    /// <param name="name">Name of achivement</param>
    /// <param name="ghash">Google hash of achivement</param>
    /// <param name="ahash">Apple hash of achivement</param>
    /// <param name="description">Description to show to user</param>
    /// <param name="maxValue">Value required to complete the achivement</param>
    /// <param name="isGlobal">Is achivement global to complete or local</param>
    /// <param name="done">Is it already done</param>
	public Achievement(string name, string ghash, string ahash, string description, int maxValue, bool isGlobal = false, bool done = false)
    {
        Name = name;
        Description = description;
        Done = done;
        Global = isGlobal;
        MaxValue = maxValue;
        // Used always starts false, even when done is true.
        Used = false;
        // Field initializers run before this body, so these values replace the empty-string
        // defaults, null included.
        Googlehash = ghash;
        Applehash = ahash;
    }

	/// <summary>
	/// Type of achiviement
	/// </summary>
	public enum EAchivmentType
	{
		Coins,
		Points,
		Powerup,
		DoubleJump,
		Roll,
		Jump,
		AirChangeLine,
		RollFromAir,
		ImmortalityUse,
		CharacterBuy,
		Upgrade,
		FullUpgrade,
		BonusLevel,
		FacebookPost
	};

	/// <summary>
	/// Storing google hash of achivement
	/// </summary>
	public string Googlehash = string.Empty;

	/// <summary>
	/// Storing apple hash of achivement
	/// </summary>
	public string Applehash = string.Empty;
}
