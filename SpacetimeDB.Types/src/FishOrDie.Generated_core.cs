/*
 * Declares the argument records for reducer calls as sealed subclasses of a closed Reducer base.
 * Each one holds its arguments as public fields and reports a fixed reducer name through
 * IReducerArgs. Each pairs with a stateless nested BSATN struct returned by GetSerializer. Read
 * builds an instance through the parameterless constructor and, where there are fields, lets
 * ReadFields fill it; Write hands off to WriteFields; GetAlgebraicType registers a product type in
 * field declaration order. Equality compares field by field, with matching == and != operators and
 * XOR-combined hashes. Field-less types read and write zero bytes, hash to 0 and equal any
 * non-null instance of their own type.
 */
#pragma warning disable CS8981
using System.IO;
using System.Runtime.Serialization;

namespace SpacetimeDB.Types {
    public abstract partial class Reducer {
        /// <summary>
        /// The abstract base has only a private constructor, so only types nested inside Reducer
        /// can derive from it. The set of reducer argument types is therefore closed to the ones
        /// declared here. Code elsewhere can hold a Reducer reference and test which subclass it
        /// is, but it cannot add a new kind. Adding a call means adding a nested class with its own
        /// BSATN struct, equality members and reducer name, in the same shape as its neighbours.
        /// </summary>
        private Reducer() {}

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class AdminGrantCoins : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<AdminGrantCoins>
        {
            /// <summary>
            /// PlayerId is an unsigned 64-bit id and Coins is a signed 64-bit amount, so Coins can
            /// be negative; nothing in this class limits its sign or size. The DataMember names are
            /// the snake_case keys used by DataContract-based serializers. They are separate from
            /// the C# field names that GetAlgebraicType reports through nameof, so renaming a field
            /// changes one name but not the other.
            /// </summary>
            [DataMember(Name = "player_id")]
            public ulong PlayerId;
            [DataMember(Name = "coins")]
            public long Coins;

            /// <summary>
            /// Copies both arguments as given, without validation. Parameter order matches field
            /// order and type-registration order. Swapping the arguments, as in new
            /// AdminGrantCoins(coins, id) with a long and a ulong, fails to compile because neither
            /// type converts implicitly to the other. Two ulong or two long variables would not be
            /// caught that way.
            /// </summary>
            public AdminGrantCoins(
                ulong PlayerId,
                long Coins
            )
            {
                this.PlayerId = PlayerId;
                this.Coins = Coins;
            }

            /// <summary>
            /// Leaves PlayerId and Coins at 0. BSATN.Read calls this constructor before ReadFields
            /// runs, so removing it or adding required parameters would break reading. Being
            /// nested, BSATN could still reach it if it were made private.
            /// </summary>
            public AdminGrantCoins()
            {
            }

            /// <summary>
            /// Explicit interface member, so it is visible only through an IReducerArgs reference
            /// and not on an AdminGrantCoins variable. The string is fixed. Renaming the C# class
            /// leaves it unchanged, and editing it changes the name that every AdminGrantCoins
            /// instance reports.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "admin_grant_coins";

            /// <summary>
            /// Boxes a new BSATN struct and returns it as object. The struct holds only static
            /// fields, so each call returns an equivalent serializer. Callers can request one per
            /// use; the only cost is a small boxing allocation.
            /// </summary>
            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            /// <summary>
            /// The doubled braces are interpolation escapes that print a literal { and }. Each
            /// field value goes through StringUtil.GenericToString, so the surrounding text stays
            /// fixed while the rendering of each value is left to that helper.
            /// </summary>
            public override string ToString() => $"AdminGrantCoins {{ PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, Coins = {SpacetimeDB.BSATN.StringUtil.GenericToString(Coins)} }}";

            public override int GetHashCode()
            {
                    // XOR of the two field hashes. Both long and ulong hashes fold the high 32
                    // bits onto the low ones. So Coins = -1 hashes to (-1) ^ (-1) = 0, and
                    // PlayerId = 3 with Coins = 3 gives 3 ^ 3 = 0, the same as an all-zero
                    // instance. Such collisions only slow hash lookups, because Equals still
                    // decides. When adding a field, add it here and in Equals together.
                    var hashCode = PlayerId.GetHashCode();
                    hashCode ^= Coins.GetHashCode();
                return hashCode;
            }

            public bool Equals(AdminGrantCoins that)
            {
                // Casting to object makes this a plain reference null test. Without the cast, the
                // comparison would call the overloaded == operator declared below, which routes
                // back through object.Equals.
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Fields are compared in declaration order and the first
                                    // mismatch returns false. Both are value types, so neither
                                    // needs a null guard. PlayerId 1, Coins 5 against PlayerId 1,
                                    // Coins 6 passes the first check and fails the second.
                                    if (!PlayerId.Equals(that.PlayerId))
                    return false;
                    if (!Coins.Equals(that.Coins))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                // Early exit for null. The as cast below would also give null for a null argument,
                // so this check only spares the cast.
                if (that == null)
                {
                    return false;
                }
                // as yields null for anything that is not an AdminGrantCoins. Instances of other
                // Reducer subclasses therefore compare unequal even when their fields hold the
                // same values. Because the class is sealed, no derived type can reach the typed
                // Equals with extra fields of its own.
                var that_ = that as AdminGrantCoins;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (AdminGrantCoins this_, AdminGrantCoins that)
            {
                // With a null on either side, object.Equals decides by reference. null == null is
                // true and x == null is false, and no field is read. Otherwise the typed Equals
                // compares values, so two separate instances with the same PlayerId and Coins are
                // ==, even though they are different objects.
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(AdminGrantCoins this_, AdminGrantCoins that)
            {
                // Negates the same two branches that == uses, so a != b matches !(a == b) in every
                // case, nulls included. Keep the two operators in step if either is edited.
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            /// <summary>
            /// Readonly struct with no instance state. It has one static reader-writer per argument
            /// field, typed to match that field: U64 for the ulong PlayerId and I64 for the long
            /// Coins. Changing a field's C# type means changing its RW here as well, or the
            /// registered type and the field disagree.
            /// </summary>
            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.AdminGrantCoins>
            {
                internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
                internal static readonly SpacetimeDB.BSATN.I64 CoinsRW = new();
                public Reducer.AdminGrantCoins Read(BinaryReader reader)
                {
                    // Starts from the parameterless constructor, so both fields are 0. It then
                    // lets the instance's ReadFields consume the argument fields from the reader,
                    // and returns the filled instance. If ReadFields throws, no instance is
                    // returned.
                    var value = new Reducer.AdminGrantCoins();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.AdminGrantCoins value)
                {
                    // Delegates to the value's own WriteFields. The call is made directly on
                    // value, so passing null throws NullReferenceException before anything is
                    // written.
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Registers this type with the registrar and passes a factory that builds a
                /// product of PlayerId, then Coins. Element names come from nameof, so they are the
                /// C# names rather than the snake_case DataMember names. The array order is the
                /// order in which the type is described, so reordering it changes that description
                /// even if the class fields stay put.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.AdminGrantCoins>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Coins), CoinsRW.GetAlgebraicType(registrar)),
                }
                ));
                /// <summary>
                /// Callers that go through IReadWrite arrive here. They receive the same registered
                /// reference as the public overload, typed as the base AlgebraicType.
                /// </summary>
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.AdminGrantCoins>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class AdminSetMinClientVersion : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<AdminSetMinClientVersion>
        {
            /// <summary>
            /// The only argument, a free-form string. No version format is parsed or checked here.
            /// The constructor accepts any text, an empty string or null, and Equals and
            /// GetHashCode handle the null case.
            /// </summary>
            [DataMember(Name = "min_version")]
            public string MinVersion;

            public AdminSetMinClientVersion(
                string MinVersion
            )
            {
                this.MinVersion = MinVersion;
            }

            public AdminSetMinClientVersion()
            {
                // Starting the field non-null means a freshly built instance never holds a null
                // MinVersion. That includes the instance BSATN.Read creates before ReadFields
                // runs. The other constructor can still store null if null is passed.
                MinVersion = "";
            }

            /// <summary>
            /// Fixed reducer name, reported only through IReducerArgs and independent of the class
            /// name.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "admin_set_min_client_version";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"AdminSetMinClientVersion {{ MinVersion = {SpacetimeDB.BSATN.StringUtil.GenericToString(MinVersion)} }}";

            public override int GetHashCode()
            {
                    // A null MinVersion hashes to 0, in step with Equals, which treats two nulls
                    // as equal. Otherwise string.GetHashCode is used, and strings that are Equals
                    // always hash alike, so the hash and equality rules stay consistent.
                    return MinVersion == null ? 0 : MinVersion.GetHashCode();
            }

            public bool Equals(AdminSetMinClientVersion that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Null-aware comparison. When this side is null, the other
                                    // must be null too. Otherwise string.Equals compares ordinally
                                    // and case-sensitively, so "abc" and "ABC" differ, as do
                                    // strings that differ only by a trailing space. When
                                    // that.MinVersion is null and this side is not, string.Equals
                                    // returns false.
                                    if (!(MinVersion == null ? that.MinVersion == null : MinVersion.Equals(that.MinVersion)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // Type test through as. Any argument that is not an AdminSetMinClientVersion
                // yields null and so false. This includes an AdminSetStoreService, which also
                // carries one string.
                var that_ = that as AdminSetMinClientVersion;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (AdminSetMinClientVersion this_, AdminSetMinClientVersion that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(AdminSetMinClientVersion this_, AdminSetMinClientVersion that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.AdminSetMinClientVersion>
            {
                /// <summary>
                /// One static String reader-writer for the single field. The type registered below
                /// is a one-element product named MinVersion, whose element type comes from this
                /// RW.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.String MinVersionRW = new();
                public Reducer.AdminSetMinClientVersion Read(BinaryReader reader)
                {
                    var value = new Reducer.AdminSetMinClientVersion();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.AdminSetMinClientVersion value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// The factory lambda ignores its parameter and builds the product from the static
                /// MinVersionRW. Building the product is left to the registrar, which receives the
                /// factory, so this method does not decide when the lambda runs.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.AdminSetMinClientVersion>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(MinVersion), MinVersionRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.AdminSetMinClientVersion>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class AdminSetStoreService : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<AdminSetStoreService>
        {
            /// <summary>
            /// IdentityHex is carried as plain text. Nothing here checks its length or its
            /// characters, so the constructor accepts any string, including empty or null.
            /// </summary>
            [DataMember(Name = "identity_hex")]
            public string IdentityHex;

            public AdminSetStoreService(
                string IdentityHex
            )
            {
                this.IdentityHex = IdentityHex;
            }

            public AdminSetStoreService()
            {
                // Same non-null starting value as the other string-carrying types. An instance
                // built for reading therefore has a usable IdentityHex before ReadFields fills it.
                IdentityHex = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "admin_set_store_service";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"AdminSetStoreService {{ IdentityHex = {SpacetimeDB.BSATN.StringUtil.GenericToString(IdentityHex)} }}";

            public override int GetHashCode()
            {
                    // Hash of the one string, or 0 when it is null. Two instances that are equal
                    // under Equals, whether both null or both the same text, get the same hash.
                    return IdentityHex == null ? 0 : IdentityHex.GetHashCode();
            }

            public bool Equals(AdminSetStoreService that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // A null IdentityHex equals only another null. A null on one
                                    // side and an empty string on the other count as different
                                    // values here, because the null branch tests that.IdentityHex
                                    // == null.
                                    if (!(IdentityHex == null ? that.IdentityHex == null : IdentityHex.Equals(that.IdentityHex)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // Arguments of other Reducer subclasses fail this cast, so equality never crosses
                // from one subclass to another.
                var that_ = that as AdminSetStoreService;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (AdminSetStoreService this_, AdminSetStoreService that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(AdminSetStoreService this_, AdminSetStoreService that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.AdminSetStoreService>
            {
                internal static readonly SpacetimeDB.BSATN.String IdentityHexRW = new();
                public Reducer.AdminSetStoreService Read(BinaryReader reader)
                {
                    var value = new Reducer.AdminSetStoreService();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.AdminSetStoreService value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Describes the argument list as a one-element product named IdentityHex. The
                /// element type comes from the String reader-writer's own registration.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.AdminSetStoreService>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(IdentityHex), IdentityHexRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.AdminSetStoreService>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class BeginLogin : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<BeginLogin>
        {
            /// <summary>
            /// The only argument, a string carried through unchanged. No length or format rule is
            /// enforced in this class.
            /// </summary>
            [DataMember(Name = "nonce")]
            public string Nonce;

            public BeginLogin(
                string Nonce
            )
            {
                this.Nonce = Nonce;
            }

            public BeginLogin()
            {
                // Non-null start value for instances made without arguments, including the one
                // BSATN.Read creates and then fills.
                Nonce = "";
            }

            /// <summary>
            /// BeginLogin and LinkLogin both carry a Nonce string but report different names here.
            /// The reducer name, not the field set, tells the two calls apart.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "begin_login";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"BeginLogin {{ Nonce = {SpacetimeDB.BSATN.StringUtil.GenericToString(Nonce)} }}";

            public override int GetHashCode()
            {
                    return Nonce == null ? 0 : Nonce.GetHashCode();
            }

            public bool Equals(BeginLogin that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Ordinal, case-sensitive comparison of Nonce, with a null
                                    // guard on this side. If this Nonce is non-null and that.Nonce
                                    // is null, string.Equals returns false rather than throwing.
                                    if (!(Nonce == null ? that.Nonce == null : Nonce.Equals(that.Nonce)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as BeginLogin;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (BeginLogin this_, BeginLogin that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(BeginLogin this_, BeginLogin that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.BeginLogin>
            {
                /// <summary>
                /// Single String reader-writer matching the Nonce field. Read and Write below do no
                /// byte work themselves; they leave it to ReadFields and WriteFields on the
                /// instance.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.String NonceRW = new();
                public Reducer.BeginLogin Read(BinaryReader reader)
                {
                    var value = new Reducer.BeginLogin();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.BeginLogin value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.BeginLogin>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Nonce), NonceRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.BeginLogin>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class Buy : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<Buy>
        {
            /// <summary>
            /// Unsigned 16-bit item id, range 0 to 65535. Nothing here checks that an id refers to
            /// a real item; any value the type can hold is accepted.
            /// </summary>
            [DataMember(Name = "item_id")]
            public ushort ItemId;

            public Buy(
                ushort ItemId
            )
            {
                this.ItemId = ItemId;
            }

            /// <summary>
            /// Leaves ItemId at 0, the value that BSATN.Read starts from before ReadFields fills
            /// it.
            /// </summary>
            public Buy()
            {
            }

            /// <summary>
            /// Buy and BuyWithDoubloons share the ItemId field and its ushort type but report
            /// different names. The reducer name is what separates the two calls.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "buy";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"Buy {{ ItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ItemId)} }}";

            public override int GetHashCode()
            {
                    // ushort.GetHashCode returns the value itself, so ItemId 7 hashes to 7 and two
                    // different ids never collide.
                    return ItemId.GetHashCode();
            }

            public bool Equals(Buy that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!ItemId.Equals(that.ItemId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // A BuyWithDoubloons with the same ItemId fails this cast, so it compares unequal
                // to a Buy.
                var that_ = that as Buy;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (Buy this_, Buy that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(Buy this_, Buy that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.Buy>
            {
                /// <summary>
                /// U16 reader-writer matching the ushort field. Widening ItemId to uint would need
                /// a U32 here too, and the registered element would change with it.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U16 ItemIdRW = new();
                public Reducer.Buy Read(BinaryReader reader)
                {
                    var value = new Reducer.Buy();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.Buy value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.Buy>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ItemId), ItemIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.Buy>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class BuyWithDoubloons : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<BuyWithDoubloons>
        {
            /// <summary>
            /// Same ushort item id as Buy. Only the class and the reported reducer name differ, so
            /// code that switches on Reducer subclasses has to handle the two cases separately.
            /// </summary>
            [DataMember(Name = "item_id")]
            public ushort ItemId;

            public BuyWithDoubloons(
                ushort ItemId
            )
            {
                this.ItemId = ItemId;
            }

            public BuyWithDoubloons()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "buy_with_doubloons";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"BuyWithDoubloons {{ ItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ItemId)} }}";

            public override int GetHashCode()
            {
                    // Value-identity hash for a single ushort, so the hash equals ItemId, just as
                    // it does for Buy. A Buy and a BuyWithDoubloons can therefore share a hash.
                    // Equality still separates them, because Equals(object) rejects the other
                    // type.
                    return ItemId.GetHashCode();
            }

            public bool Equals(BuyWithDoubloons that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!ItemId.Equals(that.ItemId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // The cast succeeds only for a BuyWithDoubloons, since the class is sealed.
                var that_ = that as BuyWithDoubloons;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (BuyWithDoubloons this_, BuyWithDoubloons that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(BuyWithDoubloons this_, BuyWithDoubloons that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.BuyWithDoubloons>
            {
                internal static readonly SpacetimeDB.BSATN.U16 ItemIdRW = new();
                public Reducer.BuyWithDoubloons Read(BinaryReader reader)
                {
                    var value = new Reducer.BuyWithDoubloons();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.BuyWithDoubloons value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// One-element product named ItemId. It is registered under its own generic
                /// argument, Reducer.BuyWithDoubloons, even though its layout matches Buy's.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.BuyWithDoubloons>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ItemId), ItemIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.BuyWithDoubloons>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class CreateLinkCode : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<CreateLinkCode>
        {
            /// <summary>
            /// Code is free text here. CreateLinkCode and RedeemLinkCode both carry one Code
            /// string; only their class and reducer name differ.
            /// </summary>
            [DataMember(Name = "code")]
            public string Code;

            public CreateLinkCode(
                string Code
            )
            {
                this.Code = Code;
            }

            public CreateLinkCode()
            {
                // Code starts non-null when no argument is given. An explicit null passed to the
                // other constructor is still accepted, and GetHashCode and Equals both handle it.
                Code = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "create_link_code";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"CreateLinkCode {{ Code = {SpacetimeDB.BSATN.StringUtil.GenericToString(Code)} }}";

            public override int GetHashCode()
            {
                    return Code == null ? 0 : Code.GetHashCode();
            }

            public bool Equals(CreateLinkCode that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!(Code == null ? that.Code == null : Code.Equals(that.Code)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // Rejects a RedeemLinkCode, and any other type, even when the Code text matches.
                var that_ = that as CreateLinkCode;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (CreateLinkCode this_, CreateLinkCode that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(CreateLinkCode this_, CreateLinkCode that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.CreateLinkCode>
            {
                /// <summary>
                /// Static String reader-writer for Code. It holds no per-instance data, so every
                /// BSATN value of this type shares it.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.String CodeRW = new();
                public Reducer.CreateLinkCode Read(BinaryReader reader)
                {
                    var value = new Reducer.CreateLinkCode();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.CreateLinkCode value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.CreateLinkCode>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Code), CodeRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.CreateLinkCode>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class Dock : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<Dock>
        {
            /// <summary>
            /// Unsigned 64-bit island id. The parameterless constructor leaves it at 0, so a Dock
            /// built without arguments and never filled carries IslandId 0.
            /// </summary>
            [DataMember(Name = "island_id")]
            public ulong IslandId;

            public Dock(
                ulong IslandId
            )
            {
                this.IslandId = IslandId;
            }

            public Dock()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "dock";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"Dock {{ IslandId = {SpacetimeDB.BSATN.StringUtil.GenericToString(IslandId)} }}";

            public override int GetHashCode()
            {
                    // ulong.GetHashCode XORs the low and high 32-bit halves. IslandId 4294967297
                    // (2^32 + 1) gives 1 ^ 1 = 0, the same hash as IslandId 0, and Equals still
                    // tells the two apart.
                    return IslandId.GetHashCode();
            }

            public bool Equals(Dock that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Direct ulong comparison of the only field. The object
                                    // overload below filters out other types before reaching this
                                    // point.
                                    if (!IslandId.Equals(that.IslandId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as Dock;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (Dock this_, Dock that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(Dock this_, Dock that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.Dock>
            {
                /// <summary>
                /// U64 matches the ulong IslandId. The registered product below has this one
                /// element.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 IslandIdRW = new();
                public Reducer.Dock Read(BinaryReader reader)
                {
                    var value = new Reducer.Dock();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.Dock value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.Dock>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(IslandId), IslandIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.Dock>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class Equip : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<Equip>
        {
            /// <summary>
            /// ushort item id, the same type as in Buy and BuyWithDoubloons. An id held for one of
            /// those calls can be passed here without conversion.
            /// </summary>
            [DataMember(Name = "item_id")]
            public ushort ItemId;

            public Equip(
                ushort ItemId
            )
            {
                this.ItemId = ItemId;
            }

            public Equip()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "equip";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"Equip {{ ItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ItemId)} }}";

            public override int GetHashCode()
            {
                    return ItemId.GetHashCode();
            }

            public bool Equals(Equip that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!ItemId.Equals(that.ItemId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // An Equip and a Buy with the same ItemId are not equal, because the cast yields
                // null for the Buy.
                var that_ = that as Equip;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (Equip this_, Equip that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(Equip this_, Equip that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.Equip>
            {
                internal static readonly SpacetimeDB.BSATN.U16 ItemIdRW = new();
                public Reducer.Equip Read(BinaryReader reader)
                {
                    var value = new Reducer.Equip();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.Equip value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Product with a single U16 element named ItemId, built from the static ItemIdRW.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.Equip>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ItemId), ItemIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.Equip>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class GoToIsland : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<GoToIsland>
        {
            /// <summary>
            /// Unsigned 32-bit seed, from 0 to 4294967295. Nothing here constrains it, and the
            /// parameterless constructor leaves it at 0.
            /// </summary>
            [DataMember(Name = "seed")]
            public uint Seed;

            public GoToIsland(
                uint Seed
            )
            {
                this.Seed = Seed;
            }

            public GoToIsland()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "go_to_island";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"GoToIsland {{ Seed = {SpacetimeDB.BSATN.StringUtil.GenericToString(Seed)} }}";

            public override int GetHashCode()
            {
                    // uint.GetHashCode reinterprets the bits as an int. Seed 4294967295 hashes to
                    // -1 and Seed 2147483648 to -2147483648. The mapping is one-to-one, so two
                    // distinct seeds never share a hash.
                    return Seed.GetHashCode();
            }

            public bool Equals(GoToIsland that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!Seed.Equals(that.Seed))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as GoToIsland;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (GoToIsland this_, GoToIsland that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(GoToIsland this_, GoToIsland that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.GoToIsland>
            {
                /// <summary>
                /// U32 reader-writer matching the uint Seed. The registered product has the single
                /// element Seed.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U32 SeedRW = new();
                public Reducer.GoToIsland Read(BinaryReader reader)
                {
                    var value = new Reducer.GoToIsland();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.GoToIsland value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.GoToIsland>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Seed), SeedRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.GoToIsland>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class GrabFish : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<GrabFish>
        {
            /// <summary>
            /// The fish is named by an unsigned 64-bit id. GrabFish, HitFish, LandFish, LoseFish,
            /// ReportDamage and UpdateFishPose all carry a FishId of this same ulong type, so one
            /// id value can be passed to any of their constructors.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;

            public GrabFish(
                ulong FishId
            )
            {
                this.FishId = FishId;
            }

            public GrabFish()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "grab_fish";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"GrabFish {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)} }}";

            public override int GetHashCode()
            {
                    return FishId.GetHashCode();
            }

            public bool Equals(GrabFish that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!FishId.Equals(that.FishId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // A LoseFish or other type naming the same fish fails this cast, so equality stays
                // within GrabFish.
                var that_ = that as GrabFish;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (GrabFish this_, GrabFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(GrabFish this_, GrabFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.GrabFish>
            {
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                public Reducer.GrabFish Read(BinaryReader reader)
                {
                    var value = new Reducer.GrabFish();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.GrabFish value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.GrabFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.GrabFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class HitFish : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<HitFish>
        {
            /// <summary>
            /// Three arguments of different widths: a ulong FishId, a ushort WeaponItemId and a
            /// byte Hits. Hits only runs from 0 to 255, so a larger count cannot be expressed in
            /// one call.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;
            [DataMember(Name = "weapon_item_id")]
            public ushort WeaponItemId;
            [DataMember(Name = "hits")]
            public byte Hits;

            /// <summary>
            /// Positional order is FishId, WeaponItemId, Hits, matching the field order and the
            /// registration order. A constant such as 300 passed for Hits fails to compile, because
            /// only int constants from 0 to 255 convert implicitly to byte. A non-constant int
            /// needs an explicit cast.
            /// </summary>
            public HitFish(
                ulong FishId,
                ushort WeaponItemId,
                byte Hits
            )
            {
                this.FishId = FishId;
                this.WeaponItemId = WeaponItemId;
                this.Hits = Hits;
            }

            public HitFish()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "hit_fish";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"HitFish {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)}, WeaponItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(WeaponItemId)}, Hits = {SpacetimeDB.BSATN.StringUtil.GenericToString(Hits)} }}";

            public override int GetHashCode()
            {
                    // XOR of three hashes, each equal to its value at these sizes. FishId 5,
                    // WeaponItemId 5, Hits 0 gives 5 ^ 5 ^ 0 = 0. FishId 1, WeaponItemId 2, Hits 3
                    // gives 1 ^ 2 ^ 3 = 0 as well. Equals separates such collisions, so they only
                    // affect lookup speed.
                    var hashCode = FishId.GetHashCode();
                    hashCode ^= WeaponItemId.GetHashCode();
                    hashCode ^= Hits.GetHashCode();
                return hashCode;
            }

            public bool Equals(HitFish that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Checks FishId, then WeaponItemId, then Hits, stopping at the
                                    // first difference. All three are value types, so no null
                                    // cases arise.
                                    if (!FishId.Equals(that.FishId))
                    return false;
                    if (!WeaponItemId.Equals(that.WeaponItemId))
                    return false;
                    if (!Hits.Equals(that.Hits))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as HitFish;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (HitFish this_, HitFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(HitFish this_, HitFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.HitFish>
            {
                /// <summary>
                /// Reader-writers sized to each field: U64 for FishId, U16 for WeaponItemId and U8
                /// for Hits. The registered product takes each element's type from these, so they
                /// must keep matching the field types.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                internal static readonly SpacetimeDB.BSATN.U16 WeaponItemIdRW = new();
                internal static readonly SpacetimeDB.BSATN.U8 HitsRW = new();
                public Reducer.HitFish Read(BinaryReader reader)
                {
                    var value = new Reducer.HitFish();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.HitFish value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Three-element product in declaration order: FishId, WeaponItemId, Hits. Moving a
                /// field in the class without moving its element here would leave the two orders
                /// disagreeing.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.HitFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(WeaponItemId), WeaponItemIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Hits), HitsRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.HitFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class HookFish : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<HookFish>
        {
            /// <summary>
            /// Spot is an unsigned 16-bit value, 0 to 65535. The class attaches no further rule to
            /// it.
            /// </summary>
            [DataMember(Name = "spot")]
            public ushort Spot;

            public HookFish(
                ushort Spot
            )
            {
                this.Spot = Spot;
            }

            public HookFish()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "hook_fish";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"HookFish {{ Spot = {SpacetimeDB.BSATN.StringUtil.GenericToString(Spot)} }}";

            public override int GetHashCode()
            {
                    return Spot.GetHashCode();
            }

            public bool Equals(HookFish that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!Spot.Equals(that.Spot))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // HookFishHere is a different type with no Spot, so it never equals a HookFish;
                // the cast yields null.
                var that_ = that as HookFish;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (HookFish this_, HookFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(HookFish this_, HookFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.HookFish>
            {
                /// <summary>
                /// U16 reader-writer matching the ushort Spot, and the type source for the single
                /// registered element.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U16 SpotRW = new();
                public Reducer.HookFish Read(BinaryReader reader)
                {
                    var value = new Reducer.HookFish();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.HookFish value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.HookFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Spot), SpotRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.HookFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        /// <summary>
        /// A reducer argument type with no fields. Unlike the field-carrying types, it is not
        /// partial and declares its own ReadFields and WriteFields, both empty. Reading or writing
        /// it therefore consumes or produces no bytes. Its identity rests on the class and the
        /// reducer name alone, and any two non-null instances are interchangeable.
        /// </summary>
        [SpacetimeDB.Type]
        [DataContract]
        public sealed class HookFishHere : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<HookFishHere>
        {
            /// <summary>
            /// The reducer name is the only data this type carries; there are no argument values to
            /// encode.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "hook_fish_here";

            /// <summary>
            /// Empty. There is nothing to read, so the reader's position is left where it was.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
            }

            /// <summary>
            /// Empty. Nothing is written, so the encoded argument list has length zero.
            /// </summary>
            public void WriteFields(System.IO.BinaryWriter writer)
            {
            }

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"HookFishHere {{  }}";

            public override int GetHashCode()
            {
                    // With no fields, all instances share hash 0. This is consistent with Equals
                    // returning true for any non-null pair, since equal objects must hash alike.
                    return 0;
            }

            public bool Equals(HookFishHere that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                // Any non-null HookFishHere equals this one, because there are no fields to
                // compare.
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // The type is still tested. A JoinWorld, LeaveWorld or other field-less type is
                // not equal to a HookFishHere, even though none of them has anything to compare.
                var that_ = that as HookFishHere;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (HookFishHere this_, HookFishHere that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(HookFishHere this_, HookFishHere that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            /// <summary>
            /// The only constructor, and there is nothing for it to initialise.
            /// </summary>
            public HookFishHere()
            {
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.HookFishHere>
            {
                /// <summary>
                /// Returns a new instance without touching the reader, so no bytes are consumed and
                /// the stream position stays where it was.
                /// </summary>
                public Reducer.HookFishHere Read(BinaryReader reader) => new Reducer.HookFishHere();

                /// <summary>
                /// Writes nothing and never dereferences value, so even a null value leaves the
                /// writer unchanged.
                /// </summary>
                public void Write(BinaryWriter writer, Reducer.HookFishHere value)
                {
                }

                /// <summary>
                /// Registers an empty product, an argument list with zero elements.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.HookFishHere>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.HookFishHere>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        /// <summary>
        /// Field-less argument type with the same empty read, write, hash and equality logic as
        /// HookFishHere. Only its class and its reducer name set it apart.
        /// </summary>
        [SpacetimeDB.Type]
        [DataContract]
        public sealed class JoinWorld : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<JoinWorld>
        {
            /// <summary>
            /// The call is identified by this name alone; it carries no arguments.
            /// </summary>
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "join_world";

            public void ReadFields(System.IO.BinaryReader reader)
            {
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
            }

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"JoinWorld {{  }}";

            public override int GetHashCode()
            {
                    // Constant hash. All non-null JoinWorld instances are equal under Equals, so
                    // giving them a single hash keeps hash-based collections consistent.
                    return 0;
            }

            public bool Equals(JoinWorld that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // A LeaveWorld passed here fails the cast and returns false, so a join and a leave
                // never compare equal.
                var that_ = that as JoinWorld;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (JoinWorld this_, JoinWorld that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    // Trace: both null gives true; one null gives false. Two non-null instances go
                    // on to Equals, which returns true.
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(JoinWorld this_, JoinWorld that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public JoinWorld()
            {
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.JoinWorld>
            {
                /// <summary>
                /// Ignores the reader entirely. Decoding this type reads zero bytes and cannot fail
                /// on the input.
                /// </summary>
                public Reducer.JoinWorld Read(BinaryReader reader) => new Reducer.JoinWorld();

                public void Write(BinaryWriter writer, Reducer.JoinWorld value)
                {
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.JoinWorld>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.JoinWorld>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class LandFish : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<LandFish>
        {
            /// <summary>
            /// FishId names the fish and ElapsedMs is an unsigned 32-bit count. The type caps it at
            /// 4294967295, about 49.7 days if the count is in milliseconds, and a negative value
            /// cannot be stored.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;
            [DataMember(Name = "elapsed_ms")]
            public uint ElapsedMs;

            public LandFish(
                ulong FishId,
                uint ElapsedMs
            )
            {
                this.FishId = FishId;
                this.ElapsedMs = ElapsedMs;
            }

            public LandFish()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "land_fish";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"LandFish {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)}, ElapsedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(ElapsedMs)} }}";

            public override int GetHashCode()
            {
                    // XOR of the ulong and uint hashes. FishId 10 with ElapsedMs 10 gives 10 ^ 10
                    // = 0, the same hash as FishId 0 with ElapsedMs 0; Equals tells them apart.
                    var hashCode = FishId.GetHashCode();
                    hashCode ^= ElapsedMs.GetHashCode();
                return hashCode;
            }

            public bool Equals(LandFish that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // FishId is compared first, then ElapsedMs. Two LandFish for
                                    // the same fish with different ElapsedMs values are unequal.
                                    if (!FishId.Equals(that.FishId))
                    return false;
                    if (!ElapsedMs.Equals(that.ElapsedMs))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as LandFish;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (LandFish this_, LandFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(LandFish this_, LandFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.LandFish>
            {
                /// <summary>
                /// U64 and U32 reader-writers matching FishId and ElapsedMs, in that order.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                internal static readonly SpacetimeDB.BSATN.U32 ElapsedMsRW = new();
                public Reducer.LandFish Read(BinaryReader reader)
                {
                    var value = new Reducer.LandFish();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.LandFish value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Two-element product, FishId then ElapsedMs, with names taken from the C# fields.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.LandFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ElapsedMs), ElapsedMsRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.LandFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        /// <summary>
        /// Field-less counterpart to JoinWorld, using the same empty read, write, hash and equality
        /// logic under its own reducer name.
        /// </summary>
        [SpacetimeDB.Type]
        [DataContract]
        public sealed class LeaveWorld : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<LeaveWorld>
        {
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "leave_world";

            public void ReadFields(System.IO.BinaryReader reader)
            {
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
            }

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"LeaveWorld {{  }}";

            public override int GetHashCode()
            {
                    // Hash 0 for every instance, matching the unconditional true that Equals
                    // returns for a non-null argument.
                    return 0;
            }

            public bool Equals(LeaveWorld that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as LeaveWorld;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (LeaveWorld this_, LeaveWorld that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(LeaveWorld this_, LeaveWorld that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public LeaveWorld()
            {
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.LeaveWorld>
            {
                /// <summary>
                /// Returns a fresh LeaveWorld on each call rather than a shared instance. Two such
                /// results are still == to each other, because equality ignores identity.
                /// </summary>
                public Reducer.LeaveWorld Read(BinaryReader reader) => new Reducer.LeaveWorld();

                public void Write(BinaryWriter writer, Reducer.LeaveWorld value)
                {
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.LeaveWorld>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.LeaveWorld>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class LinkLogin : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<LinkLogin>
        {
            /// <summary>
            /// Three string arguments: Nonce, Provider and Subject. Each is free text with no check
            /// in this class. Nonce has the same name and type as BeginLogin's single field.
            /// </summary>
            [DataMember(Name = "nonce")]
            public string Nonce;
            [DataMember(Name = "provider")]
            public string Provider;
            [DataMember(Name = "subject")]
            public string Subject;

            /// <summary>
            /// Three string parameters in a row, so swapping Provider and Subject still compiles.
            /// Named arguments, such as Subject: value, guard against that.
            /// </summary>
            public LinkLogin(
                string Nonce,
                string Provider,
                string Subject
            )
            {
                this.Nonce = Nonce;
                this.Provider = Provider;
                this.Subject = Subject;
            }

            public LinkLogin()
            {
                // All three strings start non-null here. Null can still arrive through the other
                // constructor or by assigning the public fields directly.
                Nonce = "";
                Provider = "";
                Subject = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "link_login";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"LinkLogin {{ Nonce = {SpacetimeDB.BSATN.StringUtil.GenericToString(Nonce)}, Provider = {SpacetimeDB.BSATN.StringUtil.GenericToString(Provider)}, Subject = {SpacetimeDB.BSATN.StringUtil.GenericToString(Subject)} }}";

            public override int GetHashCode()
            {
                    // XOR of three string hashes, with a null string counted as 0. Equal strings
                    // cancel: with Provider "x" and Subject "x", the hash equals Nonce's alone.
                    // All three null gives 0.
                    var hashCode = Nonce == null ? 0 : Nonce.GetHashCode();
                    hashCode ^= Provider == null ? 0 : Provider.GetHashCode();
                    hashCode ^= Subject == null ? 0 : Subject.GetHashCode();
                return hashCode;
            }

            public bool Equals(LinkLogin that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Each string is compared ordinally with a null guard on this
                                    // side, in the order Nonce, Provider, Subject. A null on one
                                    // side and an empty string on the other counts as different.
                                    if (!(Nonce == null ? that.Nonce == null : Nonce.Equals(that.Nonce)))
                    return false;
                    if (!(Provider == null ? that.Provider == null : Provider.Equals(that.Provider)))
                    return false;
                    if (!(Subject == null ? that.Subject == null : Subject.Equals(that.Subject)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as LinkLogin;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (LinkLogin this_, LinkLogin that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(LinkLogin this_, LinkLogin that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.LinkLogin>
            {
                /// <summary>
                /// Three static String reader-writers, one per field, listed in declaration order.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.String NonceRW = new();
                internal static readonly SpacetimeDB.BSATN.String ProviderRW = new();
                internal static readonly SpacetimeDB.BSATN.String SubjectRW = new();
                public Reducer.LinkLogin Read(BinaryReader reader)
                {
                    var value = new Reducer.LinkLogin();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.LinkLogin value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Product of Nonce, Provider and Subject, in that order. Reordering the class
                /// fields without reordering this list would put the registered description out of
                /// step with the constructor and field order.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.LinkLogin>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Nonce), NonceRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Provider), ProviderRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Subject), SubjectRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.LinkLogin>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class LoseFish : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<LoseFish>
        {
            /// <summary>
            /// Only the fish id, of the same ulong type as FishId in GrabFish and LandFish, so one
            /// id variable can feed all of them.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;

            public LoseFish(
                ulong FishId
            )
            {
                this.FishId = FishId;
            }

            public LoseFish()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "lose_fish";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"LoseFish {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)} }}";

            public override int GetHashCode()
            {
                    return FishId.GetHashCode();
            }

            public bool Equals(LoseFish that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!FishId.Equals(that.FishId))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // A GrabFish and a LoseFish holding the same FishId are different types, so this
                // returns false for the GrabFish.
                var that_ = that as LoseFish;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (LoseFish this_, LoseFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(LoseFish this_, LoseFish that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.LoseFish>
            {
                /// <summary>
                /// U64 reader-writer matching the ulong FishId, the single registered element.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                public Reducer.LoseFish Read(BinaryReader reader)
                {
                    var value = new Reducer.LoseFish();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.LoseFish value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.LoseFish>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.LoseFish>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class RecordStoreEvent : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<RecordStoreEvent>
        {
            /// <summary>
            /// Twelve arguments: eight strings and four 64-bit integers. Inside this class, the
            /// names Type and Environment resolve to these fields. Code added here that means
            /// System.Type or System.Environment must qualify them.
            /// </summary>
            [DataMember(Name = "notification_id")]
            public string NotificationId;
            [DataMember(Name = "source")]
            public string Source;
            [DataMember(Name = "environment")]
            public string Environment;
            [DataMember(Name = "type")]
            public string Type;
            [DataMember(Name = "subtype")]
            public string Subtype;
            /// <summary>
            /// PlayerId is the only unsigned field. ExpiresMs, RevokedMs and SignedMs below are
            /// signed longs, so negative values pass through unchecked.
            /// </summary>
            [DataMember(Name = "player_id")]
            public ulong PlayerId;
            [DataMember(Name = "product_id")]
            public string ProductId;
            [DataMember(Name = "transaction_id")]
            public string TransactionId;
            [DataMember(Name = "original_transaction_id")]
            public string OriginalTransactionId;
            /// <summary>
            /// Signed 64-bit values. Nothing here fixes their epoch, and the parameterless
            /// constructor leaves each at 0.
            /// </summary>
            [DataMember(Name = "expires_ms")]
            public long ExpiresMs;
            [DataMember(Name = "revoked_ms")]
            public long RevokedMs;
            [DataMember(Name = "signed_ms")]
            public long SignedMs;

            /// <summary>
            /// Twelve positional parameters in declaration order. The string parameters sit in
            /// runs, so a swapped pair among them compiles silently. Named arguments make such
            /// calls order-proof.
            /// </summary>
            public RecordStoreEvent(
                string NotificationId,
                string Source,
                string Environment,
                string Type,
                string Subtype,
                ulong PlayerId,
                string ProductId,
                string TransactionId,
                string OriginalTransactionId,
                long ExpiresMs,
                long RevokedMs,
                long SignedMs
            )
            {
                this.NotificationId = NotificationId;
                this.Source = Source;
                this.Environment = Environment;
                this.Type = Type;
                this.Subtype = Subtype;
                this.PlayerId = PlayerId;
                this.ProductId = ProductId;
                this.TransactionId = TransactionId;
                this.OriginalTransactionId = OriginalTransactionId;
                this.ExpiresMs = ExpiresMs;
                this.RevokedMs = RevokedMs;
                this.SignedMs = SignedMs;
            }

            /// <summary>
            /// Sets the eight string fields to non-null values. PlayerId and the three long fields
            /// stay at 0 until ReadFields or assignment changes them.
            /// </summary>
            public RecordStoreEvent()
            {
                NotificationId = "";
                Source = "";
                Environment = "";
                Type = "";
                Subtype = "";
                ProductId = "";
                TransactionId = "";
                OriginalTransactionId = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "record_store_event";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            /// <summary>
            /// Renders all twelve fields in declaration order through StringUtil.GenericToString.
            /// Every id string is included, so the result can be long.
            /// </summary>
            public override string ToString() => $"RecordStoreEvent {{ NotificationId = {SpacetimeDB.BSATN.StringUtil.GenericToString(NotificationId)}, Source = {SpacetimeDB.BSATN.StringUtil.GenericToString(Source)}, Environment = {SpacetimeDB.BSATN.StringUtil.GenericToString(Environment)}, Type = {SpacetimeDB.BSATN.StringUtil.GenericToString(Type)}, Subtype = {SpacetimeDB.BSATN.StringUtil.GenericToString(Subtype)}, PlayerId = {SpacetimeDB.BSATN.StringUtil.GenericToString(PlayerId)}, ProductId = {SpacetimeDB.BSATN.StringUtil.GenericToString(ProductId)}, TransactionId = {SpacetimeDB.BSATN.StringUtil.GenericToString(TransactionId)}, OriginalTransactionId = {SpacetimeDB.BSATN.StringUtil.GenericToString(OriginalTransactionId)}, ExpiresMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(ExpiresMs)}, RevokedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(RevokedMs)}, SignedMs = {SpacetimeDB.BSATN.StringUtil.GenericToString(SignedMs)} }}";

            public override int GetHashCode()
            {
                    // XOR of all twelve field hashes, with a null string counted as 0. XOR ignores
                    // order, so swapping the values of TransactionId and OriginalTransactionId
                    // leaves the hash unchanged, while Equals reports the two instances as
                    // different.
                    var hashCode = NotificationId == null ? 0 : NotificationId.GetHashCode();
                    hashCode ^= Source == null ? 0 : Source.GetHashCode();
                    hashCode ^= Environment == null ? 0 : Environment.GetHashCode();
                    hashCode ^= Type == null ? 0 : Type.GetHashCode();
                    hashCode ^= Subtype == null ? 0 : Subtype.GetHashCode();
                    hashCode ^= PlayerId.GetHashCode();
                    hashCode ^= ProductId == null ? 0 : ProductId.GetHashCode();
                    hashCode ^= TransactionId == null ? 0 : TransactionId.GetHashCode();
                    hashCode ^= OriginalTransactionId == null ? 0 : OriginalTransactionId.GetHashCode();
                    hashCode ^= ExpiresMs.GetHashCode();
                    hashCode ^= RevokedMs.GetHashCode();
                    hashCode ^= SignedMs.GetHashCode();
                return hashCode;
            }

            public bool Equals(RecordStoreEvent that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Compares the twelve fields in declaration order and returns
                                    // false at the first difference. A mismatch in NotificationId
                                    // is found before any later field is read.
                                    if (!(NotificationId == null ? that.NotificationId == null : NotificationId.Equals(that.NotificationId)))
                    return false;
                    if (!(Source == null ? that.Source == null : Source.Equals(that.Source)))
                    return false;
                    if (!(Environment == null ? that.Environment == null : Environment.Equals(that.Environment)))
                    return false;
                    if (!(Type == null ? that.Type == null : Type.Equals(that.Type)))
                    return false;
                    if (!(Subtype == null ? that.Subtype == null : Subtype.Equals(that.Subtype)))
                    return false;
                    if (!PlayerId.Equals(that.PlayerId))
                    return false;
                    if (!(ProductId == null ? that.ProductId == null : ProductId.Equals(that.ProductId)))
                    return false;
                    if (!(TransactionId == null ? that.TransactionId == null : TransactionId.Equals(that.TransactionId)))
                    return false;
                    if (!(OriginalTransactionId == null ? that.OriginalTransactionId == null : OriginalTransactionId.Equals(that.OriginalTransactionId)))
                    return false;
                    if (!ExpiresMs.Equals(that.ExpiresMs))
                    return false;
                    if (!RevokedMs.Equals(that.RevokedMs))
                    return false;
                    if (!SignedMs.Equals(that.SignedMs))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as RecordStoreEvent;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (RecordStoreEvent this_, RecordStoreEvent that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(RecordStoreEvent this_, RecordStoreEvent that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.RecordStoreEvent>
            {
                /// <summary>
                /// One static reader-writer per field: String for the eight text fields, U64 for
                /// PlayerId and I64 for the three long fields.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.String NotificationIdRW = new();
                internal static readonly SpacetimeDB.BSATN.String SourceRW = new();
                internal static readonly SpacetimeDB.BSATN.String EnvironmentRW = new();
                internal static readonly SpacetimeDB.BSATN.String TypeRW = new();
                internal static readonly SpacetimeDB.BSATN.String SubtypeRW = new();
                internal static readonly SpacetimeDB.BSATN.U64 PlayerIdRW = new();
                internal static readonly SpacetimeDB.BSATN.String ProductIdRW = new();
                internal static readonly SpacetimeDB.BSATN.String TransactionIdRW = new();
                internal static readonly SpacetimeDB.BSATN.String OriginalTransactionIdRW = new();
                internal static readonly SpacetimeDB.BSATN.I64 ExpiresMsRW = new();
                internal static readonly SpacetimeDB.BSATN.I64 RevokedMsRW = new();
                internal static readonly SpacetimeDB.BSATN.I64 SignedMsRW = new();
                public Reducer.RecordStoreEvent Read(BinaryReader reader)
                {
                    var value = new Reducer.RecordStoreEvent();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.RecordStoreEvent value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Twelve-element product listed in declaration order. When adding a field, add its
                /// RW above, its element here at the matching position, a constructor parameter,
                /// and its checks in Equals and GetHashCode.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.RecordStoreEvent>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(NotificationId), NotificationIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Source), SourceRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Environment), EnvironmentRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Type), TypeRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Subtype), SubtypeRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(PlayerId), PlayerIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ProductId), ProductIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(TransactionId), TransactionIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(OriginalTransactionId), OriginalTransactionIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ExpiresMs), ExpiresMsRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(RevokedMs), RevokedMsRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(SignedMs), SignedMsRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.RecordStoreEvent>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class RedeemLinkCode : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<RedeemLinkCode>
        {
            /// <summary>
            /// A single Code string, the same shape as CreateLinkCode's; the two differ only in
            /// class and reducer name.
            /// </summary>
            [DataMember(Name = "code")]
            public string Code;

            public RedeemLinkCode(
                string Code
            )
            {
                this.Code = Code;
            }

            public RedeemLinkCode()
            {
                Code = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "redeem_link_code";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"RedeemLinkCode {{ Code = {SpacetimeDB.BSATN.StringUtil.GenericToString(Code)} }}";

            public override int GetHashCode()
            {
                    return Code == null ? 0 : Code.GetHashCode();
            }

            public bool Equals(RedeemLinkCode that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Null-guarded ordinal comparison. A code that differs only in
                                    // letter case counts as a different Code.
                                    if (!(Code == null ? that.Code == null : Code.Equals(that.Code)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // A CreateLinkCode holding the same Code is rejected here, which keeps the two
                // calls distinct under equality.
                var that_ = that as RedeemLinkCode;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (RedeemLinkCode this_, RedeemLinkCode that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(RedeemLinkCode this_, RedeemLinkCode that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.RedeemLinkCode>
            {
                internal static readonly SpacetimeDB.BSATN.String CodeRW = new();
                public Reducer.RedeemLinkCode Read(BinaryReader reader)
                {
                    var value = new Reducer.RedeemLinkCode();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.RedeemLinkCode value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.RedeemLinkCode>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Code), CodeRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.RedeemLinkCode>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class RegisterPlayer : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<RegisterPlayer>
        {
            /// <summary>
            /// Name is taken as given. No trimming, length limit or character rule is applied in
            /// this class.
            /// </summary>
            [DataMember(Name = "name")]
            public string Name;

            public RegisterPlayer(
                string Name
            )
            {
                this.Name = Name;
            }

            public RegisterPlayer()
            {
                Name = "";
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "register_player";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"RegisterPlayer {{ Name = {SpacetimeDB.BSATN.StringUtil.GenericToString(Name)} }}";

            public override int GetHashCode()
            {
                    return Name == null ? 0 : Name.GetHashCode();
            }

            public bool Equals(RegisterPlayer that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Ordinal and case-sensitive, so "abc" and "ABC" are different
                                    // Name values. A null Name equals only another null.
                                    if (!(Name == null ? that.Name == null : Name.Equals(that.Name)))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as RegisterPlayer;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (RegisterPlayer this_, RegisterPlayer that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(RegisterPlayer this_, RegisterPlayer that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.RegisterPlayer>
            {
                internal static readonly SpacetimeDB.BSATN.String NameRW = new();
                public Reducer.RegisterPlayer Read(BinaryReader reader)
                {
                    var value = new Reducer.RegisterPlayer();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.RegisterPlayer value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.RegisterPlayer>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Name), NameRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.RegisterPlayer>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class ReportDamage : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<ReportDamage>
        {
            /// <summary>
            /// FishId names the fish and Amount is a signed 32-bit int, so it can be negative or
            /// zero. No range check is made here.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;
            [DataMember(Name = "amount")]
            public int Amount;

            public ReportDamage(
                ulong FishId,
                int Amount
            )
            {
                this.FishId = FishId;
                this.Amount = Amount;
            }

            public ReportDamage()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "report_damage";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"ReportDamage {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)}, Amount = {SpacetimeDB.BSATN.StringUtil.GenericToString(Amount)} }}";

            public override int GetHashCode()
            {
                    // int.GetHashCode returns the value itself, so FishId 5 with Amount 5 hashes
                    // to 5 ^ 5 = 0. Amount -1 has all bits set, so it flips every bit of FishId's
                    // hash.
                    var hashCode = FishId.GetHashCode();
                    hashCode ^= Amount.GetHashCode();
                return hashCode;
            }

            public bool Equals(ReportDamage that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!FishId.Equals(that.FishId))
                    return false;
                    if (!Amount.Equals(that.Amount))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as ReportDamage;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (ReportDamage this_, ReportDamage that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(ReportDamage this_, ReportDamage that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.ReportDamage>
            {
                /// <summary>
                /// U64 for FishId and I32 for the signed Amount. Switching Amount to an unsigned
                /// type would change both this RW and the registered element.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                internal static readonly SpacetimeDB.BSATN.I32 AmountRW = new();
                public Reducer.ReportDamage Read(BinaryReader reader)
                {
                    var value = new Reducer.ReportDamage();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.ReportDamage value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.ReportDamage>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Amount), AmountRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.ReportDamage>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        /// <summary>
        /// Another field-less argument type, whose identity is its reducer name alone. It shares
        /// the empty read and write, the constant hash and the type-only equality of its siblings.
        /// </summary>
        [SpacetimeDB.Type]
        [DataContract]
        public sealed class Respawn : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<Respawn>
        {
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "respawn";

            public void ReadFields(System.IO.BinaryReader reader)
            {
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
            }

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"Respawn {{  }}";

            public override int GetHashCode()
            {
                    return 0;
            }

            public bool Equals(Respawn that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                // Only another Respawn passes this cast. A SetSail is rejected even though it also
                // has no fields.
                var that_ = that as Respawn;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (Respawn this_, Respawn that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(Respawn this_, Respawn that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public Respawn()
            {
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.Respawn>
            {
                /// <summary>
                /// Decoding needs no input: a new Respawn is returned and the reader is left
                /// untouched.
                /// </summary>
                public Reducer.Respawn Read(BinaryReader reader) => new Reducer.Respawn();

                public void Write(BinaryWriter writer, Reducer.Respawn value)
                {
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.Respawn>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.Respawn>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        /// <summary>
        /// Field-less argument type. Every instance encodes to zero bytes and equals every other
        /// non-null SetSail.
        /// </summary>
        [SpacetimeDB.Type]
        [DataContract]
        public sealed class SetSail : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<SetSail>
        {
            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "set_sail";

            public void ReadFields(System.IO.BinaryReader reader)
            {
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
            }

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"SetSail {{  }}";

            public override int GetHashCode()
            {
                    return 0;
            }

            public bool Equals(SetSail that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as SetSail;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (SetSail this_, SetSail that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(SetSail this_, SetSail that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public SetSail()
            {
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.SetSail>
            {
                /// <summary>
                /// No bytes are read; each call returns a new, field-less SetSail.
                /// </summary>
                public Reducer.SetSail Read(BinaryReader reader) => new Reducer.SetSail();

                public void Write(BinaryWriter writer, Reducer.SetSail value)
                {
                }

                /// <summary>
                /// The product has no elements, matching the absence of fields.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.SetSail>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.SetSail>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class SpinRoulette : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<SpinRoulette>
        {
            /// <summary>
            /// Two byte arguments, each 0 to 255, and a signed 64-bit Coins. The class gives no
            /// meaning to BetKind or BetValue values and checks no combination of them.
            /// </summary>
            [DataMember(Name = "bet_kind")]
            public byte BetKind;
            [DataMember(Name = "bet_value")]
            public byte BetValue;
            [DataMember(Name = "coins")]
            public long Coins;

            /// <summary>
            /// Positional order is BetKind, BetValue, Coins. The two byte parameters are adjacent,
            /// so swapping them compiles without complaint.
            /// </summary>
            public SpinRoulette(
                byte BetKind,
                byte BetValue,
                long Coins
            )
            {
                this.BetKind = BetKind;
                this.BetValue = BetValue;
                this.Coins = Coins;
            }

            public SpinRoulette()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "spin_roulette";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"SpinRoulette {{ BetKind = {SpacetimeDB.BSATN.StringUtil.GenericToString(BetKind)}, BetValue = {SpacetimeDB.BSATN.StringUtil.GenericToString(BetValue)}, Coins = {SpacetimeDB.BSATN.StringUtil.GenericToString(Coins)} }}";

            public override int GetHashCode()
            {
                    // XOR of two byte hashes and a long hash. BetKind 3, BetValue 3, Coins 0 gives
                    // 3 ^ 3 ^ 0 = 0. Swapping BetKind and BetValue never changes the hash, though
                    // Equals sees the difference.
                    var hashCode = BetKind.GetHashCode();
                    hashCode ^= BetValue.GetHashCode();
                    hashCode ^= Coins.GetHashCode();
                return hashCode;
            }

            public bool Equals(SpinRoulette that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Compares BetKind, BetValue, then Coins, stopping at the
                                    // first mismatch.
                                    if (!BetKind.Equals(that.BetKind))
                    return false;
                    if (!BetValue.Equals(that.BetValue))
                    return false;
                    if (!Coins.Equals(that.Coins))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as SpinRoulette;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (SpinRoulette this_, SpinRoulette that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(SpinRoulette this_, SpinRoulette that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.SpinRoulette>
            {
                /// <summary>
                /// U8 for the two byte fields and I64 for Coins, matching their C# types.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U8 BetKindRW = new();
                internal static readonly SpacetimeDB.BSATN.U8 BetValueRW = new();
                internal static readonly SpacetimeDB.BSATN.I64 CoinsRW = new();
                public Reducer.SpinRoulette Read(BinaryReader reader)
                {
                    var value = new Reducer.SpinRoulette();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.SpinRoulette value)
                {
                    value.WriteFields(writer);
                }

                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.SpinRoulette>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(BetKind), BetKindRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(BetValue), BetValueRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Coins), CoinsRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.SpinRoulette>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class UpdateFishPose : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<UpdateFishPose>
        {
            /// <summary>
            /// Pose of one fish: the ulong FishId, four floats and a byte Anim. The floats get no
            /// range or finiteness check, so NaN and infinity pass through as given.
            /// </summary>
            [DataMember(Name = "fish_id")]
            public ulong FishId;
            [DataMember(Name = "x")]
            public float X;
            [DataMember(Name = "y")]
            public float Y;
            [DataMember(Name = "z")]
            public float Z;
            [DataMember(Name = "yaw")]
            public float Yaw;
            [DataMember(Name = "anim")]
            public byte Anim;

            /// <summary>
            /// Four float parameters in a row, X, Y, Z and Yaw, so getting their order wrong
            /// compiles silently. Named arguments avoid that.
            /// </summary>
            public UpdateFishPose(
                ulong FishId,
                float X,
                float Y,
                float Z,
                float Yaw,
                byte Anim
            )
            {
                this.FishId = FishId;
                this.X = X;
                this.Y = Y;
                this.Z = Z;
                this.Yaw = Yaw;
                this.Anim = Anim;
            }

            public UpdateFishPose()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "update_fish_pose";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"UpdateFishPose {{ FishId = {SpacetimeDB.BSATN.StringUtil.GenericToString(FishId)}, X = {SpacetimeDB.BSATN.StringUtil.GenericToString(X)}, Y = {SpacetimeDB.BSATN.StringUtil.GenericToString(Y)}, Z = {SpacetimeDB.BSATN.StringUtil.GenericToString(Z)}, Yaw = {SpacetimeDB.BSATN.StringUtil.GenericToString(Yaw)}, Anim = {SpacetimeDB.BSATN.StringUtil.GenericToString(Anim)} }}";

            public override int GetHashCode()
            {
                    var hashCode = FishId.GetHashCode();
                    // XOR across six hashes, so equal values in two float fields cancel. X 1.5 and
                    // Y 1.5 contribute nothing, leaving the hash of the remaining fields.
                    hashCode ^= X.GetHashCode();
                    hashCode ^= Y.GetHashCode();
                    hashCode ^= Z.GetHashCode();
                    hashCode ^= Yaw.GetHashCode();
                    hashCode ^= Anim.GetHashCode();
                return hashCode;
            }

            public bool Equals(UpdateFishPose that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    if (!FishId.Equals(that.FishId))
                    return false;
                    // Uses float.Equals rather than ==. float.Equals treats NaN as equal to NaN
                    // and 0 as equal to -0, so a pose holding NaN still equals a copy of itself.
                    if (!X.Equals(that.X))
                    return false;
                    if (!Y.Equals(that.Y))
                    return false;
                    if (!Z.Equals(that.Z))
                    return false;
                    if (!Yaw.Equals(that.Yaw))
                    return false;
                    if (!Anim.Equals(that.Anim))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as UpdateFishPose;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (UpdateFishPose this_, UpdateFishPose that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(UpdateFishPose this_, UpdateFishPose that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.UpdateFishPose>
            {
                /// <summary>
                /// U64 for FishId, F32 for each float and U8 for Anim, in field order.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.U64 FishIdRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 XRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 YRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 ZRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 YawRW = new();
                internal static readonly SpacetimeDB.BSATN.U8 AnimRW = new();
                public Reducer.UpdateFishPose Read(BinaryReader reader)
                {
                    var value = new Reducer.UpdateFishPose();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.UpdateFishPose value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Six elements in declaration order. The X, Y, Z, Yaw sequence here has to follow
                /// the fields, or the registered description and the values disagree.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.UpdateFishPose>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(FishId), FishIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(X), XRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Y), YRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Z), ZRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Yaw), YawRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Anim), AnimRW.GetAlgebraicType(registrar)),
                }
                ));
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.UpdateFishPose>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }

        [SpacetimeDB.Type]
        [DataContract]
        public sealed partial class UpdatePresence : Reducer, SpacetimeDB.Internal.IReducerArgs, SpacetimeDB.BSATN.IStructuralReadWrite, System.IEquatable<UpdatePresence>
        {
            /// <summary>
            /// Fifteen fields: eight floats from X to Vz, a byte Anim, a ushort HeldItemId, three
            /// Lure floats, a byte Tension and a ushort ShotSeq. No float is checked for range or
            /// finiteness here.
            /// </summary>
            [DataMember(Name = "x")]
            public float X;
            [DataMember(Name = "y")]
            public float Y;
            [DataMember(Name = "z")]
            public float Z;
            [DataMember(Name = "yaw")]
            public float Yaw;
            [DataMember(Name = "pitch")]
            public float Pitch;
            [DataMember(Name = "vx")]
            public float Vx;
            [DataMember(Name = "vy")]
            public float Vy;
            [DataMember(Name = "vz")]
            public float Vz;
            [DataMember(Name = "anim")]
            public byte Anim;
            /// <summary>
            /// HeldItemId uses the same ushort type as ItemId in Buy and Equip.
            /// </summary>
            [DataMember(Name = "held_item_id")]
            public ushort HeldItemId;
            [DataMember(Name = "lure_x")]
            public float LureX;
            [DataMember(Name = "lure_y")]
            public float LureY;
            [DataMember(Name = "lure_z")]
            public float LureZ;
            [DataMember(Name = "tension")]
            public byte Tension;
            /// <summary>
            /// A ushort, from 0 to 65535. An int above 65535 must be cast to fit, and an unchecked
            /// cast keeps only the low 16 bits, so 65536 becomes 0.
            /// </summary>
            [DataMember(Name = "shot_seq")]
            public ushort ShotSeq;

            /// <summary>
            /// Fifteen positional parameters, eight of them consecutive floats, so swapping any two
            /// of X through Vz compiles silently. Named arguments guard against that.
            /// </summary>
            public UpdatePresence(
                float X,
                float Y,
                float Z,
                float Yaw,
                float Pitch,
                float Vx,
                float Vy,
                float Vz,
                byte Anim,
                ushort HeldItemId,
                float LureX,
                float LureY,
                float LureZ,
                byte Tension,
                ushort ShotSeq
            )
            {
                this.X = X;
                this.Y = Y;
                this.Z = Z;
                this.Yaw = Yaw;
                this.Pitch = Pitch;
                this.Vx = Vx;
                this.Vy = Vy;
                this.Vz = Vz;
                this.Anim = Anim;
                this.HeldItemId = HeldItemId;
                this.LureX = LureX;
                this.LureY = LureY;
                this.LureZ = LureZ;
                this.Tension = Tension;
                this.ShotSeq = ShotSeq;
            }

            /// <summary>
            /// Every field stays 0 until ReadFields or direct assignment sets it.
            /// </summary>
            public UpdatePresence()
            {
            }

            string SpacetimeDB.Internal.IReducerArgs.ReducerName => "update_presence";

            object SpacetimeDB.BSATN.IStructuralReadWrite.GetSerializer() => new BSATN();

            public override string ToString() => $"UpdatePresence {{ X = {SpacetimeDB.BSATN.StringUtil.GenericToString(X)}, Y = {SpacetimeDB.BSATN.StringUtil.GenericToString(Y)}, Z = {SpacetimeDB.BSATN.StringUtil.GenericToString(Z)}, Yaw = {SpacetimeDB.BSATN.StringUtil.GenericToString(Yaw)}, Pitch = {SpacetimeDB.BSATN.StringUtil.GenericToString(Pitch)}, Vx = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vx)}, Vy = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vy)}, Vz = {SpacetimeDB.BSATN.StringUtil.GenericToString(Vz)}, Anim = {SpacetimeDB.BSATN.StringUtil.GenericToString(Anim)}, HeldItemId = {SpacetimeDB.BSATN.StringUtil.GenericToString(HeldItemId)}, LureX = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureX)}, LureY = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureY)}, LureZ = {SpacetimeDB.BSATN.StringUtil.GenericToString(LureZ)}, Tension = {SpacetimeDB.BSATN.StringUtil.GenericToString(Tension)}, ShotSeq = {SpacetimeDB.BSATN.StringUtil.GenericToString(ShotSeq)} }}";

            public override int GetHashCode()
            {
                    // XOR over fifteen hashes. ushort and byte hash to their own values, so
                    // HeldItemId 7 and ShotSeq 7 cancel each other, as do any two equal floats.
                    // Equals still separates such instances.
                    var hashCode = X.GetHashCode();
                    hashCode ^= Y.GetHashCode();
                    hashCode ^= Z.GetHashCode();
                    hashCode ^= Yaw.GetHashCode();
                    hashCode ^= Pitch.GetHashCode();
                    hashCode ^= Vx.GetHashCode();
                    hashCode ^= Vy.GetHashCode();
                    hashCode ^= Vz.GetHashCode();
                    hashCode ^= Anim.GetHashCode();
                    hashCode ^= HeldItemId.GetHashCode();
                    hashCode ^= LureX.GetHashCode();
                    hashCode ^= LureY.GetHashCode();
                    hashCode ^= LureZ.GetHashCode();
                    hashCode ^= Tension.GetHashCode();
                    hashCode ^= ShotSeq.GetHashCode();
                return hashCode;
            }

            public bool Equals(UpdatePresence that)
            {
                if (((object)that) == null)
                {
                    return false;
                }
                                    // Fifteen comparisons in declaration order, each with an early
                                    // return. The float fields use float.Equals, so NaN equals NaN
                                    // and 0 equals -0.
                                    if (!X.Equals(that.X))
                    return false;
                    if (!Y.Equals(that.Y))
                    return false;
                    if (!Z.Equals(that.Z))
                    return false;
                    if (!Yaw.Equals(that.Yaw))
                    return false;
                    if (!Pitch.Equals(that.Pitch))
                    return false;
                    if (!Vx.Equals(that.Vx))
                    return false;
                    if (!Vy.Equals(that.Vy))
                    return false;
                    if (!Vz.Equals(that.Vz))
                    return false;
                    if (!Anim.Equals(that.Anim))
                    return false;
                    if (!HeldItemId.Equals(that.HeldItemId))
                    return false;
                    if (!LureX.Equals(that.LureX))
                    return false;
                    if (!LureY.Equals(that.LureY))
                    return false;
                    if (!LureZ.Equals(that.LureZ))
                    return false;
                    if (!Tension.Equals(that.Tension))
                    return false;
                    if (!ShotSeq.Equals(that.ShotSeq))
                    return false;
                return true;
            }

            public override bool Equals(object that)
            {
                if (that == null)
                {
                    return false;
                }
                var that_ = that as UpdatePresence;
                if (((object)that_) == null)
                {
                    return false;
                }
                return Equals(that_);
            }

            public static bool operator == (UpdatePresence this_, UpdatePresence that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return object.Equals(this_, that);
                }
                return this_.Equals(that);
            }
            public static bool operator !=(UpdatePresence this_, UpdatePresence that)
            {
                if (((object)this_) == null || ((object)that) == null)
                {
                    return !object.Equals(this_, that);
                }
                return !this_.Equals(that);
            }

            public readonly struct BSATN : SpacetimeDB.BSATN.IReadWrite<Reducer.UpdatePresence>
            {
                /// <summary>
                /// F32 for each float, U8 for Anim and Tension, and U16 for HeldItemId and ShotSeq.
                /// Each RW must keep matching its field's C# type.
                /// </summary>
                internal static readonly SpacetimeDB.BSATN.F32 XRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 YRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 ZRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 YawRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 PitchRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 VxRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 VyRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 VzRW = new();
                internal static readonly SpacetimeDB.BSATN.U8 AnimRW = new();
                internal static readonly SpacetimeDB.BSATN.U16 HeldItemIdRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 LureXRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 LureYRW = new();
                internal static readonly SpacetimeDB.BSATN.F32 LureZRW = new();
                internal static readonly SpacetimeDB.BSATN.U8 TensionRW = new();
                internal static readonly SpacetimeDB.BSATN.U16 ShotSeqRW = new();
                public Reducer.UpdatePresence Read(BinaryReader reader)
                {
                    var value = new Reducer.UpdatePresence();
                    value.ReadFields(reader);
                    return value;
                }

                public void Write(BinaryWriter writer, Reducer.UpdatePresence value)
                {
                    value.WriteFields(writer);
                }

                /// <summary>
                /// Fifteen elements in declaration order, with names from nameof. A field added to
                /// the class needs an RW above, an element here, a constructor parameter, and lines
                /// in Equals and GetHashCode.
                /// </summary>
                public SpacetimeDB.BSATN.AlgebraicType.Ref GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => registrar.RegisterType<Reducer.UpdatePresence>(_ => new SpacetimeDB.BSATN.AlgebraicType.Product(new SpacetimeDB.BSATN.AggregateElement[]
                {
                    new SpacetimeDB.BSATN.AggregateElement(nameof(X), XRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Y), YRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Z), ZRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Yaw), YawRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Pitch), PitchRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Vx), VxRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Vy), VyRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Vz), VzRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Anim), AnimRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(HeldItemId), HeldItemIdRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(LureX), LureXRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(LureY), LureYRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(LureZ), LureZRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(Tension), TensionRW.GetAlgebraicType(registrar)),
                    new SpacetimeDB.BSATN.AggregateElement(nameof(ShotSeq), ShotSeqRW.GetAlgebraicType(registrar)),
                }
                ));
                /// <summary>
                /// Returns the same registered reference as the public overload, seen through the
                /// IReadWrite interface as the base AlgebraicType.
                /// </summary>
                SpacetimeDB.BSATN.AlgebraicType SpacetimeDB.BSATN.IReadWrite<Reducer.UpdatePresence>.GetAlgebraicType(SpacetimeDB.BSATN.ITypeRegistrar registrar) => GetAlgebraicType(registrar);
            }
        }
    }
}
#pragma warning restore CS8981
