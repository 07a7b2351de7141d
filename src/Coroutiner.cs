/*
 * Lets code without a MonoBehaviour run a coroutine: each call creates a new GameObject carrying a
 * CoroutinerInstance, which runs the enumerator to completion and then destroys that GameObject.
 */
using System.Collections;
using UnityEngine;

public class Coroutiner
{
	public static Coroutine StartCoroutine(IEnumerator iterationResult) 
	{
		GameObject go = new GameObject("Coroutiner");
		CoroutinerInstance ci = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
		return ci.ProcessWork(iterationResult);
	}
}
public class CoroutinerInstance : MonoBehaviour 
{
	public Coroutine ProcessWork(IEnumerator iterationResult)
	{
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}
	
	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
	{
		yield return StartCoroutine(iterationResult);
		Destroy(this.gameObject);
	}
}
