/*
 * Fills the achievement menu rows from AchievementLibrary. The rows are the children of
 * AchivmentsContent, taken in order. With missions enabled, only the active mission's achievements
 * are shown and the HUD multiplier comes from the mission index. Otherwise every achievement of
 * every set is listed in sequence. Rows are searched by child names such as InfoText, CountText
 * and AchivButtonBackground, so the row objects must keep those names.
 */
using UnityEngine;

public class MenuAchivments : SingletonBehaviour<MenuAchivments> {
	public Transform AchivmentsContent;
	public Transform[] Achivments;
	public Material Localmaterial,GlobalMaterial,DoneMaterial;
	public TextMesh CountInfo,MultiplierInfo,MissionSetInfo;
	public bool MissionsEnabled;
	
	// Use this for initialization
	void Start () {
		Achivments = new Transform[AchivmentsContent.childCount];
		for(int i=0; i<Achivments.Length; i++){
			Achivments[i] = AchivmentsContent.GetChild(i);
		}
		
		// The library must be loaded before either fill method reads missions or sets.
		AchievementLibrary.Load();
		
		if(MissionsEnabled)
			setAchivments();
		else
			SetAllAchievements();
	}
	
	public void setAchivments(){
		// ActiveMission is zero-based, so the display adds one: index 2 of 5 missions shows "3/5".
		MissionSetInfo.text =  "" + (AchievementLibrary.ActiveMission+1) + "/" + AchievementLibrary.MissionPresets.Count;
		// The multiplier is twice the mission index, so the first mission gives x0 and the third
		// gives x4.
		MultiplierInfo.text =  "x" + AchievementLibrary.ActiveMission*2;
		Hud.AchievementsMultiplier = AchievementLibrary.ActiveMission*2;
		if(!AchievementLibrary.IsComplete()){
			// Each mission row holds a set key in column 0 and an element index in column 1.
			// Mission row i fills menu row i, so there must be at least as many menu rows as
			// mission rows.
			int[,] currentMission = AchievementLibrary.MissionPresets[AchievementLibrary.ActiveMission];
			for(int i=0; i<currentMission.GetLength(0); i++){
				Achievement achi = AchievementLibrary.dict[currentMission[i,0]].Elements[currentMission[i,1]];
		
				Achivments[i].FindChild("InfoText").GetComponentInChildren<TextMesh>().text = achi.Name;
				Achivments[i].FindChild("Extendable").FindChild("AchivDescriptionText").GetComponentInChildren<TextMesh>().text = achi.Description;
				Achivments[i].FindChild("AchivmentMark").renderer.enabled = false;
				
				// Each row writes only to its own CountText; a row without one shows no count.
				CountInfo = null;
				if(Achivments[i].FindChild("CountText")!=null){
					CountInfo = Achivments[i].FindChild("CountText").GetComponent<TextMesh>();
				}
				
				if(achi.Global){
					if(CountInfo!=null){
						// The percentage is the set's shared GlobalValue over this achievement's
						// MaxValue, clamped to 0-100. For example, 30 of 40 shows 75%.
						CountInfo.text =  Mathf.Clamp((int)((float)AchievementLibrary.dict[currentMission[i,0]].GlobalValue/achi.MaxValue*100),0,100) + "%";
						CountInfo = null;
					}
					
					Achivments[i].FindChild("AchivButtonBackground").renderer.material = GlobalMaterial;
				}
				else{
					if(CountInfo!=null){
						CountInfo.text =  string.Empty;
					}
					Achivments[i].FindChild("AchivButtonBackground").renderer.material = Localmaterial;
				}
				// A done achievement overrides the global or local background chosen above.
				if(achi.Done){
					Achivments[i].FindChild("AchivButtonBackground").renderer.material = DoneMaterial;
				}
			}
		}
		else{
			// Once all missions are complete, every row is hidden, the multiplier is fixed at 20
			// and the child panel manager is turned off.
			MissionSetInfo.text = "Complete!!";
			MultiplierInfo.text =  "x" + 20;
			Hud.AchievementsMultiplier = 20;
			for(int i=0; i<Achivments.Length; i++)
				Achivments[i].gameObject.SetActive(false); 
			
			GetComponentInChildren<MenuPanelManager>().enabled = false;
		}	
	}
	
	void SetAllAchievements(){
		AchievementSet[] setArray = AchievementLibrary.GetAchievementSets();
		// currentPos runs across all sets, so the total number of elements must not exceed the
		// number of rows.
		int currentPos=0;
		for(int i=0; i<setArray.Length; i++){
			for(int j=0; j<setArray[i].Elements.Length; j++){
				Achievement achi = setArray[i].Elements[j];
				Achivments[currentPos].FindChild("InfoText").GetComponentInChildren<TextMesh>().text = achi.Name;
				Achivments[currentPos].FindChild("Extendable").FindChild("AchivDescriptionText").GetComponentInChildren<TextMesh>().text = achi.Description;
				Achivments[currentPos].FindChild("AchivmentMark").renderer.enabled = false;
				
				CountInfo = null;
				if(Achivments[currentPos].FindChild("CountText")!=null){
					CountInfo = Achivments[currentPos].FindChild("CountText").GetComponent<TextMesh>();
				}
				
				if(achi.Global){
					if(CountInfo!=null){
						CountInfo.text =  Mathf.Clamp((int)((float)setArray[i].GlobalValue/achi.MaxValue*100),0,100) + "%";
						CountInfo = null;
					}
					
					// Here the material goes on the row's own renderer, not on its
					// AchivButtonBackground child as in setAchivments.
					Achivments[currentPos].renderer.material = GlobalMaterial;
				}
				else{
					if(CountInfo!=null){
						CountInfo.text =  string.Empty;
					}
					Achivments[currentPos].renderer.material = Localmaterial;
				}
				currentPos++;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void UpdateInfo(int index){
		
		
		
	}
}
