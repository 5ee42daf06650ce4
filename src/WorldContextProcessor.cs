/*
 * FullSerializer processor that claims World and its subclasses; its after-deserialize hook only
 * calls the base implementation.
 */
using System;
using FullSerializer;

public class WorldContextProcessor : fsObjectProcessor
{
	public override bool CanProcess(Type type)
	{
		return typeof(World).IsAssignableFrom(type);
	}

	public override void OnAfterDeserialize(Type storageType, object instance)
	{
		base.OnAfterDeserialize(storageType, instance);
	}
}
