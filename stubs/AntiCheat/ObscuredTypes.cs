/*
 * Stand-in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): each
 * keeps its plain value (no encryption) with the conversions and operators the game uses.
 */
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool
    {
        [UnityEngine.SerializeField] bool value;
        public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
        public static implicit operator bool(ObscuredBool v) { return v.value; }
    }

    [Serializable]
    public struct ObscuredInt
    {
        [UnityEngine.SerializeField] int value;
        public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
        public static implicit operator int(ObscuredInt v) { return v.value; }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredFloat
    {
        [UnityEngine.SerializeField] float value;
        public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
        public static implicit operator float(ObscuredFloat v) { return v.value; }
    }

    [Serializable]
    public sealed class ObscuredString
    {
        [UnityEngine.SerializeField] string value = "";
        public static implicit operator ObscuredString(string v) { return v == null ? null : new ObscuredString { value = v }; }
        public static implicit operator string(ObscuredString v) { return v?.value; }
        public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }
        public bool Equals(ObscuredString other) { return other != null && value == other.value; }
    }
}
