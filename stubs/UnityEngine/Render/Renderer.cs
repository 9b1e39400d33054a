// Stand-in for the engine (UnityEngine), headless: render data only (nothing is drawn): Shader, Material, Mesh,
// Renderer and its kinds, MeshFilter, Light.
using System;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>A shader of that name (every name is known here).</summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private Shader m_Shader;

		private Color m_Color = Color.white;

		/// <summary>The renderer this copy was made for by Renderer.material(s), or null for a shared material.</summary>
		internal Renderer m_Owner;

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_Color = source.m_Color;
			name = source.name;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		private Mesh m_SharedMesh;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}
	}

	/// <summary>
	/// Material slots. sharedMaterial(s) are the assets themselves; material(s) first swap each slot for this renderer's
	/// own copy, as in the engine. Array getters return copies: write the array back to change the slots.
	/// </summary>
	public class Renderer : Component
	{
		private bool m_Enabled = true;

		private Material[] m_Materials = new Material[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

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

		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					return null;
				}
				return OwnCopy(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					OwnCopy(i);
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private Material OwnCopy(int slot)
		{
			Material m = m_Materials[slot];
			if (m != null && m.m_Owner != this)
			{
				Material copy = new Material(m);
				copy.name = m.name + " (Instance)";
				copy.m_Owner = this;
				m_Materials[slot] = copy;
				m = copy;
			}
			return m;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class Light : Behaviour
	{
		private Color m_Color = Color.white;

		private float m_Intensity = 1f;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}
}
