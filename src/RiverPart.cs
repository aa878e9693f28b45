/*
 * Models water channels as collector and distributor parts. Each part has a 1×width texture whose
 * red channel holds the water fill, bound to the material's _ClipTex. Enabled parts register in
 * static lists by type. Each frame, a distributor projects its init-end line to the screen, finds
 * the collector line it crosses, links to that collector and injects water at the matching
 * position along it. RiverTextureRefresh posts work from a background thread so that the main
 * thread applies changed textures every half second.
 */
using UnityEngine;
using System.Threading;
using System;
using System.Collections.Generic;

public class RiverPart : MonoBehaviour 
{
	public static List<RiverPart>		collectors = new List<RiverPart>();
	public static List<RiverPart>		distributors = new List<RiverPart>();
	public enum Type
	{
		Collector,
		Distributor
	}

	[HideInInspector]
	public List<RiverPart>		receivingFrom = new List<RiverPart>();
	[HideInInspector]
	public Texture2D			waterTexture;
	[HideInInspector]
	public Vector3				hit3d;
	[HideInInspector]
	public Vector2				hit2d;
	
	[HideInInspector]
	public RiverPart			givingTo;

	[HideInInspector]
	public Transform			init, end;

	[HideInInspector]
	public bool					givingWater;
	float						waterEnd;

	Renderer					rend;

	[HideInInspector]
	public float				maxPercentage = 1;
	[HideInInspector]
	public bool                 hasChanged;

	public Type					type;
	public bool					source;
	public int 					width = 30;

	public void Awake()
	{
		init = transform.Find("Init");
		end = transform.Find("End");
		rend = GetComponent<Renderer>();

		GenerateTexture();

		if (type == Type.Distributor)
		{
			// A distributor's initial source is the part named Collector under its grandparent
			// transform.
			receivingFrom.Add(transform.parent.parent.Find("Collector").GetComponent<RiverPart>());
		}
	}

	public void GenerateTexture()
	{
		waterTexture = new Texture2D(1, width);
		if (!source)
		{
			for (int i = 0; i < width; ++i)
			{
				waterTexture.SetPixel(1, i, Color.black);
			}
		}

		rend.material.SetTexture("_ClipTex", waterTexture);
	}

	// Update is called once per frame
	public void Update() 
	{
		if (type == Type.Distributor)
			Reconnect();

		WaterFlow();
	}

	public void WaterFlow()
	{
     }

	/// <summary>
	/// Envia las particulas de agua al RiverPart indicado.
	/// percentage es el procentaje en el cual saldran las particulas
	/// por si el canal hace una conexion con otro Collector de diferente longitud
	/// </summary>
	public void InjectWater(float percentage, float amount = 10)
	{
		// Percentage is flipped before indexing rows. Example: width 30 and percentage 0.25 give
		// 0.75, so destination is row 22; rows 22 down to 0 are filled, each up to red 1, until
		// amount runs out.
		percentage = 1 - percentage;
		int destination = (int)(width * percentage);
		for (int i = destination; i >= 0; --i)
		{
			if (amount <= 0)
				break;

			Color c = waterTexture.GetPixel(1, i);
			float c_max = 1 - c.r;
			if (c_max <= 0)
				continue;
			
			// Each row takes at most what it lacks to reach full, and rows that are already full
			// are skipped.
			float inject = amount > c_max ? c_max : amount;
			amount -= inject;

			c.r += inject;
			waterTexture.SetPixel(1, i, c);

			hasChanged = true;
		}
	}

	public void Reconnect()
	{		
		var inits = init.position;
		var ends = end.position;
		var inits2 = Camera.main.WorldToScreenPoint(inits);
		var ends2 = Camera.main.WorldToScreenPoint(ends);
		RiverPart target = null;

		Vector2 hit2d = Vector2.zero;
		Vector2 init2d = Vector2.zero, end2d = Vector2.zero;

		foreach (RiverPart col in collectors)
		{
			var colInit = col.init.position;
			var colEnd = col.end.position;
			var colInit2 = Camera.main.WorldToScreenPoint(colInit);
			var colEnd2 = Camera.main.WorldToScreenPoint(colEnd);

			var lineIntersect = Utiles.IntersectLine2(inits2, ends2, colInit2, colEnd2);
			// Among the crossing collectors, the one with the highest screen y at the crossing
			// wins. hit2d starts at zero, so crossings below y 0 are ignored, and on equal y the
			// later collector replaces the earlier one.
			if (lineIntersect.x == float.MinValue || lineIntersect.y < hit2d.y)
				continue;

			target = col;
			hit2d = lineIntersect;
			init2d = colInit2;
			end2d = colEnd2;
		}

		// Unlinks from the previous collector whenever the best target changed or none was found.
		if (target != givingTo && givingTo != null)
		{
			givingTo.receivingFrom.Remove(this);
			givingTo = null;
		}

		if (target == null)
		{
			maxPercentage = 1;
			return;
		}

		if (target != givingTo)
		{
			givingTo = target;
			givingTo.receivingFrom.Add(this);
		}
		this.hit2d = hit2d;
		// The fraction along this part's own screen line, measured in y. Example: init y 100, end
		// y 300 and hit y 150 give 0.25.
		maxPercentage = (this.hit2d.y - inits2.y) / (ends2.y - inits2.y);

		{
			// Position of the crossing along the collector, measured in screen x; 10 × deltaTime
			// injects about 10 units of water per second.
			float collectorPercentage = (hit2d.x - init2d.x) / (end2d.x - init2d.x);
			givingTo.InjectWater(collectorPercentage, 10 * Time.deltaTime);			
		}
	}

	public void OnEnable()
	{
		if (type == Type.Collector)
		{
			// The Contains checks keep a part from being listed twice when it is enabled
			// repeatedly.
			if (!collectors.Contains(this))
				collectors.Add(this);
		} 
		else if (!distributors.Contains(this))
			distributors.Add(this);
	}

	public void OnDisable()
	{
		if (type == Type.Collector)
		{
			if (collectors.Contains(this))
				collectors.Remove(this);
		} 
		else if (distributors.Contains(this))
			distributors.Remove(this);
	}

	public void OnDestroy()
	{
		OnDisable();
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.Find("Init").position, transform.Find("End").position);
	}
}

public class RiverTextureRefresh : MonoBehaviour
{
	Thread thread;
	SynchronizationContext mainThread;
	/// <summary>
	/// Volatile so the worker thread's loop sees the stop written by OnDestroy on the main thread.
	/// </summary>
	volatile bool running = true;

	void Start()
	{
		// A separate thread posts the texture applies to the main thread every 500 ms; they poll
		// each part's hasChanged flag there, as textures and the part lists belong to it.
		mainThread = SynchronizationContext.Current;
		thread = new Thread(Refresh);
		thread.IsBackground = true;
		thread.Start();
	}

	void OnDestroy()
	{
		// The worker exits after its current sleep; work already posted may still run after this.
		running = false;
	}

	void Refresh()
	{
		while (running)
		{
			mainThread.Post(delegate
			{
				foreach (RiverPart col in RiverPart.collectors)
				{
					if (col.hasChanged)
					{
						col.hasChanged = false;
						col.waterTexture.Apply();
					}
				}

				foreach (RiverPart dist in RiverPart.distributors)
				{
					if (dist.hasChanged)
					{
						dist.hasChanged = false;
						dist.waterTexture.Apply();
					}
				}
			}, null);
			Thread.Sleep(500);
		}
	}
}
