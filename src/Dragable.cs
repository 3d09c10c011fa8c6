/*
 * Lets a click pick this object up and a Fire1 release drop it. While held, it moves as a child of
 * mouseParent with physics off. Once dropped, a constant downward force pulls it again.
 */
using UnityEngine;

public class Dragable : MonoBehaviour 
{
	public GameObject mouseParent;
	public bool dragging;
	public float gravityForce = 9.81f;
	// Use this for initialization
	void Start () 
	{
		this.gameObject.GetComponent<ConstantForce>().force = Vector3.down * gravityForce;
	}

	// Update is called once per frame
	void Update () 
	{
		if(this.transform.parent)
		{
			if(Input.GetButtonUp("Fire1"))
			{
				this.transform.parent = null;
				this.gameObject.GetComponent<ConstantForce>().force = Vector3.down * gravityForce;
				this.rigidbody.isKinematic = false;
				this.dragging = false;
			}
		}
		// Any height below zero is snapped back to zero every frame, whether the object is held or
		// not.
		if(this.transform.position.y < 0)
		{
			Vector3 pos = this.transform.position;
			pos.y = 0;
			this.transform.position = pos;
		}
	}
	
	void OnMouseDown()
	{
		this.transform.parent = mouseParent.transform;
		this.gameObject.GetComponent<ConstantForce>().force = Vector3.zero;
		this.rigidbody.isKinematic = true;
		this.dragging = true;
	}
}
