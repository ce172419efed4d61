/*
 * Base for touch-reactive components; each position overload of OnTouch, OnTouchEnd and OnHold
 * forwards to its parameterless version, so a subclass may override either form.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public abstract class Touchable : MonoBehaviour{
	
	public bool Locked = false;
	public int Priority = 0;
	
	public virtual void OnTouchEnd(Vector3 position){
		OnTouchEnd();
	}
	
	public virtual void OnTouchEnd(){
		
	}
	
	public virtual void OnTouch(Vector3 position){
		OnTouch();
	}
	
	public abstract void OnTouch();
	
	public virtual void OnHold(){
		
	}
	
	public virtual void OnHold(Vector3 position){
		OnHold();
	}
}
