/*
 * Pairs a display name with a value so that enum-like items can be listed by name and compared by
 * both parts.
 */
using System;

namespace Utils
{
	public class EnumObject<T> : IEquatable<EnumObject<T>>
	{
		public string Name { get; set; }
		public T Value { get; set; }

		public EnumObject(string name, T value)
		{
			Name = name;
			Value = value;
		}

		public bool Equals(EnumObject<T> other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// The static object.Equals compares a null Name or Value without throwing.
			return Equals(other.Name, Name) && Equals(other.Value, Value);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// This is an exact type match, so a derived instance never equals a base one.
			if (obj.GetType() != typeof(EnumObject<T>))
			{
				return false;
			}

			return Equals((EnumObject<T>)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null Name contributes 0. The name hash is multiplied by 397 before the XOR
				// with the value hash.
				return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ Value.GetHashCode();
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
