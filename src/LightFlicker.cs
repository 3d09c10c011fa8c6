/*
 * Each frame turns a sine wave into a brightness between minBrightness and 1 and writes it as
 * _GlowRange to the mantel and both stocking materials.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour 
{
	public Material matMantel;
	public Material matStockingL;
	public Material matStockingR;
	private float fFlicker;
	public float minBrightness = 0.9f;
	public float flickerSpeed = 10.0f;
	private float fTargetBrightness = 1.0f;
	private float fRawTargetBrightness = 1.0f;
	private float fModulatedSpeed;
	// Use this for initialization
	void Start () 
	{
		fModulatedSpeed = flickerSpeed;
	}
	
	// Update is called once per frame
	void Update () 
	{
		fModulatedSpeed = flickerSpeed*0.25f + (((Mathf.Sin(Time.time)*0.5f)+0.5f)*(flickerSpeed*0.25f));
		
		float v = Mathf.Sin(Time.time*flickerSpeed);
		// Maps the sine from -1..1 to 0..1, so at flickerSpeed 10 the glow swings between 0.9 and
		// 1.0 about every 0.63 seconds.
		v = (v*0.5f) + 0.5f;
		fFlicker = Mathf.Lerp(minBrightness, 1.0f, v);
		
		matMantel.SetFloat("_GlowRange", fFlicker);
		matStockingL.SetFloat("_GlowRange", fFlicker);
		matStockingR.SetFloat("_GlowRange", fFlicker);
	}
}
