// Stand-in for the engine (UnityEngine), headless: render data only (nothing is drawn): Shader, Material, Renderer,
// MeshRenderer.
using System;

namespace UnityEngine
{
	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			name = shader != null ? shader.name : "";
		}
	}

	/// <summary>Material slots. The array getter returns a copy: write the array back to change the slots.</summary>
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
