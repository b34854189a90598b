/*
 * Keeps unit properties as base values plus modifiers applied when read. Value asks the owning
 * collection to run each modifier aimed at that property in list order, clamping after each one to
 * the bounds it names. AddClamped changes base values only, and GetContentHashCode folds the
 * evaluated values in key order.
 */
using System.Collections.Generic;
using System.Linq;
using SC.Basic.FixNum;

namespace SC.AbilitySystem.Properties
{
	public enum PropertyKey
	{
		Health,
		MaxHealth,
		Mana,
		MaxMana,
		Power,
		MaxPower,
		MoveSpeed,
		MaxMoveSpeed,
		MinMoveSpeed,
		MoveSpeedFactionScale,
		ArmorAttackBonus,
	}

	// A unit's value: its base, changed by the modifiers on it.
	public class Property
	{
		public enum ModifiyOperation
		{
			AddScale,
			SubScale,
			ConstantSub,
		}

		private readonly PropertyCollection mOwner;

		internal Property(PropertyCollection owner)
		{
			mOwner = owner;
		}

		public Fix BaseValue { get; set; }

		public Fix Value
		{
			get { return mOwner.Evaluate(this); }
		}

		internal static Fix Apply(ModifiyOperation operation, Fix value, Fix operand)
		{
			switch (operation)
			{
				case ModifiyOperation.AddScale:
					// Scale operands are fractions; e.g. AddScale 0.2 on 50 gives 60, and SubScale
					// 0.2 gives 40.
					return value + value * operand;
				case ModifiyOperation.SubScale:
					return value - value * operand;
				default:
					return value - operand;
			}
		}
	}

	public class PropertyCollection
	{
		private readonly SortedDictionary<PropertyKey, Property> mProperties = new SortedDictionary<PropertyKey, Property>();

		// The modifiers in force, in the order they were applied.
		public List<SC.AbilitySystem.Configs.PropertyModifier> Modifiers { get; } = new List<SC.AbilitySystem.Configs.PropertyModifier>();

		public Property this[PropertyKey key]
		{
			get
			{
				// An unread key gets a new property with base zero, which from then on takes part
				// in the hash.
				if (!mProperties.TryGetValue(key, out var property))
				{
					mProperties[key] = property = new Property(this);
				}
				return property;
			}
		}

		// Adds to a value held under its maximum (Health, Mana, Power), keeping it within 0..max.
		public void AddClamped(PropertyKey key, PropertyKey maxKey, Fix amount)
		{
			var property = this[key];
			// The cap is read through Value, so its modifiers count; e.g. base 90 plus 20 under a
			// max of 100 gives 100.
			property.BaseValue = Fix.Max(Fix.Zero, Fix.Min(this[maxKey].Value, property.BaseValue + amount));
		}

		internal Fix Evaluate(Property property)
		{
			var value = property.BaseValue;
			// Matching compares Property objects, which works because each key keeps one object
			// for the collection's life.
			foreach (var modifier in Modifiers.Where(m => this[m.Config.TargetKey] == property))
			{
				value = Property.Apply(modifier.Config.Operation, value, modifier.Value);
				value = Fix.Min(Fix.Max(value, this[modifier.Config.MinProtectorTargetKey].Value), this[modifier.Config.MaxProtectorTargetKey].Value);
			}
			return value;
		}

		public int GetContentHashCode()
		{
			int hash = 0;
			foreach (var pair in mProperties)
			{
				hash = unchecked(hash * 31 + pair.Value.Value.GetHashCode());
			}
			return hash;
		}
	}
}
