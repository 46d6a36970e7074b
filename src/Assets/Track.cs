/*
 * Fades a sprite by lowering its alpha by FadeSpeed per second each physics step, and destroys it
 * after DestroyTime seconds. CreationTime records the wall-clock moment of creation.
 */
using UnityEngine;
using System;

public class Track : MonoBehaviour {

  public float DestroyTime;
	public float FadeSpeed;

  public DateTime CreationTime { get; private set; }

	private SpriteRenderer spriteRenderer;
	private Color color;

	void Awake()
	{
		Destroy(gameObject, DestroyTime);

		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		color = spriteRenderer.color;
    CreationTime = DateTime.Now;
	}
  
  void FixedUpdate()
  {
		color = spriteRenderer.color;
		color.a -= Time.fixedDeltaTime * FadeSpeed;
		spriteRenderer.color = color;
  }
}
