/*
 * Identifies a stat by name: Equals, hashing and == compare only the name. A fresh instance made
 * from a string therefore matches the static Health, Food and other entries and finds them as a
 * dictionary key. Implicit conversions both ways let strings stand where a StatType is expected.
 */
namespace Balance
{
    public class StatType
    {
        public static readonly StatType Health = new StatType {name = "Health"};
        public static readonly StatType Food = new StatType {name = "Food"};
        public static readonly StatType Stamina = new StatType {name = "Stamina"};
        public static readonly StatType Warmth = new StatType {name = "Warmth"};
        public static readonly StatType WarmthRate = new StatType {name = "WarmthRate"};

        public string name { get; set; }

        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Equality with a plain string is one-way: StatType.Health.Equals("Health") is true,
            // but "Health".Equals(StatType.Health) is false.
            string objStr = obj as string;
            if (objStr != null)
                return name == objStr;
            if (!(obj is StatType))
                return false;
            var t = (StatType) obj;
            return name == t.name;
        }

        public override int GetHashCode()
        {
            var hashCodeProvider = name;
            // A null name hashes to 0, matching Equals, which treats two null names as equal.
            if (hashCodeProvider == null)
                return 0;
            return hashCodeProvider.GetHashCode();
        }

        public static bool operator ==(StatType a, StatType b)
        {
            if (ReferenceEquals(a, b))
                return true;
            // The object casts keep these null checks from calling this operator again.
            if ((object)a == null || (object)b == null)
                return false;
            return a.name == b.name;
        }

        public static bool operator !=(StatType a, StatType b)
        {
            return !(a == b);
        }

        public static implicit operator string(StatType type)
        {
            // A null type throws NullReferenceException here.
            return type.name;
        }

        public static implicit operator StatType(string name)
        {
            // Each conversion allocates a new instance; it still matches the static entries
            // because equality is by name.
            var t = new StatType();
            t.name = name;
            return t;
        }
    }
}
