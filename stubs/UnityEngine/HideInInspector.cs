// Stand-in for Unity's HideInInspector attribute: keeps a serialized field out of the editor's inspector (no effect here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}
}
