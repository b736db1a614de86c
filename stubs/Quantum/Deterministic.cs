// Stand-in for Photon.Deterministic: Q48.16 fixed-point maths, input flags, commands and the session of local players.
using System;

namespace Photon.Deterministic
{
    [Serializable]
    public struct FP : IEquatable<FP>, IComparable<FP>
    {
        const int Shift = 16;
        const long OneRaw = 1L << Shift;

        public long Raw;

        public static FP Zero => default(FP);
        public static FP One => FromRaw(OneRaw);

        public static FP FromRaw(long raw)
        {
            FP f;
            f.Raw = raw;
            return f;
        }

        public static FP FromFloat_UNSAFE(float value) => FromRaw((long)Math.Round(value * (double)OneRaw));

        public float AsFloat => (float)(Raw / (double)OneRaw);

        public static implicit operator FP(int value) => FromRaw((long)value << Shift);
        public static explicit operator long(FP value) => value.Raw / OneRaw;

        public static FP operator +(FP a, FP b) => FromRaw(a.Raw + b.Raw);
        public static FP operator *(FP a, FP b) => FromRaw((long)(((Int128)a.Raw * b.Raw) >> Shift));
        public static FP operator /(FP a, FP b) => FromRaw((long)(((Int128)a.Raw << Shift) / b.Raw));
        public static bool operator ==(FP a, FP b) => a.Raw == b.Raw;
        public static bool operator !=(FP a, FP b) => a.Raw != b.Raw;
        public static bool operator <(FP a, FP b) => a.Raw < b.Raw;
        public static bool operator >(FP a, FP b) => a.Raw > b.Raw;

        public bool Equals(FP other) => Raw == other.Raw;
        public override bool Equals(object obj) => obj is FP f && f.Raw == Raw;
        public override int GetHashCode() => Raw.GetHashCode();
        public int CompareTo(FP other) => Raw.CompareTo(other.Raw);
        public override string ToString() => AsFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class FPMath
    {
        public static FP Clamp01(FP value) => value < 0 ? FP.Zero : value > 1 ? FP.One : value;

        public static FP Sqrt(FP value)
        {
            if (value.Raw <= 0) return FP.Zero;
            // sqrt(raw / 2^16) * 2^16 == sqrt(raw * 2^16): an integer square root, floored.
            UInt128 n = (UInt128)(ulong)value.Raw << 16;
            ulong r = (ulong)Math.Sqrt((double)n);
            while ((UInt128)r * r > n) r--;
            while ((UInt128)(r + 1) * (r + 1) <= n) r++;
            return FP.FromRaw((long)r);
        }
    }

    [Serializable]
    public struct FPVector2 : IEquatable<FPVector2>
    {
        public FP X;
        public FP Y;

        public FPVector2(FP x, FP y) { X = x; Y = y; }
        public FP SqrMagnitude => X * X + Y * Y;
        public FP Magnitude => FPMath.Sqrt(SqrMagnitude);
        public static bool operator ==(FPVector2 a, FPVector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(FPVector2 a, FPVector2 b) => !(a == b);

        public bool Equals(FPVector2 other) => this == other;
        public override bool Equals(object obj) => obj is FPVector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"({X}, {Y})";
    }

    [Serializable]
    public struct FPVector3 : IEquatable<FPVector3>
    {
        public FP X;
        public FP Y;
        public FP Z;

        public FPVector3(FP x, FP y, FP z) { X = x; Y = y; Z = z; }
        public static FPVector3 Up => new FPVector3(0, 1, 0);
        public FPVector2 XZ => new FPVector2(X, Z);

        public static FPVector3 operator +(FPVector3 a, FPVector3 b) => new FPVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static FPVector3 operator *(FPVector3 a, FP s) => new FPVector3(a.X * s, a.Y * s, a.Z * s);
        public static bool operator ==(FPVector3 a, FPVector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(FPVector3 a, FPVector3 b) => !(a == b);

        public bool Equals(FPVector3 other) => this == other;
        public override bool Equals(object obj) => obj is FPVector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    [Flags]
    public enum DeterministicInputFlags
    {
        Repeatable = 1 << 0,
        ReplacedByServer = 1 << 1,
    }

    public enum DeterministicGameMode
    {
        Multiplayer,
    }

    // A player's input for one tick as the session confirmed it.
    public struct DeterministicFrameInput
    {
        public int Frame;
        public int Player;
        public DeterministicInputFlags Flags;
    }

    public abstract class DeterministicCommand
    {
    }

    public class DeterministicTickInputSet
    {
    }

    public class DeterministicSession
    {
        readonly int[] localPlayers;

        public DeterministicSession(DeterministicGameMode gameMode, int[] localPlayers)
        {
            GameMode = gameMode;
            this.localPlayers = localPlayers;
        }

        public DeterministicGameMode GameMode { get; }
        public int[] LocalPlayers => (int[])localPlayers.Clone();

        public bool IsLocalPlayer(int player) => Array.IndexOf(localPlayers, player) >= 0;
    }
}
