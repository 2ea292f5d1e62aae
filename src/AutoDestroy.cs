/*
 * Schedules destruction of its own GameObject after Delay, once, at Start.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour 
{
	public float Delay;

	//--------------------------------------------------------------------------------------
	private void Start () 
	{
		// Destroy gets gameObject, so the whole object goes, not just this component.
		SYLELIX.Sequencer.Invoke(()=>Destroy(gameObject), Delay, 0f);	
	}
}
