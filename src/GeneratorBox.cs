/*
 * Places coins along the box's child mesh, and runs in edit mode so the layout follows the box
 * while it is edited. GetProgress maps a coin index to a fraction along the mesh's scaled z
 * length. PositionOf turns that fraction into a world point on a straight line, a single arc or a
 * sideways sine wave. nearestLine returns its input as is, so allignToLine leaves the result
 * unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GeneratorBox :MonoBehaviour {
	public ECoinPresetType type;
	public bool rigid;
	public float phase;
	
	public CollectableGroup.GroupPosition groupPosition = CollectableGroup.GroupPosition.Middle;
	public int LineID = 2;
	
	public int coinsNumber = 3;
	public float distanceIfRigid = 1.0f;
	
	public int numberOfWaves = 2;
	
	public bool allignToLine = true;
	
	public Vector3 PositionOf(int coinNumber)
	{
		Mesh localMesh = GetComponentInChildren<MeshFilter>().sharedMesh;
		
		// start and end are the two ends of the mesh's scaled z extent, rotated with the box and
		// centred on its position.
		Vector3 start = transform.position - transform.rotation
			* new Vector3(0.0f, 0.0f, transform.localScale.z * localMesh.bounds.size.z / 2.0f);
		
		Vector3 end = transform.position + transform.rotation
			* new Vector3(0.0f, 0.0f, transform.localScale.z * localMesh.bounds.size.z / 2.0f);
		
		float progress = GetProgress(coinNumber);
		
		Vector3 position = Vector3.zero;
		
		switch (type)
		{
		case ECoinPresetType.STRAIGHT:
			{
				position = Vector3.Lerp(start, end, progress);
				break;
			}
		case ECoinPresetType.JUMP:
			{
				// The arc is zero at both ends and peaks at half the mesh's scaled height when
				// progress is 0.5, since sin(pi*0.5) is 1.
				position = Vector3.Lerp(start, end, progress)
					+ transform.rotation
						* (Vector3.up *
								Mathf.Sin( Mathf.PI * progress)
									* transform.localScale.y * localMesh.bounds.size.y / 2.0f);
				break;
			}
		case ECoinPresetType.HORIZONTAL_WAVE:
			{
				// numberOfWaves counts half waves: a value of 2 gives one full side-to-side swing
				// over the length. The amplitude is half the mesh's scaled width.
				position = Vector3.Lerp(start, end, progress)
					+ transform.rotation
						* (Vector3.right *
								Mathf.Sin( Mathf.PI * progress * numberOfWaves + phase)
									* transform.localScale.x * localMesh.bounds.size.x / 2.0f);
				break;
			}
		default:
			{
				position = Vector3.zero;
				break;
			}
		}
		if(allignToLine) position = nearestLine(position);
		
		return position;

	}
	
	public float GetProgress(int coinNumber)
	{
		Mesh localMesh = GetComponentInChildren<MeshFilter>().sharedMesh;
		
		float progress;
		
		if(coinsNumber == 1)
		{
			progress = 0.5f;
		}
		else
		{
		
			// Spacing is even from 0 to 1: with 3 coins, indexes 0, 1 and 2 give 0, 0.5 and 1.
			progress = ((float)coinNumber / (coinsNumber - 1));
		}
		
		// Rigid mode replaces that spacing with a fixed world distance. A distance of 1 on a box
		// 10 units long gives 0, 0.1, 0.2 and so on, and can pass 1 when the coins outrun the
		// length.
		if(rigid) progress = coinNumber * distanceIfRigid / (localMesh.bounds.size.z * transform.localScale.z);
		
		return progress;
		
	}
	public Vector3 nearestLine(Vector3 pos)
	{
		return pos;
	}
}
