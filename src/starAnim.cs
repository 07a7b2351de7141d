/*
 * When invoker runs, the star gets a random sprite and drifts to a random point over 15 seconds.
 */
using UnityEngine;
using DG.Tweening;


public class starAnim : MonoBehaviour {
    public Sprite[] num;
   
    void Start()
    {
      
    }

    void invoker() 
    {
        // Integer Random.Range excludes its upper bound, so only indices 0 to 8 are picked.
        GetComponent<SpriteRenderer>().sprite=num[Random.Range(0,9)];
        transform.DOMove(new Vector2(Random.Range(-10,10) , Random.Range(-7, 7)), 15);
    }

	// Update is called once per frame
	void Update () {
		
	}

   
    void OnTriggerEnter2D(Collider2D col) 
    {
    
    }
}
