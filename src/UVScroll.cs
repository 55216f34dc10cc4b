/*
 * Scrolls the material's main texture by setting its offset each frame from elapsed time; a speed
 * of 0.1 gives an offset of 0.5 after 5 seconds.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour 
{
	float offsetX;
	float offsetY;
	public float scrollSpeedX = 0.1f;
	public float scrollSpeedY = 0.1f;

	void Start()
	{
	
	}

	void Update()
	{
		offsetX = Time.time * scrollSpeedX;
		offsetY = Time.time * scrollSpeedY;
		renderer.material.SetTextureOffset("_MainTex", new Vector2(offsetX,offsetY));
	}
}
