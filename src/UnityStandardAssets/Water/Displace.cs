using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(WaterBase))]
	public class Displace : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Applies the keyword state that matches the component's enabled flag at load.
		/// </summary>
		public void Awake()
		{
			bool enabled = this.enabled;
			if (enabled)
			{
				this.OnEnable();
			}
			else
			{
				this.OnDisable();
			}
		}

		/// <summary>
		/// Shader keywords are global, so this affects all water materials.
		/// </summary>
		public void OnEnable()
		{
			UnityEngine.Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
			UnityEngine.Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
		}

		public void OnDisable()
		{
			UnityEngine.Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
			UnityEngine.Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
		}
	}
}
