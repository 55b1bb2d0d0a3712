/*
 * Byte-backed depth bands, ordered from Land through Shallow and Mid to Deep.
 */
namespace FishOrDie.Rules
{
    public enum DepthBand : byte { Land, Shallow, Mid, Deep }
}
