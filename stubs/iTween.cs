// iTween replacement: a small tween component written from how GlobeController calls iTween, not the library itself.
// A tween waits out its delay, eases the named axes of position (MoveTo) or Euler angles (RotateTo) to their targets
// over its time, sends "onupdate" each frame and "oncomplete" at the end, then removes itself.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable args;
	private bool rotate;
	private bool running;
	private float elapsed;
	private Vector3 from;

	// Tweens need no set-up
	public static void Init(GameObject target)
	{
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(System.StringComparer.OrdinalIgnoreCase);
		for(int i = 0; i < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.rotate = true;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float delay = Get("delay", 0.0f);
		if(elapsed < delay)
		{
			return;
		}
		Vector3 now = rotate ? transform.rotation.eulerAngles : transform.position;
		if(!running)
		{
			running = true;
			from = now;
		}
		float t = Mathf.Clamp01((elapsed - delay)/Get("time", 1.0f));
		float e = t < 1.0f ? Ease(args["easetype"] as string, t) : 1.0f;
		now = new Vector3(Step("x", from.x, now.x, e), Step("y", from.y, now.y, e), Step("z", from.z, now.z, e));
		if(rotate)
		{
			transform.rotation = Quaternion.Euler(now.x, now.y, now.z);
		}
		else
		{
			transform.position = now;
		}
		Send("onupdate");
		if(t >= 1.0f)
		{
			Send("oncomplete");
			Destroy(this);
		}
	}

	private float Get(string key, float fallback)
	{
		return args.Contains(key) ? (float)args[key] : fallback;
	}

	//A named axis eases from its start to its target (angles the short way round); the others stay as they are
	private float Step(string axis, float start, float current, float e)
	{
		if(!args.Contains(axis))
		{
			return current;
		}
		float end = (float)args[axis];
		if(rotate)
		{
			end = start + Quaternion.Delta(start, end);
		}
		return start + (end - start)*e;
	}

	private static float Ease(string easeType, float t)
	{
		switch(easeType)
		{
			case "easeInExpo":
				return Mathf.Pow(2.0f, 10.0f*(t - 1.0f));
			case "easeInOutExpo":
				return t < 0.5f ? Mathf.Pow(2.0f, 20.0f*t - 10.0f)*0.5f : 1.0f - Mathf.Pow(2.0f, 10.0f - 20.0f*t)*0.5f;
			case "easeInOutQuad":
				return t < 0.5f ? 2.0f*t*t : 1.0f - 2.0f*(1.0f - t)*(1.0f - t);
			default:
				return t;
		}
	}

	private void Send(string key)
	{
		if(args.Contains(key))
		{
			GameObject target = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
			target.SendMessage((string)args[key]);
		}
	}
}
