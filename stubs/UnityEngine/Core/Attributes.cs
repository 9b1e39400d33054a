// Stand-in for the engine (UnityEngine), headless: the inspector, serialization and start-up attributes the scripts
// carry. They only mark code; only RuntimeInitializeOnLoadMethod is read (by EngineHost.Reset).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public enum RuntimeInitializeLoadType
	{
		SubsystemRegistration = 4
	}

	/// <summary>Marks a static method the engine calls at start-up; EngineHost.Reset calls the SubsystemRegistration ones.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
		{
			this.loadType = loadType;
		}

		public RuntimeInitializeLoadType loadType { get; private set; }
	}
}
