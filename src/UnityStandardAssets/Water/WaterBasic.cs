using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	public class WaterBasic : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Shifts the shared material, so every renderer using it moves together.
		/// </summary>
		private void Update()
		{
			UnityEngine.Renderer component = this.GetComponent<UnityEngine.Renderer>();
			bool hasNoRenderer = !component;
			if (!hasNoRenderer)
			{
				UnityEngine.Material sharedMaterial = component.sharedMaterial;
				bool hasNoMaterial = !sharedMaterial;
				if (!hasNoMaterial)
				{
					UnityEngine.Vector4 waveSpeed = sharedMaterial.GetVector("WaveSpeed");
					float waveScale = sharedMaterial.GetFloat("_WaveScale");
					// Example: at 40 s, scale 0.5, speed x 3: offset x = 3 × 2 × 0.5 = 3, wrapped
					// to 0.
					float timeFactor = UnityEngine.Time.time / 20f;
					UnityEngine.Vector4 offset = waveSpeed * (timeFactor * waveScale);
					// Wrapping to [0,1) keeps offsets small as time grows, avoiding float
					// precision loss.
					UnityEngine.Vector4 value = new UnityEngine.Vector4(UnityEngine.Mathf.Repeat(offset.x, 1f), UnityEngine.Mathf.Repeat(offset.y, 1f), UnityEngine.Mathf.Repeat(offset.z, 1f), UnityEngine.Mathf.Repeat(offset.w, 1f));
					sharedMaterial.SetVector("_WaveOffset", value);
				}
			}
		}
	}
}
