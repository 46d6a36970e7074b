/*
 * Bobs the object along its up axis at Speed, reversing once it drifts more than Amplitude above
 * or below its starting height, so it oscillates around the start.
 */
using UnityEngine;

public class Tide : MonoBehaviour {

	public float Speed;
	public float Amplitude;

	private Vector3 startPosition;
	private Vector3 direction;

	void Awake()
	{
		startPosition = gameObject.transform.position;
		direction = gameObject.transform.up;
	}

  void FixedUpdate()
  {
    if (gameObject.transform.position.y - startPosition.y > Amplitude)
    {
      direction = -gameObject.transform.up;
    }

    if (gameObject.transform.position.y - startPosition.y < -Amplitude)
    {
      direction = gameObject.transform.up;
    }

    gameObject.transform.position += direction * Speed * Time.fixedDeltaTime;
  }
}
