/*
 * Holds a mesh with its vertex and normal arrays; Update writes the edited arrays back into the
 * mesh.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	public class MeshContainer
	{
		public Mesh mesh;
		public Vector3[] vertices;
		public Vector3[] normals;

		public MeshContainer(Mesh m)
		{
			this.mesh = m;
			this.vertices = m.vertices;
			this.normals = m.normals;
		}

		public void Update()
		{
			this.mesh.vertices = this.vertices;
			this.mesh.normals = this.normals;
		}
	}
}
