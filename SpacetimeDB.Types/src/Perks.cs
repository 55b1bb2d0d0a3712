/*
 * Holds one row of an account id, three long fields and a bool, with value equality, XOR hashing,
 * a readable ToString and a BSATN serializer. The nested BSATN struct decodes by creating an empty
 * Perks and calling ReadFields, and encodes through WriteFields. It also registers the five fields
 * with a type registrar as a product type. Every comparison path ends in the typed Equals, which
 * needs all five fields to match.
 */
using System;
using SpacetimeDB.BSATN;
using SpacetimeDB.ClientApi;
using System.Runtime.Serialization;
using SpacetimeDB;

namespace SpacetimeDB.Types
{
    [SpacetimeDB.Type]
    [DataContract]
    public sealed partial class Perks : IEquatable<Perks>, SpacetimeDB.BSATN.IStructuralReadWrite
    {
        [DataMember(Name = "account_id")]
        public ulong AccountId;
        /// <summary>
        /// This is a plain signed 64-bit value written as I64. Nothing here limits its range, so
        /// zero and negative values pass through unchanged.
        /// </summary>
        [DataMember(Name = "basic_until_ms")]
        public long BasicUntilMs;
        [DataMember(Name = "premium_until_ms")]
        public long PremiumUntilMs;
        [DataMember(Name = "doubloons")]
        public long Doubloons;
        /// <summary>
        /// Written with the BSATN Bool reader; a fresh instance starts at false.
        /// </summary>
        [DataMember(Name = "bonus_paid")]
        public bool BonusPaid;

        /// <summary>
        /// Copies the five arguments as given; no field is checked or derived.
        /// </summary>
        public Perks(
            ulong AccountId,
            long BasicUntilMs,
            long PremiumUntilMs,
            long Doubloons,
            bool BonusPaid
        )
        {
            this.AccountId = AccountId;
            this.BasicUntilMs = BasicUntilMs;
            this.PremiumUntilMs = PremiumUntilMs;
            this.Doubloons = Doubloons;
            this.BonusPaid = BonusPaid;
        }

        /// <summary>
        /// All fields start at their defaults: zero for the numbers and false for BonusPaid.
        /// </summary>
        public Perks()
        {
        }

        object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

        public override string ToString() =>
            $"Perks {{ AccountId = {SpacetimeDB.BSATN.StringUtil.GenericToString(AccountId)}, BasicUntilMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(BasicUntilMs)}, PremiumUntilMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(PremiumUntilMs)}, Doubloons = {SpacetimeDB.BSATN.StringUtil.GenericToString(Doubloons)}, BonusPaid = {SpacetimeDB.BSATN.StringUtil.GenericToString(BonusPaid)} }}";

        public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Perks>
        {
            /// <summary>
            /// Each field has a static, shared reader matching its C# type: U64 for AccountId, I64
            /// for the three long fields and Bool for BonusPaid.
            /// </summary>
            internal static readonly SpacetimeDB.BSATN.U64 AccountIdRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 BasicUntilMsRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 PremiumUntilMsRW = new();
            internal static readonly SpacetimeDB.BSATN.I64 DoubloonsRW = new();
            internal static readonly SpacetimeDB.BSATN.Bool BonusPaidRW = new();

            public Perks Read(System.IO.BinaryReader reader)
            {
                // Builds the value in place: ReadFields fills this empty instance, and the same
                // object is returned.
                var value = new Perks();
                value.ReadFields(reader);
                return value;
            }

            public void Write(System.IO.BinaryWriter writer, Perks value)
            {
                value.WriteFields(writer);
            }

            /// <summary>
            /// The registered product type lists exactly these five elements, named by nameof. A
            /// new field in the class shows up in the type only if it is also added here.
            /// </summary>
            public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Perks>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
            {
                new SpacetimeDB.BSATN.AggregateElement(nameof(AccountId), AccountIdRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(BasicUntilMs), BasicUntilMsRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(PremiumUntilMs), PremiumUntilMsRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(Doubloons), DoubloonsRW.GetAlgebraicType(registrar)),
                new SpacetimeDB.BSATN.AggregateElement(nameof(BonusPaid), BonusPaidRW.GetAlgebraicType(registrar))
            }));

            SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Perks>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
        }

        public override int GetHashCode()
        {
            // XOR of the five hashes. BonusPaid flips only the lowest bit, since true hashes to 1
            // and false to 0. Two long fields holding the same value cancel each other out.
            int hashCode = AccountId.GetHashCode();
            hashCode ^= BasicUntilMs.GetHashCode();
            hashCode ^= PremiumUntilMs.GetHashCode();
            hashCode ^= Doubloons.GetHashCode();
            hashCode ^= BonusPaid.GetHashCode();
            return hashCode;
        }

	    public bool Equals(Perks that)
        {
            if (((object)that) == null)
            {
                return false;
            }
            // Each field is compared with its own Equals. All five results are computed before the
            // && chain, so nothing exits early.
            bool AccountIdEquals = AccountId.Equals(that.AccountId);
            bool BasicUntilMsEquals = BasicUntilMs.Equals(that.BasicUntilMs);
            bool PremiumUntilMsEquals = PremiumUntilMs.Equals(that.PremiumUntilMs);
            bool DoubloonsEquals = Doubloons.Equals(that.Doubloons);
            bool BonusPaidEquals = BonusPaid.Equals(that.BonusPaid);
            return AccountIdEquals && BasicUntilMsEquals && PremiumUntilMsEquals && DoubloonsEquals && BonusPaidEquals;
        }

		public override bool Equals(object that)
        {
            if (that == null)
            {
                return false;
            }
            // as gives null for an object of any other type, so comparing a Perks with another row
            // type returns false instead of throwing.
            var that_ = that as Perks;
            if (((object)that_) == null)
            {
                return false;
            }
            return Equals(that_);
        }

        public static bool operator ==(Perks this_, Perks that)
        {
            // The object casts keep the null checks from re-entering this operator. A null on
            // either side falls back to object.Equals, which is true only when both sides are
            // null.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return object.Equals(this_, that);
            }
            return this_.Equals(that);
        }

        public static bool operator !=(Perks this_, Perks that)
        {
            // Uses the same null handling as ==, negated, so != always gives the opposite answer
            // of ==.
            if ((((object)this_) == null) || (((object)that) == null))
            {
                return !object.Equals(this_, that);
            }
            return !this_.Equals(that);
        }
    }
} // namespace SpacetimeDB.Types
