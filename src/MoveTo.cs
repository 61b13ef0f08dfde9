using UnityEngine;

public class MoveTo : MonoBehaviour {

	public float delay;
	public float time;
	public float stopDelay;
	public Vector3 position;
	bool move;

	// Use this for initialization
	void Start () {
		// If stopDelay is less than or equal to delay, the component is removed before it ever
		// moves.
		Invoke ("Move", delay);
		Invoke ("Stop", stopDelay);
	}
	
	// Update is called once per frame
	void Update () {
		if(move)
			transform.localPosition = Vector3.Lerp (transform.localPosition, position, Time.deltaTime * time);
	}

	void Move(){
		move = true;
	}

	void Stop(){
		// Removes only this component; the object stays wherever it had got to.
		Destroy (this);
	}
}
