/*
 * Scrolls the shared water material's _WaveOffset each frame by WaveSpeed times Time.time/20 times
 * _WaveScale, with each component wrapped into [0,1).
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	public class WaterBasic : MonoBehaviour
	{
		private void Update()
		{
			Renderer component = GetComponent<Renderer>();
			if (component)
			{
				Material sharedMaterial = component.sharedMaterial;
				if (sharedMaterial)
				{
					Vector4 waveSpeed = sharedMaterial.GetVector("WaveSpeed");
					float waveScale = sharedMaterial.GetFloat("_WaveScale");
					float timeFactor = Time.time / 20f;
					Vector4 offset = waveSpeed * (timeFactor * waveScale);
					// For example, speed.x 10, scale 0.1 and time 40 give 10 × 2 × 0.1 = 2, which
					// wraps to 0.
					Vector4 value = new Vector4(Mathf.Repeat(offset.x, 1f), Mathf.Repeat(offset.y, 1f), Mathf.Repeat(offset.z, 1f), Mathf.Repeat(offset.w, 1f));
					sharedMaterial.SetVector("_WaveOffset", value);
				}
			}
		}
	}
}
