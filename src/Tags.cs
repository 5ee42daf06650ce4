/*
 * Name-keyed tag base with Equals, hashing and == on the name alone, plus empty subclasses that
 * serve as separate categories. Equals checks only for Tag, not the exact subclass, so a
 * FurnitureTag and an ItemTag with the same name compare equal.
 */
using System;

[Serializable]
public class Tag
{
    public string name;

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var tag = obj as Tag;
        if (tag != null)
            return name == tag.name;

        // A plain string with the same name also counts as equal.
        var str = obj as string;
        if (str != null)
            return name == str;

        return false;
    }

    public override int GetHashCode()
    {
        var hashCodeProvider = name;
        // A null name hashes to 0, matching Equals for two null names.
        if (hashCodeProvider == null)
            return 0;
        return hashCodeProvider.GetHashCode();
    }

    public static bool operator ==(Tag a, Tag b)
    {
        if (ReferenceEquals(a, b))
            return true;
        // The object casts keep these null checks from calling this operator again.
        if ((object)a == null || (object)b == null)
            return false;
        return a.name == b.name;
    }

    public static bool operator !=(Tag a, Tag b)
    {
        return !(a == b);
    }

    public static implicit operator string(Tag tag)
    {
        // A null tag throws NullReferenceException here.
        return tag.name;
    }
}

[Serializable]
public class FurnitureTag : Tag
{
}

[Serializable]
public class ItemTag : Tag
{
}

[Serializable]
public class RoomTag : Tag
{
}

[Serializable]
public class RandomTag : Tag
{
}

[Serializable]
public class ItemKindTag : Tag
{
}

[Serializable]
public class BuildingTag : Tag
{
}

[Serializable]
public class EffectTag : Tag
{
}

[Serializable]
public class CharacterInteractionAnimationsType : Tag
{
    /// <summary>
    /// Shared "none" value; any tag of this type named "none" compares equal to it.
    /// </summary>
    public static readonly CharacterInteractionAnimationsType none = new CharacterInteractionAnimationsType() { name = "none" };
}

[Serializable]
public class CharacterChangePoseAnimations : Tag
{
}

[Serializable]
public class CharacterEquipDisarmToolAnimations : Tag
{
}

[Serializable]
public class CharacterPutTakeFlashlightAnimations : Tag
{
}

[Serializable]
public class TaskTag : Tag
{
}

[Serializable]
public class TaskIconTag : Tag
{
}

[Serializable]
public class PlayerStatTag : Tag
{
}
