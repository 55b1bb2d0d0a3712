using System;

namespace FishOrDie.Rules
{
    /// <summary>One purchasable item: id, name, slot, price in coins and vendor.</summary>
    public readonly struct ItemDef
    {
        public readonly ushort Id;
        public readonly string Name;
        public readonly Slot Slot;
        /// <summary>
        /// Price 0 with a vendor, such as the Pistol, is still not for sale by ForSale.
        /// </summary>
        public readonly long Price;     // coins — 0 = not for sale
        public readonly Vendor Vendor;  // Machine | OldMan | None (unsold)

        public ItemDef(ushort id, string name, Slot slot, long price, Vendor vendor)
        { Id = id; Name = name; Slot = slot; Price = price; Vendor = vendor; }

        /// <summary>Sold by a vendor and at least 1 coin.</summary>
        public bool ForSale => Vendor != Vendor.None && Price > 0;
    }

    /// <summary>Who sells an item; None means it is not sold.</summary>
    public enum Vendor : byte { None = 0, Machine = 1, OldMan = 2 }

    /// <summary>Single-zero roulette: wheel order, paytable, bet validation and
    /// settlement. The wheel result is a number 0..36.</summary>
    public static class Roulette
    {
        /// <summary>
        /// Length of WheelOrder; Wins rejects results outside 0..36.
        /// </summary>
        public const int Pockets = 37;

        /// <summary>The 37 pockets in wheel order starting at 0.</summary>
        public static readonly int[] WheelOrder = {
             0, 32, 15, 19,  4, 21,  2, 25, 17, 34,  6, 27, 13, 36, 11, 30,  8, 23, 10,  5,
            24, 16, 33,  1, 20, 14, 31,  9, 22, 18, 29,  7, 28, 12, 35,  3, 26 };

