/*
 * Bends the world by writing an offset vector (_QOffset) and a distance (_Dist) to every material
 * whose shader is in a fixed list. While playing, and while the player moves and is neither dead
 * nor in the bonus level, the horizontal part drifts toward randomly chosen targets. The vertical
 * part can ease to zero after ResetCurve and, while curving, drift back to prevOffset. In edit
 * mode only the initial values from Start are applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = System.Random;

[ExecuteInEditMode]
public class CurvatureManager : SingletonBehaviour<CurvatureManager>
{
	[Serializable]
	public class CurveParameters
	{
		public float MaxHorizontal = 30;
		public float MinHorizontal = -30;
		public float ChangeCurveSpeed = 1;
		public float Distance = 30;
	}
	public CurveParameters Parameters;
	
	private List<Material> materials;
	public float nextChangeTimer = 0;
	public float nextHorizontalCurve = 0;
	private float horizontalStepDirection = 0;
	public float currentSpeed = 1;
	
	public bool DEBUG_UpdateCurve;
	public bool DisableDinamicCurvature = false;
	
	private float resetingCurveTimer = 0;
	private float resetTime = 0;
	private float currentY = 0;
	
	private bool isCurving = false;
	
	private int CurveSickness = 0;
	
	public Vector4 offset = Vector4.zero;
	public Vector4 DEBUG_offset = Vector4.zero;
	private Vector4 prevOffset = Vector4.zero;
	
	// Use this for initialization
	void Awake()
	{
		materials = new List<Material>();
	}

	// Use this for initialization
	void Start()
	{
		// FindObjectsOfTypeAll returns every loaded material, not just those on scene objects. The
		// list is built once, so materials loaded later are not bent.
		var materialsInScene = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
		foreach (var material in materialsInScene)
		{
			if (material.shader.name == "Custom/Curved lightmapped" ||
			    material.shader.name == "Custom/bend lm spec" ||
			    material.shader.name == "Custom/Bend additive" ||
			    material.shader.name == "Custom/TorvivioShader" ||
			    material.shader.name == "QuantumTheory/CubeMapBendSpecLMCut" ||
			    material.shader.name == "QuantumTheory/CubeMapBendSpecLMCutNB" ||
			    material.shader.name == "Custom/Bend transparent"
			    )
			{
				materials.Add(material);
			}
		}
		
		SetCurve(offset);
		SetDistance(Parameters.Distance);
		
		nextHorizontalCurve = offset.x;
		
		// prevOffset keeps the starting offset. The vertical easing, Restart and BeginCurve all
		// return to it.
		prevOffset = offset;
	}

	// Update is called once per frame
	void Update()
	{
		if (DisableDinamicCurvature == false && Application.isPlaying)
		{
			if (SingletonBehaviour<PlayerMove>.Instance.IsDead || WorldManager.Instance.BonusLevelEnabled)
			{
				return;
			}
			
			if (PlayerMove.PlayerDx == 0)
			{
				return;
			}


			// A new target is picked only when offset.x has exactly reached the old one. Half of
			// MaxHorizontal or MinHorizontal is added at random and then clamped. With ±30: from 0
			// the target becomes 15 or -15, and from 15 it becomes 30 or 0.
			if (Math.Abs(nextHorizontalCurve - offset.x) <= 0)
			{
				if (WorldManager.Random.NextDouble() > 0.5)
				{
					nextHorizontalCurve += Parameters.MaxHorizontal * 0.5f;
					if (nextHorizontalCurve > Parameters.MaxHorizontal)
					{
						nextHorizontalCurve = Parameters.MaxHorizontal;
					}
				}
				else
				{
					nextHorizontalCurve += Parameters.MinHorizontal * 0.5f;
					if (nextHorizontalCurve < Parameters.MinHorizontal)
					{
						nextHorizontalCurve = Parameters.MinHorizontal;
					}
				}

				horizontalStepDirection = nextHorizontalCurve < offset.x? -1 : 1;
			}

			if (Math.Abs(nextHorizontalCurve - offset.x) > 0)
			{
				var t = Time.deltaTime*Parameters.ChangeCurveSpeed;
				// Mathf.Lerp clamps t to 1, so x moves by about deltaTime*ChangeCurveSpeed units
				// per frame. At speed 1 that is roughly 1 unit per second. The checks below snap x
				// to the target if it overshoots.
				offset.x = Mathf.Lerp(offset.x, offset.x + horizontalStepDirection, t);

				if (horizontalStepDirection == -1)
				{
					if (offset.x < nextHorizontalCurve)
					{
						offset.x = nextHorizontalCurve;
					}
				}
				else
				{
					if (offset.x > nextHorizontalCurve)
					{
						offset.x = nextHorizontalCurve;
					}
				}
			}

			if (resetingCurveTimer > 0)
			{
				// Sine easing from the captured currentY to 0 over resetTime, fastest at the
				// start. Halfway through, t is about 0.71, so y is still about 29% of currentY.
				var t = Mathf.Sin ((float)Math.PI / 2 * (1 - resetingCurveTimer / resetTime));
				offset.y = Mathf.Lerp(currentY, 0, t);
				resetingCurveTimer -= Time.deltaTime;
			}
			
			// While curving, y moves toward prevOffset.y at roughly ChangeCurveSpeed units per
			// second and snaps to it once within 0.01.
			if(isCurving)
			if (offset.y != prevOffset.y)
			{
				var sign = offset.y > prevOffset.y ? -1 : 1;
				
				offset.y = Mathf.Lerp(offset.y, offset.y + sign, Time.deltaTime*Parameters.ChangeCurveSpeed);
				
				if(Mathf.Abs(offset.y - prevOffset.y) < 0.01f)
				{
					offset.y = prevOffset.y;
				}
			}
			
			SetCurve(offset);
			SetDistance(Parameters.Distance);
		}
	}

	public void Restart()
	{
		// Only the materials are set here. The offset field keeps its value, so the next Update
		// that reaches SetCurve writes the offset field back.
		SetCurve(prevOffset);
	}
	
	float GetHorizontalCurve()
	{
		// Returns a uniform value between MinHorizontal and MaxHorizontal.
		return (float)WorldManager.Random.NextDouble() * (Parameters.MaxHorizontal - Parameters.MinHorizontal) + Parameters.MinHorizontal;
	}

	public void SetCurve(Vector4 value)
	{
		foreach (var material in materials)
		{
			material.SetVector("_QOffset", value);
		}
	}

	/// <summary>
	/// A new timer starts only when none is running. A call during a reset keeps the running timer
	/// but recaptures currentY from the current y, and it always stops curving.
	/// </summary>
	public void ResetCurve(float time)
	{
		if (resetingCurveTimer <= 0)
		{
			resetTime = time;
			resetingCurveTimer = time;
		}
		currentY = offset.y;
		isCurving = false;
	}

	public void ContinueCurve()
	{
		isCurving = true;
	}
	
	public void BeginCurve()
	{
		isCurving = true;
		// Restores every component of offset, including x, to the offset captured at Start.
		offset = prevOffset;
	}
	
	void SetDistance(float value)
	{
		foreach (var material in materials)
		{
			material.SetFloat("_Dist", value);
		}
	}
}
