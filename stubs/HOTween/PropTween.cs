// Stand-in for HOTween's property plugins: reads and writes one public member of the target and interpolates it by the member's type.
using System;
using System.Reflection;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	internal sealed class PropTween
	{
		private readonly string _name;
		private readonly object _endValue;
		private readonly bool _isRelative;
		private readonly ABSTweenPlugin _plugin;
		private PropertyInfo _property;
		private FieldInfo _field;
		private Type _type;
		private object _start;
		private object _end;

		internal PropTween(string name, object endValue, bool isRelative, ABSTweenPlugin plugin)
		{
			_name = name;
			_endValue = endValue;
			_isRelative = isRelative;
			_plugin = plugin;
		}

		/// <summary>Finds the public instance field or property; false (with a warning) when the target has none that can be tweened.</summary>
		internal bool Bind(object target)
		{
			Type targetType = target.GetType();
			_property = targetType.GetProperty(_name, BindingFlags.Public | BindingFlags.Instance);
			if (_property != null && _property.CanRead && _property.CanWrite)
			{
				_type = _property.PropertyType;
			}
			else
			{
				_property = null;
				_field = targetType.GetField(_name, BindingFlags.Public | BindingFlags.Instance);
				_type = _field != null ? _field.FieldType : null;
			}
			bool supported = _type != null && (_plugin != null ? _type == typeof(Vector3) :
				_type == typeof(float) || _type == typeof(int) || _type == typeof(Vector2) || _type == typeof(Vector3) ||
				_type == typeof(Quaternion) || _type == typeof(Color));
			if (!supported)
			{
				Debug.LogWarning("HOTween: " + targetType.Name + " has no public member \"" + _name + "\" that can be tweened");
			}
			return supported;
		}

		/// <summary>Reads the start value and works out the end value (relative ones add to the start).</summary>
		internal void Startup(object target)
		{
			_start = _property != null ? _property.GetValue(target) : _field.GetValue(target);
			if (_plugin is PlugVector3Path path)
			{
				path.Startup((Vector3)_start);
				_end = path.Evaluate(1f);
			}
			else if (_type == typeof(float) || _type == typeof(int))
			{
				float end = Convert.ToSingle(_endValue);
				_end = _isRelative ? Convert.ToSingle(_start) + end : end;
			}
			else if (_type == typeof(Vector2))
			{
				Vector2 end = _endValue is Vector3 end3 ? (Vector2)end3 : (Vector2)_endValue;
				_end = _isRelative ? (Vector2)_start + end : end;
			}
			else if (_type == typeof(Vector3))
			{
				Vector3 end = _endValue is Vector2 end2 ? (Vector3)end2 : (Vector3)_endValue;
				_end = _isRelative ? (Vector3)_start + end : end;
			}
			else if (_type == typeof(Quaternion))
			{
				Quaternion end = (Quaternion)_endValue;
				_end = _isRelative ? (Quaternion)_start * end : end;
			}
			else
			{
				Color end = (Color)_endValue;
				_end = _isRelative ? (Color)_start + end : end;
			}
		}

		/// <summary>Sets the member to the eased fraction between start and end; at the end exactly the end value.</summary>
		internal void Apply(object target, float eased, bool atEnd)
		{
			object value;
			if (atEnd)
			{
				value = _type == typeof(int) ? (object)(int)Math.Round((float)_end) : _end;
			}
			else if (_plugin is PlugVector3Path path)
			{
				value = path.Evaluate(eased);
			}
			else if (_type == typeof(float) || _type == typeof(int))
			{
				float start = Convert.ToSingle(_start);
				float current = start + ((float)_end - start) * eased;
				value = _type == typeof(int) ? (object)(int)Math.Round(current) : current;
			}
			else if (_type == typeof(Vector2))
			{
				value = (Vector2)_start + ((Vector2)_end - (Vector2)_start) * eased;
			}
			else if (_type == typeof(Vector3))
			{
				value = (Vector3)_start + ((Vector3)_end - (Vector3)_start) * eased;
			}
			else if (_type == typeof(Quaternion))
			{
				value = Quaternion.Slerp((Quaternion)_start, (Quaternion)_end, eased);
			}
			else
			{
				value = (Color)_start + ((Color)_end - (Color)_start) * eased;
			}
			if (_property != null)
			{
				_property.SetValue(target, value);
			}
			else
			{
				_field.SetValue(target, value);
			}
		}
	}
}