        public static readonly int[] RedNumbers = {
             1,  3,  5,  7,  9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

        /// <summary>Pocket of a number in the wheel order (0 if not found).</summary>
        public static int PocketIndex(int number)
        {
            for (int i = 0; i < WheelOrder.Length; ++i)
                if (WheelOrder[i] == number) return i;
            // A missing number maps to pocket 0, the same as the real number 0.
            return 0;
        }

        public static bool IsRed(int n)
        {
            foreach (int r in RedNumbers) if (r == n) return true;
            return false;
        }

        /// <summary>
        /// Zero is neither red nor black, so both colour bets lose on it.
        /// </summary>
        public static bool IsBlack(int n) => n != 0 && !IsRed(n);

        /// <summary>Winnings per 1 staked on a win.</summary>
        public static int Multiple(BetKind kind)
        {
            switch (kind)
            {
                case BetKind.Straight: return 35;     // 35:1
                case BetKind.SplitUp:
                case BetKind.SplitAcross: return 17;  // 17:1
                case BetKind.Street: return 11;       // 11:1
                case BetKind.Corner: return 8;        // 8:1
                case BetKind.SixLine: return 5;       // 5:1
                case BetKind.Dozen:
                case BetKind.Column: return 2;        // 2:1
                default: return 1;                    // red/black, odd/even, low/high 1:1
            }
        }

        /// <summary>
        /// Assumes BetKind values run contiguously from 0 to 13; add new kinds at the end and raise
        /// this bound.
        /// </summary>
        public static bool IsValidKind(byte kind) => kind <= 13;

        /// <summary>Legal bet geometry and table limits:
        /// <list type="bullet">
        /// <item><description>Straight: 0-36.</description></item>
        /// <item><description>Dozen / Column: 0-2.</description></item>
        /// <item><description>SplitUp: the lower number of a vertical pair, 1-35, not a multiple of 3.</description></item>
        /// <item><description>SplitAcross: the lower number of a horizontal pair (n, n+3), 1-33.</description></item>
        /// <item><description>Street: row index 0-11.</description></item>
        /// <item><description>Corner: bottom-left number, 1-32, not a multiple of 3.</description></item>
        /// <item><description>SixLine: first row index of two adjacent rows, 0-10.</description></item>
        /// <item><description>Other kinds take no value (0).</description></item>
        /// </list></summary>
        public static bool ValidateBet(byte kind, byte value, long coins, long minBet, long maxBet, out string error)
        {
            error = null;
            if (!IsValidKind(kind)) { error = "invalid bet"; return false; }
            switch ((BetKind)kind)
            {
                case BetKind.Straight: if (value > 36) { error = "invalid bet"; return false; } break;
                case BetKind.Dozen:
                case BetKind.Column: if (value > 2) { error = "invalid bet"; return false; } break;
                // A multiple of 3 sits at the top of its row, so it has no upper neighbour.
                case BetKind.SplitUp: if (value < 1 || value > 35 || value % 3 == 0) { error = "invalid bet"; return false; } break;
                // The named number is the pair's lower one.
                case BetKind.SplitAcross: if (value < 1 || value > 33) { error = "invalid bet"; return false; } break;
                case BetKind.Street: if (value > 11) { error = "invalid bet"; return false; } break;
                // Base is the corner's bottom-left, so a multiple of 3 starts no corner.
                case BetKind.Corner: if (value < 1 || value > 32 || value % 3 == 0) { error = "invalid bet"; return false; } break;
                // Six-line = two adjacent rows; the value is the first row's index.
                case BetKind.SixLine: if (value > 10) { error = "invalid bet"; return false; } break;
                default: if (value != 0) { error = "invalid bet"; return false; } break;
            }
            // The value is checked before the stake, so a bad bet reports "invalid bet" even when
            // the stake is also wrong.
            if (coins < minBet) { error = "bet too small"; return false; }
            if (coins > maxBet) { error = "bet too large"; return false; }
            return true;
        }

        /// <summary>Whether the bet covers the number the wheel landed on.
        /// Number 0 loses every bet except a straight on 0.</summary>
        public static bool Wins(BetKind kind, byte value, int n)
        {
            // Out-of-range results lose every bet instead of throwing.
            if (n < 0 || n >= Pockets) return false;
            switch (kind)
            {
                // The only bet that can win on 0.
                case BetKind.Straight: return n == value;
                case BetKind.Red: return IsRed(n);
                case BetKind.Black: return IsBlack(n);
                case BetKind.Odd: return n != 0 && (n & 1) == 1;
                case BetKind.Even: return n != 0 && (n & 1) == 0;
                case BetKind.Low: return n >= 1 && n <= 18;
                case BetKind.High: return n >= 19 && n <= 36;
                // Value 0 covers 1–12, 1 covers 13–24, 2 covers 25–36.
                case BetKind.Dozen: return n != 0 && (n - 1) / 12 == value;
                // Column 0 holds 1, 4, 7 … 34.
                case BetKind.Column: return n != 0 && (n - 1) % 3 == value;
                case BetKind.SplitUp: return n != 0 && (n == value || n == value + 1);
                case BetKind.SplitAcross: return n != 0 && (n == value || n == value + 3);
                // Row r holds 3r+1 through 3r+3; e.g. row 11 is 34–36.
                case BetKind.Street: return n != 0 && (n - 1) / 3 == value;
                // Bottom-left number and its three neighbours.
                case BetKind.Corner: return n != 0 && (n == value || n == value + 1 || n == value + 3 || n == value + 4);
                // two adjacent rows starting at the given row
                case BetKind.SixLine: return n != 0 && ((n - 1) / 3 == value || (n - 1) / 3 == value + 1);
                default: return false;
            }
        }

        /// <summary>Total returned to the player on a win: stake × (multiple + 1)
        /// — the stake back plus the winnings — or 0 on a loss.</summary>
        public static long Payout(BetKind kind, byte value, long stake, int n)
            => Wins(kind, value, n) ? stake * (Multiple(kind) + 1) : 0;
    }
}
