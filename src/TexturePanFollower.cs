using UnityEngine;

public class TexturePanFollower : MonoBehaviour 
{
	public GameObject follower;
	public GameObject mantel;
	public Material panningMaterial;
	public Material panningMaterial2;
	public float panScaler = 0.5f;
	private float fMantelY;
	// Use this for initialization
	void Start () 
	{
		fMantelY = mantel.transform.position.y;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Material _Tex on glow object pans with follower
		panningMaterial.SetFloat("_Pan", follower.transform.position.x*panScaler);

		//Material _MainTex on window pans as well
		panningMaterial2.SetFloat("_Pan", follower.transform.position.x*panScaler);

		panningMaterial.SetFloat("_Alpha", 1.0f - Mathf.Abs((((this.mantel.transform.position.y - this.fMantelY) + this.follower.transform.position.y)*-0.4f)));
		panningMaterial2.SetFloat("_Alpha", 1.0f - Mathf.Abs((((this.mantel.transform.position.y - this.fMantelY) + this.follower.transform.position.y)*-0.4f)));
	}
}
