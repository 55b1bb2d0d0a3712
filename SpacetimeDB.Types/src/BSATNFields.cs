// The field-by-field BSATN reads and writes that the rows and reducer arguments call from their
// serializers, in the field order of each type (as the rows that read inline do).

namespace SpacetimeDB.Types
{
    public sealed partial class Entitlement
    {
        /// <summary>
        /// Reads Entitlement's seven fields from the reader's current position. BSATN carries no
        /// field names or tags, so a value is known only by where it sits. This order has to match
        /// WriteFields and the peer's encoding; if one field is moved, every value after it is read
        /// from the wrong bytes.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            // OriginalTransactionId comes first here. StoreEvent uses several of the same names
            // but starts with NotificationId and orders the rest differently, so the two layouts
            // are not interchangeable.
            OriginalTransactionId = BSATN.OriginalTransactionIdRW.Read(reader);
            AccountId = BSATN.AccountIdRW.Read(reader);
            Source = BSATN.SourceRW.Read(reader);
            ProductId = BSATN.ProductIdRW.Read(reader);
            ActiveUntilMs = BSATN.ActiveUntilMsRW.Read(reader);
            Revoked = BSATN.RevokedRW.Read(reader);
            SignedMs = BSATN.SignedMsRW.Read(reader);
        }

