/*
 * Eases this object toward the mouse cursor, projected onto the target object's depth plane and
 * clamped to a box, while holding z at the target's starting z. It also lifts snowGlobe back to
 * height zero and records in distance how far the eased position lags the cursor.
 */
using UnityEngine;

public class MouseFollower : MonoBehaviour 
{
	public float distance;
	public GameObject targetObject;
	public GameObject snowGlobe;
	public float smoothing = 0.04f;
	private float zPos;
	private Vector3 vSmoothPos;
	// Use this for initialization
	void Start () 
	{
		zPos = targetObject.transform.position.z;
		vSmoothPos = transform.position;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if(snowGlobe.transform.position.y < 0.0f)
		{
			Vector3 pos = snowGlobe.transform.position;
			pos.y = 0.0f;
			snowGlobe.transform.position = pos;
		}
		if(snowGlobe.transform.position.y >= 0.0f)
		{
			// The z argument is the camera-to-target depth, so the cursor lands on that plane; for
			// example, camera z -10 and target z 0 give depth 10.
			Vector3 vPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, targetObject.transform.position.z - Camera.main.transform.position.z));
			vPos.x = Mathf.Clamp(vPos.x, -1.25f, 1.5f);
			vPos.y = Mathf.Clamp(vPos.y, Mathf.NegativeInfinity, 3.2f);
			
			Vector3 vel = vSmoothPos - vPos;
			vSmoothPos = Vector3.SmoothDamp(vSmoothPos, vPos, ref vel, smoothing);
			vSmoothPos.z = zPos;
			transform.position = vSmoothPos;
			distance = Vector3.Distance(vSmoothPos, vPos);
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(vSmoothPos, 0.1f);
	}
}