        /// <summary>
        /// Writes the same seven fields in the order ReadFields expects. Writing and then reading
        /// gives back each value only while the two lists change together.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.OriginalTransactionIdRW.Write(writer, OriginalTransactionId);
            BSATN.AccountIdRW.Write(writer, AccountId);
            BSATN.SourceRW.Write(writer, Source);
            BSATN.ProductIdRW.Write(writer, ProductId);
            BSATN.ActiveUntilMsRW.Write(writer, ActiveUntilMs);
            BSATN.RevokedRW.Write(writer, Revoked);
            BSATN.SignedMsRW.Write(writer, SignedMs);
        }
    }

    public sealed partial class ExternalLogin
    {
        /// <summary>
        /// Reads ExternalLogin's five fields, Key first. LinkLogin's arguments put Provider and
        /// then Subject in the same relative order, after its Nonce.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Key = BSATN.KeyRW.Read(reader);
            AccountId = BSATN.AccountIdRW.Read(reader);
            Provider = BSATN.ProviderRW.Read(reader);
            Subject = BSATN.SubjectRW.Read(reader);
            LinkedAt = BSATN.LinkedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the five fields in the same sequence ReadFields uses. Adding a field means adding
        /// it at the same position in both methods.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.KeyRW.Write(writer, Key);
            BSATN.AccountIdRW.Write(writer, AccountId);
            BSATN.ProviderRW.Write(writer, Provider);
            BSATN.SubjectRW.Write(writer, Subject);
            BSATN.LinkedAtRW.Write(writer, LinkedAt);
        }
    }

    public sealed partial class Fish
    {
        /// <summary>
        /// Fish has twenty fields, the longest layout in this file. Each read continues from where
        /// the previous one stopped, so a field's position, not its name, decides which bytes it
        /// gets.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            IslandId = BSATN.IslandIdRW.Read(reader);
            CellKey = BSATN.CellKeyRW.Read(reader);
            OwnerId = BSATN.OwnerIdRW.Read(reader);
            SpeciesId = BSATN.SpeciesIdRW.Read(reader);
            WeightG = BSATN.WeightGRW.Read(reader);
            Variant = BSATN.VariantRW.Read(reader);
            Hp = BSATN.HpRW.Read(reader);
            MaxHp = BSATN.MaxHpRW.Read(reader);
            State = BSATN.StateRW.Read(reader);
            // X, Y and Z are followed by Yaw and Anim. UpdateFishPose sends these five in the same
            // sequence after its FishId.
            X = BSATN.XRW.Read(reader);
            Y = BSATN.YRW.Read(reader);
            Z = BSATN.ZRW.Read(reader);
            Yaw = BSATN.YawRW.Read(reader);
            Anim = BSATN.AnimRW.Read(reader);
            ValueCoins = BSATN.ValueCoinsRW.Read(reader);
            // KilledBy, GrabbedBy and HookedAt come after ValueCoins and before UpdatedAt. A field
            // inserted anywhere above UpdatedAt moves every field below it.
            KilledBy = BSATN.KilledByRW.Read(reader);
            GrabbedBy = BSATN.GrabbedByRW.Read(reader);
            HookedAt = BSATN.HookedAtRW.Read(reader);
            UpdatedAt = BSATN.UpdatedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the twenty Fish fields in read order. Hp comes before MaxHp on both sides.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.IslandIdRW.Write(writer, IslandId);
            BSATN.CellKeyRW.Write(writer, CellKey);
            BSATN.OwnerIdRW.Write(writer, OwnerId);
            BSATN.SpeciesIdRW.Write(writer, SpeciesId);
            BSATN.WeightGRW.Write(writer, WeightG);
            BSATN.VariantRW.Write(writer, Variant);
            BSATN.HpRW.Write(writer, Hp);
            BSATN.MaxHpRW.Write(writer, MaxHp);
            BSATN.StateRW.Write(writer, State);
            BSATN.XRW.Write(writer, X);
            BSATN.YRW.Write(writer, Y);
            BSATN.ZRW.Write(writer, Z);
            BSATN.YawRW.Write(writer, Yaw);
            BSATN.AnimRW.Write(writer, Anim);
            BSATN.ValueCoinsRW.Write(writer, ValueCoins);
            BSATN.KilledByRW.Write(writer, KilledBy);
            BSATN.GrabbedByRW.Write(writer, GrabbedBy);
            BSATN.HookedAtRW.Write(writer, HookedAt);
            BSATN.UpdatedAtRW.Write(writer, UpdatedAt);
        }
    }

    public sealed partial class Gear
    {
        /// <summary>
        /// Gear's four fields, Id first and Equipped last. The Buy, BuyWithDoubloons and Equip
        /// arguments send an ItemId on its own.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            ItemId = BSATN.ItemIdRW.Read(reader);
            Equipped = BSATN.EquippedRW.Read(reader);
        }

        /// <summary>
        /// Writes the four Gear fields in the order ReadFields takes them.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.ItemIdRW.Write(writer, ItemId);
            BSATN.EquippedRW.Write(writer, Equipped);
        }
    }

    public sealed partial class Island
    {
        /// <summary>
        /// Island's eight fields. Seed is read before CellKey, and CellKey is read ahead of CellX
        /// and CellZ.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            Seed = BSATN.SeedRW.Read(reader);
            CellKey = BSATN.CellKeyRW.Read(reader);
            // CellX is read before CellZ, and both are written in that same order. Swapping the
            // pair in only one method would exchange the two values.
            CellX = BSATN.CellXRW.Read(reader);
            CellZ = BSATN.CellZRW.Read(reader);
            Kind = BSATN.KindRW.Read(reader);
            PlayerCount = BSATN.PlayerCountRW.Read(reader);
            CreatedAt = BSATN.CreatedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the eight Island fields in the order ReadFields uses.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.SeedRW.Write(writer, Seed);
            BSATN.CellKeyRW.Write(writer, CellKey);
            BSATN.CellXRW.Write(writer, CellX);
            BSATN.CellZRW.Write(writer, CellZ);
            BSATN.KindRW.Write(writer, Kind);
            BSATN.PlayerCountRW.Write(writer, PlayerCount);
            BSATN.CreatedAtRW.Write(writer, CreatedAt);
        }
    }

    public sealed partial class IslandActivity
    {
        /// <summary>
        /// IslandActivity holds only IslandId and LastActiveAt, read in that order.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            IslandId = BSATN.IslandIdRW.Read(reader);
            LastActiveAt = BSATN.LastActiveAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the two fields in the order ReadFields reads them.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IslandIdRW.Write(writer, IslandId);
            BSATN.LastActiveAtRW.Write(writer, LastActiveAt);
        }
    }

    public sealed partial class IslandMember
    {
        /// <summary>
        /// IslandMember's nine fields. PlayerId comes before IslandId, the reverse of Presence,
        /// where PlayerId also leads but IslandId follows.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            IslandId = BSATN.IslandIdRW.Read(reader);
            AtSea = BSATN.AtSeaRW.Read(reader);
            CellKey = BSATN.CellKeyRW.Read(reader);
            // Name sits between CellKey and SkinItemId. Every value after it is found only by
            // counting the fields before it.
            Name = BSATN.NameRW.Read(reader);
            SkinItemId = BSATN.SkinItemIdRW.Read(reader);
            Connected = BSATN.ConnectedRW.Read(reader);
            JoinedAt = BSATN.JoinedAtRW.Read(reader);
            LastSeen = BSATN.LastSeenRW.Read(reader);
        }

        /// <summary>
        /// Writes the nine IslandMember fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.IslandIdRW.Write(writer, IslandId);
            BSATN.AtSeaRW.Write(writer, AtSea);
            BSATN.CellKeyRW.Write(writer, CellKey);
            BSATN.NameRW.Write(writer, Name);
            BSATN.SkinItemIdRW.Write(writer, SkinItemId);
            BSATN.ConnectedRW.Write(writer, Connected);
            BSATN.JoinedAtRW.Write(writer, JoinedAt);
            BSATN.LastSeenRW.Write(writer, LastSeen);
        }
    }

    public sealed partial class LinkAttempt
    {
        /// <summary>
        /// LinkAttempt's five fields: Failures and WindowStart, then Message, with At last.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            Failures = BSATN.FailuresRW.Read(reader);
            WindowStart = BSATN.WindowStartRW.Read(reader);
            Message = BSATN.MessageRW.Read(reader);
            At = BSATN.AtRW.Read(reader);
        }

        /// <summary>
        /// Writes the five LinkAttempt fields in the same order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.FailuresRW.Write(writer, Failures);
            BSATN.WindowStartRW.Write(writer, WindowStart);
            BSATN.MessageRW.Write(writer, Message);
            BSATN.AtRW.Write(writer, At);
        }
    }

    public sealed partial class LinkCode
    {
        /// <summary>
        /// LinkCode's four fields, Code first. The CreateLinkCode and RedeemLinkCode arguments each
        /// carry only a Code.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Code = BSATN.CodeRW.Read(reader);
            Owner = BSATN.OwnerRW.Read(reader);
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            ExpiresAt = BSATN.ExpiresAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the four fields in the order ReadFields expects.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.CodeRW.Write(writer, Code);
            BSATN.OwnerRW.Write(writer, Owner);
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.ExpiresAtRW.Write(writer, ExpiresAt);
        }
    }

    public sealed partial class LoginNonce
    {
        /// <summary>
        /// LoginNonce's three fields, with Nonce ahead of PlayerId and ExpiresAt. The BeginLogin
        /// argument is a Nonce alone.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Nonce = BSATN.NonceRW.Read(reader);
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            ExpiresAt = BSATN.ExpiresAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the three fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.NonceRW.Write(writer, Nonce);
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.ExpiresAtRW.Write(writer, ExpiresAt);
        }
    }

    public sealed partial class Motion
    {
        /// <summary>
        /// Motion's six fields: PlayerId, the anchor as AnchorX, AnchorZ and AnchorAt, and then Vx
        /// and Vz. This layout has no Y or Vy.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            AnchorX = BSATN.AnchorXRW.Read(reader);
            AnchorZ = BSATN.AnchorZRW.Read(reader);
            AnchorAt = BSATN.AnchorAtRW.Read(reader);
            Vx = BSATN.VxRW.Read(reader);
            Vz = BSATN.VzRW.Read(reader);
        }

        /// <summary>
        /// Writes the six Motion fields in read order. AnchorAt stays between AnchorZ and Vx.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.AnchorXRW.Write(writer, AnchorX);
            BSATN.AnchorZRW.Write(writer, AnchorZ);
            BSATN.AnchorAtRW.Write(writer, AnchorAt);
            BSATN.VxRW.Write(writer, Vx);
            BSATN.VzRW.Write(writer, Vz);
        }
    }

    public sealed partial class Perks
    {
        /// <summary>
        /// Perks' five fields. BasicUntilMs is read before PremiumUntilMs, then Doubloons and
        /// BonusPaid.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            AccountId = BSATN.AccountIdRW.Read(reader);
            BasicUntilMs = BSATN.BasicUntilMsRW.Read(reader);
            PremiumUntilMs = BSATN.PremiumUntilMsRW.Read(reader);
            Doubloons = BSATN.DoubloonsRW.Read(reader);
            BonusPaid = BSATN.BonusPaidRW.Read(reader);
        }

        /// <summary>
        /// Writes the five Perks fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.AccountIdRW.Write(writer, AccountId);
            BSATN.BasicUntilMsRW.Write(writer, BasicUntilMs);
            BSATN.PremiumUntilMsRW.Write(writer, PremiumUntilMs);
            BSATN.DoubloonsRW.Write(writer, Doubloons);
            BSATN.BonusPaidRW.Write(writer, BonusPaid);
        }
    }

    public sealed partial class Player
    {
        /// <summary>
        /// Player's six fields. Identity comes right after Id and before Name.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            Identity = BSATN.IdentityRW.Read(reader);
            Name = BSATN.NameRW.Read(reader);
            LastIslandId = BSATN.LastIslandIdRW.Read(reader);
            CreatedAt = BSATN.CreatedAtRW.Read(reader);
            LastSeen = BSATN.LastSeenRW.Read(reader);
        }

        /// <summary>
        /// Writes the six Player fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.IdentityRW.Write(writer, Identity);
            BSATN.NameRW.Write(writer, Name);
            BSATN.LastIslandIdRW.Write(writer, LastIslandId);
            BSATN.CreatedAtRW.Write(writer, CreatedAt);
            BSATN.LastSeenRW.Write(writer, LastSeen);
        }
    }

    public sealed partial class PlayerState
    {
        /// <summary>
        /// PlayerState's seven fields, Hp then Alive, with UpdatedAt last.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            Hp = BSATN.HpRW.Read(reader);
            Alive = BSATN.AliveRW.Read(reader);
            Deaths = BSATN.DeathsRW.Read(reader);
            RespawnAt = BSATN.RespawnAtRW.Read(reader);
            LastDamageAt = BSATN.LastDamageAtRW.Read(reader);
            UpdatedAt = BSATN.UpdatedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the seven PlayerState fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.HpRW.Write(writer, Hp);
            BSATN.AliveRW.Write(writer, Alive);
            BSATN.DeathsRW.Write(writer, Deaths);
            BSATN.RespawnAtRW.Write(writer, RespawnAt);
            BSATN.LastDamageAtRW.Write(writer, LastDamageAt);
            BSATN.UpdatedAtRW.Write(writer, UpdatedAt);
        }
    }

    public sealed partial class Presence
    {
        /// <summary>
        /// Presence has nineteen fields. PlayerId, IslandId and CellKey come first, then the same
        /// fifteen values, X to ShotSeq, that UpdatePresence sends, then UpdatedAt.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            IslandId = BSATN.IslandIdRW.Read(reader);
            CellKey = BSATN.CellKeyRW.Read(reader);
            X = BSATN.XRW.Read(reader);
            Y = BSATN.YRW.Read(reader);
            Z = BSATN.ZRW.Read(reader);
            Yaw = BSATN.YawRW.Read(reader);
            Pitch = BSATN.PitchRW.Read(reader);
            Vx = BSATN.VxRW.Read(reader);
            Vy = BSATN.VyRW.Read(reader);
            Vz = BSATN.VzRW.Read(reader);
            Anim = BSATN.AnimRW.Read(reader);
            HeldItemId = BSATN.HeldItemIdRW.Read(reader);
            // LureX, LureY and LureZ come between HeldItemId and Tension, matching their slot in
            // UpdatePresence.
            LureX = BSATN.LureXRW.Read(reader);
            LureY = BSATN.LureYRW.Read(reader);
            LureZ = BSATN.LureZRW.Read(reader);
            Tension = BSATN.TensionRW.Read(reader);
            ShotSeq = BSATN.ShotSeqRW.Read(reader);
            UpdatedAt = BSATN.UpdatedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the nineteen Presence fields in read order. Its middle run has to keep
        /// UpdatePresence's sequence for the two layouts to line up.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.IslandIdRW.Write(writer, IslandId);
            BSATN.CellKeyRW.Write(writer, CellKey);
            BSATN.XRW.Write(writer, X);
            BSATN.YRW.Write(writer, Y);
            BSATN.ZRW.Write(writer, Z);
            BSATN.YawRW.Write(writer, Yaw);
            BSATN.PitchRW.Write(writer, Pitch);
            BSATN.VxRW.Write(writer, Vx);
            BSATN.VyRW.Write(writer, Vy);
            BSATN.VzRW.Write(writer, Vz);
            BSATN.AnimRW.Write(writer, Anim);
            BSATN.HeldItemIdRW.Write(writer, HeldItemId);
            BSATN.LureXRW.Write(writer, LureX);
            BSATN.LureYRW.Write(writer, LureY);
            BSATN.LureZRW.Write(writer, LureZ);
            BSATN.TensionRW.Write(writer, Tension);
            BSATN.ShotSeqRW.Write(writer, ShotSeq);
            BSATN.UpdatedAtRW.Write(writer, UpdatedAt);
        }
    }

    public sealed partial class RouletteSpin
    {
        /// <summary>
        /// RouletteSpin's nine fields. BetKind, BetValue and BetCoins follow the same sequence as
        /// SpinRoulette's BetKind, BetValue and Coins, with Result and Payout after them.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            IslandId = BSATN.IslandIdRW.Read(reader);
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            BetKind = BSATN.BetKindRW.Read(reader);
            BetValue = BSATN.BetValueRW.Read(reader);
            BetCoins = BSATN.BetCoinsRW.Read(reader);
            Result = BSATN.ResultRW.Read(reader);
            Payout = BSATN.PayoutRW.Read(reader);
            SpunAt = BSATN.SpunAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the nine RouletteSpin fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.IslandIdRW.Write(writer, IslandId);
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.BetKindRW.Write(writer, BetKind);
            BSATN.BetValueRW.Write(writer, BetValue);
            BSATN.BetCoinsRW.Write(writer, BetCoins);
            BSATN.ResultRW.Write(writer, Result);
            BSATN.PayoutRW.Write(writer, Payout);
            BSATN.SpunAtRW.Write(writer, SpunAt);
        }
    }

    public sealed partial class SeaFish
    {
        /// <summary>
        /// SeaFish holds a single FishId. Reading it uses only that field's bytes.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            FishId = BSATN.FishIdRW.Read(reader);
        }

        /// <summary>
        /// Writes the single FishId.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.FishIdRW.Write(writer, FishId);
        }
    }

    public sealed partial class StoreEvent
    {
        /// <summary>
        /// StoreEvent's thirteen fields. RecordStoreEvent's arguments follow the same order, with
        /// PlayerId in the AccountId slot. StoreEvent then adds ReceivedAt at the end.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            NotificationId = BSATN.NotificationIdRW.Read(reader);
            Source = BSATN.SourceRW.Read(reader);
            Environment = BSATN.EnvironmentRW.Read(reader);
            Type = BSATN.TypeRW.Read(reader);
            Subtype = BSATN.SubtypeRW.Read(reader);
            AccountId = BSATN.AccountIdRW.Read(reader);
            ProductId = BSATN.ProductIdRW.Read(reader);
            TransactionId = BSATN.TransactionIdRW.Read(reader);
            // OriginalTransactionId comes after TransactionId here, while Entitlement puts it
            // first.
            OriginalTransactionId = BSATN.OriginalTransactionIdRW.Read(reader);
            ExpiresMs = BSATN.ExpiresMsRW.Read(reader);
            RevokedMs = BSATN.RevokedMsRW.Read(reader);
            SignedMs = BSATN.SignedMsRW.Read(reader);
            ReceivedAt = BSATN.ReceivedAtRW.Read(reader);
        }

        /// <summary>
        /// Writes the thirteen StoreEvent fields in read order, ending with ReceivedAt.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.NotificationIdRW.Write(writer, NotificationId);
            BSATN.SourceRW.Write(writer, Source);
            BSATN.EnvironmentRW.Write(writer, Environment);
            BSATN.TypeRW.Write(writer, Type);
            BSATN.SubtypeRW.Write(writer, Subtype);
            BSATN.AccountIdRW.Write(writer, AccountId);
            BSATN.ProductIdRW.Write(writer, ProductId);
            BSATN.TransactionIdRW.Write(writer, TransactionId);
            BSATN.OriginalTransactionIdRW.Write(writer, OriginalTransactionId);
            BSATN.ExpiresMsRW.Write(writer, ExpiresMs);
            BSATN.RevokedMsRW.Write(writer, RevokedMs);
            BSATN.SignedMsRW.Write(writer, SignedMs);
            BSATN.ReceivedAtRW.Write(writer, ReceivedAt);
        }
    }

    public sealed partial class StoreService
    {
        /// <summary>
        /// StoreService holds an Id followed by an Identity. AdminSetStoreService sends a single
        /// IdentityHex.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            Id = BSATN.IdRW.Read(reader);
            Identity = BSATN.IdentityRW.Read(reader);
        }

        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.IdRW.Write(writer, Id);
            BSATN.IdentityRW.Write(writer, Identity);
        }
    }

    public sealed partial class SweepTimer
    {
        /// <summary>
        /// SweepTimer's two fields: ScheduledId and then ScheduledAt.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            ScheduledId = BSATN.ScheduledIdRW.Read(reader);
            ScheduledAt = BSATN.ScheduledAtRW.Read(reader);
        }

        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.ScheduledIdRW.Write(writer, ScheduledId);
            BSATN.ScheduledAtRW.Write(writer, ScheduledAt);
        }
    }

    public sealed partial class Takeover
    {
        /// <summary>
        /// Takeover's three fields. PlayerId comes before ByPlayerId, so swapping them on one side
        /// would exchange the two players.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            ByPlayerId = BSATN.ByPlayerIdRW.Read(reader);
            At = BSATN.AtRW.Read(reader);
        }

        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.ByPlayerIdRW.Write(writer, ByPlayerId);
            BSATN.AtRW.Write(writer, At);
        }
    }

    public sealed partial class Throttle
    {
        /// <summary>
        /// Throttle's eleven fields: a run of Last…At values, then LandingWindowStart and
        /// LandingsInWindow last.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            LastHookAt = BSATN.LastHookAtRW.Read(reader);
            LastHitAt = BSATN.LastHitAtRW.Read(reader);
            LastSpinAt = BSATN.LastSpinAtRW.Read(reader);
            LastSailAt = BSATN.LastSailAtRW.Read(reader);
            LastJoinAt = BSATN.LastJoinAtRW.Read(reader);
            LastPresenceAt = BSATN.LastPresenceAtRW.Read(reader);
            LastFishPoseAt = BSATN.LastFishPoseAtRW.Read(reader);
            LastSeenAccruedAt = BSATN.LastSeenAccruedAtRW.Read(reader);
            LandingWindowStart = BSATN.LandingWindowStartRW.Read(reader);
            LandingsInWindow = BSATN.LandingsInWindowRW.Read(reader);
        }

        /// <summary>
        /// Writes the eleven Throttle fields in read order.
        /// </summary>
        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.LastHookAtRW.Write(writer, LastHookAt);
            BSATN.LastHitAtRW.Write(writer, LastHitAt);
            BSATN.LastSpinAtRW.Write(writer, LastSpinAt);
            BSATN.LastSailAtRW.Write(writer, LastSailAt);
            BSATN.LastJoinAtRW.Write(writer, LastJoinAt);
            BSATN.LastPresenceAtRW.Write(writer, LastPresenceAt);
            BSATN.LastFishPoseAtRW.Write(writer, LastFishPoseAt);
            BSATN.LastSeenAccruedAtRW.Write(writer, LastSeenAccruedAt);
            BSATN.LandingWindowStartRW.Write(writer, LandingWindowStart);
            BSATN.LandingsInWindowRW.Write(writer, LandingsInWindow);
        }
    }

    public sealed partial class Wallet
    {
        /// <summary>
        /// Wallet's four fields. Coins comes before Lifetime, and UpdatedAt is last.
        /// </summary>
        public void ReadFields(System.IO.BinaryReader reader)
        {
            PlayerId = BSATN.PlayerIdRW.Read(reader);
            Coins = BSATN.CoinsRW.Read(reader);
            Lifetime = BSATN.LifetimeRW.Read(reader);
            UpdatedAt = BSATN.UpdatedAtRW.Read(reader);
        }

        public void WriteFields(System.IO.BinaryWriter writer)
        {
            BSATN.PlayerIdRW.Write(writer, PlayerId);
            BSATN.CoinsRW.Write(writer, Coins);
            BSATN.LifetimeRW.Write(writer, Lifetime);
            BSATN.UpdatedAtRW.Write(writer, UpdatedAt);
        }
    }

    public abstract partial class Reducer
    {
        public sealed partial class AdminGrantCoins
        {
            /// <summary>
            /// AdminGrantCoins arguments: PlayerId and then Coins.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                PlayerId = BSATN.PlayerIdRW.Read(reader);
                Coins = BSATN.CoinsRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.PlayerIdRW.Write(writer, PlayerId);
                BSATN.CoinsRW.Write(writer, Coins);
            }
        }

        public sealed partial class AdminSetMinClientVersion
        {
            /// <summary>
            /// AdminSetMinClientVersion arguments: a single MinVersion.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                MinVersion = BSATN.MinVersionRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.MinVersionRW.Write(writer, MinVersion);
            }
        }

        public sealed partial class AdminSetStoreService
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                IdentityHex = BSATN.IdentityHexRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.IdentityHexRW.Write(writer, IdentityHex);
            }
        }

        public sealed partial class BeginLogin
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Nonce = BSATN.NonceRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.NonceRW.Write(writer, Nonce);
            }
        }

        public sealed partial class Buy
        {
            /// <summary>
            /// Buy's only argument is an ItemId, the same layout as BuyWithDoubloons and Equip.
            /// Nothing in these bytes tells the three apart.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                ItemId = BSATN.ItemIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.ItemIdRW.Write(writer, ItemId);
            }
        }

        public sealed partial class BuyWithDoubloons
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                ItemId = BSATN.ItemIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.ItemIdRW.Write(writer, ItemId);
            }
        }

        public sealed partial class CreateLinkCode
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Code = BSATN.CodeRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.CodeRW.Write(writer, Code);
            }
        }

        public sealed partial class Dock
        {
            /// <summary>
            /// Dock sends an IslandId alone, while GoToIsland sends a Seed alone.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                IslandId = BSATN.IslandIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.IslandIdRW.Write(writer, IslandId);
            }
        }

        public sealed partial class Equip
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                ItemId = BSATN.ItemIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.ItemIdRW.Write(writer, ItemId);
            }
        }

        public sealed partial class GoToIsland
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Seed = BSATN.SeedRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.SeedRW.Write(writer, Seed);
            }
        }

        public sealed partial class GrabFish
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
            }
        }

        public sealed partial class HitFish
        {
            /// <summary>
            /// HitFish arguments: FishId, WeaponItemId and then Hits.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
                WeaponItemId = BSATN.WeaponItemIdRW.Read(reader);
                Hits = BSATN.HitsRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
                BSATN.WeaponItemIdRW.Write(writer, WeaponItemId);
                BSATN.HitsRW.Write(writer, Hits);
            }
        }

        public sealed partial class HookFish
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Spot = BSATN.SpotRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.SpotRW.Write(writer, Spot);
            }
        }

        public sealed partial class LandFish
        {
            /// <summary>
            /// LandFish arguments: FishId, then ElapsedMs.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
                ElapsedMs = BSATN.ElapsedMsRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
                BSATN.ElapsedMsRW.Write(writer, ElapsedMs);
            }
        }

        public sealed partial class LinkLogin
        {
            /// <summary>
            /// LinkLogin arguments: Nonce, then Provider and Subject, in ExternalLogin's relative
            /// order for those two.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Nonce = BSATN.NonceRW.Read(reader);
                Provider = BSATN.ProviderRW.Read(reader);
                Subject = BSATN.SubjectRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.NonceRW.Write(writer, Nonce);
                BSATN.ProviderRW.Write(writer, Provider);
                BSATN.SubjectRW.Write(writer, Subject);
            }
        }

        public sealed partial class LoseFish
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
            }
        }

        public sealed partial class RecordStoreEvent
        {
            /// <summary>
            /// RecordStoreEvent's twelve arguments follow StoreEvent's order up to SignedMs, with
            /// PlayerId where StoreEvent has AccountId.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                NotificationId = BSATN.NotificationIdRW.Read(reader);
                Source = BSATN.SourceRW.Read(reader);
                Environment = BSATN.EnvironmentRW.Read(reader);
                Type = BSATN.TypeRW.Read(reader);
                Subtype = BSATN.SubtypeRW.Read(reader);
                PlayerId = BSATN.PlayerIdRW.Read(reader);
                ProductId = BSATN.ProductIdRW.Read(reader);
                TransactionId = BSATN.TransactionIdRW.Read(reader);
                OriginalTransactionId = BSATN.OriginalTransactionIdRW.Read(reader);
                ExpiresMs = BSATN.ExpiresMsRW.Read(reader);
                RevokedMs = BSATN.RevokedMsRW.Read(reader);
                SignedMs = BSATN.SignedMsRW.Read(reader);
            }

            /// <summary>
            /// Writes the twelve arguments in read order and stops after SignedMs.
            /// </summary>
            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.NotificationIdRW.Write(writer, NotificationId);
                BSATN.SourceRW.Write(writer, Source);
                BSATN.EnvironmentRW.Write(writer, Environment);
                BSATN.TypeRW.Write(writer, Type);
                BSATN.SubtypeRW.Write(writer, Subtype);
                BSATN.PlayerIdRW.Write(writer, PlayerId);
                BSATN.ProductIdRW.Write(writer, ProductId);
                BSATN.TransactionIdRW.Write(writer, TransactionId);
                BSATN.OriginalTransactionIdRW.Write(writer, OriginalTransactionId);
                BSATN.ExpiresMsRW.Write(writer, ExpiresMs);
                BSATN.RevokedMsRW.Write(writer, RevokedMs);
                BSATN.SignedMsRW.Write(writer, SignedMs);
            }
        }

        public sealed partial class RedeemLinkCode
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Code = BSATN.CodeRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.CodeRW.Write(writer, Code);
            }
        }

        public sealed partial class RegisterPlayer
        {
            public void ReadFields(System.IO.BinaryReader reader)
            {
                Name = BSATN.NameRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.NameRW.Write(writer, Name);
            }
        }

        public sealed partial class ReportDamage
        {
            /// <summary>
            /// ReportDamage arguments: FishId, then Amount.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
                Amount = BSATN.AmountRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
                BSATN.AmountRW.Write(writer, Amount);
            }
        }

        public sealed partial class SpinRoulette
        {
            /// <summary>
            /// SpinRoulette arguments: BetKind, BetValue and Coins. The RouletteSpin row stores the
            /// last one as BetCoins, in the same relative position.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                BetKind = BSATN.BetKindRW.Read(reader);
                BetValue = BSATN.BetValueRW.Read(reader);
                Coins = BSATN.CoinsRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.BetKindRW.Write(writer, BetKind);
                BSATN.BetValueRW.Write(writer, BetValue);
                BSATN.CoinsRW.Write(writer, Coins);
            }
        }

        public sealed partial class UpdateFishPose
        {
            /// <summary>
            /// UpdateFishPose arguments: FishId, then X, Y, Z, Yaw and Anim, the same sequence Fish
            /// uses for those five.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                FishId = BSATN.FishIdRW.Read(reader);
                X = BSATN.XRW.Read(reader);
                Y = BSATN.YRW.Read(reader);
                Z = BSATN.ZRW.Read(reader);
                Yaw = BSATN.YawRW.Read(reader);
                Anim = BSATN.AnimRW.Read(reader);
            }

            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.FishIdRW.Write(writer, FishId);
                BSATN.XRW.Write(writer, X);
                BSATN.YRW.Write(writer, Y);
                BSATN.ZRW.Write(writer, Z);
                BSATN.YawRW.Write(writer, Yaw);
                BSATN.AnimRW.Write(writer, Anim);
            }
        }

        public sealed partial class UpdatePresence
        {
            /// <summary>
            /// UpdatePresence's fifteen arguments begin at X, with no player or island fields ahead
            /// of them.
            /// </summary>
            public void ReadFields(System.IO.BinaryReader reader)
            {
                X = BSATN.XRW.Read(reader);
                Y = BSATN.YRW.Read(reader);
                Z = BSATN.ZRW.Read(reader);
                Yaw = BSATN.YawRW.Read(reader);
                Pitch = BSATN.PitchRW.Read(reader);
                Vx = BSATN.VxRW.Read(reader);
                Vy = BSATN.VyRW.Read(reader);
                Vz = BSATN.VzRW.Read(reader);
                Anim = BSATN.AnimRW.Read(reader);
                HeldItemId = BSATN.HeldItemIdRW.Read(reader);
                LureX = BSATN.LureXRW.Read(reader);
                LureY = BSATN.LureYRW.Read(reader);
                LureZ = BSATN.LureZRW.Read(reader);
                Tension = BSATN.TensionRW.Read(reader);
                ShotSeq = BSATN.ShotSeqRW.Read(reader);
            }

            /// <summary>
            /// Writes the fifteen arguments in read order, ending with ShotSeq.
            /// </summary>
            public void WriteFields(System.IO.BinaryWriter writer)
            {
                BSATN.XRW.Write(writer, X);
                BSATN.YRW.Write(writer, Y);
                BSATN.ZRW.Write(writer, Z);
                BSATN.YawRW.Write(writer, Yaw);
                BSATN.PitchRW.Write(writer, Pitch);
                BSATN.VxRW.Write(writer, Vx);
                BSATN.VyRW.Write(writer, Vy);
                BSATN.VzRW.Write(writer, Vz);
                BSATN.AnimRW.Write(writer, Anim);
                BSATN.HeldItemIdRW.Write(writer, HeldItemId);
                BSATN.LureXRW.Write(writer, LureX);
                BSATN.LureYRW.Write(writer, LureY);
                BSATN.LureZRW.Write(writer, LureZ);
                BSATN.TensionRW.Write(writer, Tension);
                BSATN.ShotSeqRW.Write(writer, ShotSeq);
            }
        }
    }
}
